using Microsoft.Xna.Framework.Input;
using SoG;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The in-game menu's Skills, Equip, Character and System pages, by keys: Escape opens the
    /// menu, arrows move, Z (Action) picks, X (MenuBack) steps back.
    /// </summary>
    [Collection("game")]
    public class InGameMenuPagesTests
    {
        private readonly GameHost host;

        public InGameMenuPagesTests(GameFixture fixture)
        {
            host = fixture.Host;
        }

        private void Press(params Keys[] aenKeys)
        {
            foreach (Keys enKey in aenKeys)
                host.Press(enKey);
        }

        private InGameMenu.BaseView enTab;
        private InGameMenu.InventoryView.CategorySorting enInventoryCategory;
        private InGameMenu.SkillView.CategorySorting enSkillCategory;
        private InGameMenu.SystemView.Categories enSystemCategory;

        /// <summary>
        /// A story game with the menu's remembered tab on Character and the skills and system
        /// pages on their first category (these stay from one opening to the next; QuitToMainMenu
        /// puts them back).
        /// </summary>
        private bool StartStoryGame()
        {
            host.Run(() =>
            {
                InGameMenu xMenu = host.Game.xInGameMenu;
                enTab = xMenu.xTopView.enSelectedMainView;
                enInventoryCategory = xMenu.xInventoryView.enSelectedCategory;
                enSkillCategory = xMenu.xSkillView.enSelectedCategory;
                enSystemCategory = xMenu.xSystemView.enSelectedCategory;
                xMenu.xTopView.enSelectedMainView = InGameMenu.BaseView.Character;
                xMenu.xSkillView.enSelectedCategory = InGameMenu.SkillView.CategorySorting.MeleeSkills;
                xMenu.xSystemView.enSelectedCategory = InGameMenu.SystemView.Categories.OptionsVideo;
            });
            return host.StartStoryGame();
        }

        private void QuitToMainMenu()
        {
            host.Run(() =>
            {
                Game1 g = host.Game;
                g.xInGameMenu.xTopView.enSelectedMainView = enTab;
                g.xInGameMenu.xInventoryView.enSelectedCategory = enInventoryCategory;
                g.xInGameMenu.xSkillView.enSelectedCategory = enSkillCategory;
                g.xInGameMenu.xSystemView.enSelectedCategory = enSystemCategory;
            });
            host.QuitToMainMenu();
        }

        /// <summary>
        /// A level-2 character spends its silver point on Fireball (Skills tab, Magic, Fire tree):
        /// learnt, it takes the first empty quick slot; its EquipSkill option then puts it on quick
        /// slot 2, picked on the equip page.
        /// </summary>
        [Fact]
        public void TheSkillsPageSpendsAPointAndPutsTheSkillOnQuickSlots()
        {
            try
            {
                Assert.True(StartStoryGame());
                host.Run(g =>
                {
                    g.xLocalPlayer.xViewStats.iEXP = g.xLocalPlayer.xViewStats.iEXPForNext;
                    g._Player_GrantEXPToPlayer(g.xLocalPlayer, 1, EnemyDescription.Category.Normal);
                    return 0;
                });
                Assert.Equal(1, host.Run(g => (int)g.xLocalPlayer.xViewStats.iSkillPointsSilver));

                Press(Keys.Escape, Keys.Right, Keys.Right, Keys.Right, Keys.Right, Keys.Z, Keys.Down, Keys.Z, Keys.Z, Keys.Z, Keys.Z);
                Assert.Equal(1, host.Run(g => (int)g.xLocalPlayer.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Magic_Fire_Fireball)));
                Assert.Equal(0, host.Run(g => (int)g.xLocalPlayer.xViewStats.iSkillPointsSilver));
                Assert.Equal(SpellCodex.SpellTypes._Magic_Fire_Fireball, host.Run(g => (g.xLocalPlayer.xEquipment.xQuickSlot1 as Equipment.SpellSlot)?.enSpellType));

                host.Frames(10);
                Press(Keys.Z, Keys.Z, Keys.Right, Keys.Z);
                Assert.Equal(SpellCodex.SpellTypes._Magic_Fire_Fireball, host.Run(g => (g.xLocalPlayer.xEquipment.xQuickSlot2 as Equipment.SpellSlot)?.enSpellType));
                Assert.Equal(InGameMenu.BaseView.Skills, host.Run(g => g.xInGameMenu.enCurrentView));
            }
            finally
            {
                QuitToMainMenu();
            }
        }

        /// <summary>
        /// Equip tab, gear, the hat slot: EquipItem picks the hat on the inventory page, then
        /// Remove takes it off; it stays in the inventory and its defence leaves.
        /// </summary>
        [Fact]
        public void TheEquipPageTakesGearOffAndItsStatsLeave()
        {
            try
            {
                Assert.True(StartStoryGame());
                // A slot's earlier character may leave the new one its hat: start bare-headed.
                host.Run(g =>
                {
                    g._Item_Equipped(ItemCodex.ItemTypes.Null, Equipment.EquipSlot.Hat, g.xLocalPlayer, false);
                    return g._Item_PickUp(ItemCodex.ItemTypes._Hat_AppleHat, g.xLocalPlayer);
                });
                int iDefense = host.Run(g => g.xLocalPlayer.xEntity.xBaseStats.iDefense);
                int iHats = host.Run(g => g.xLocalPlayer.xInventory.GetAmount(ItemCodex.ItemTypes._Hat_AppleHat));

                Press(Keys.Escape, Keys.Right, Keys.Z, Keys.Z, Keys.Right, Keys.Right, Keys.Right, Keys.Z, Keys.Z, Keys.Z, Keys.Z);
                Assert.Equal(ItemCodex.ItemTypes._Hat_AppleHat, host.Run(g => g.xLocalPlayer.xEquipment.xHat?.enItemType));
                Assert.True(host.Run(g => g.xLocalPlayer.xEntity.xBaseStats.iDefense) > iDefense);
                Assert.Equal(InGameMenu.BaseView.Equip, host.Run(g => g.xInGameMenu.enCurrentView));

                host.Frames(10);
                Press(Keys.Z, Keys.Down, Keys.Down, Keys.Z);
                Assert.Null(host.Run(g => g.xLocalPlayer.xEquipment.xHat));
                Assert.Equal(iDefense, host.Run(g => g.xLocalPlayer.xEntity.xBaseStats.iDefense));
                Assert.Equal(iHats, host.Run(g => g.xLocalPlayer.xInventory.GetAmount(ItemCodex.ItemTypes._Hat_AppleHat)));
            }
            finally
            {
                QuitToMainMenu();
            }
        }

        /// <summary>
        /// The menu opens on the Character tab, and going back to it from the Equip tab draws the
        /// Character page again (its render sets the left panel's character help).
        /// </summary>
        [Fact]
        public void TheCharacterTabDrawsTheCharacterPage()
        {
            try
            {
                Assert.True(StartStoryGame());
                Press(Keys.Escape);
                host.Frames(2);
                Assert.Equal("InGameMenu_CharacterTitle", host.Run(g => g.xInGameMenu.sLeftInfoTitleID));
                Press(Keys.Right);
                host.Frames(2);
                Assert.NotEqual("InGameMenu_CharacterTitle", host.Run(g => g.xInGameMenu.sLeftInfoTitleID));
                Press(Keys.Left);
                host.Frames(2);
                Assert.Equal("InGameMenu_CharacterTitle", host.Run(g => g.xInGameMenu.sLeftInfoTitleID));
            }
            finally
            {
                QuitToMainMenu();
            }
        }

        /// <summary>
        /// A pet (made as the game's taming makes it) and four damage pet foods given as set-up: on the Character page Down
        /// and Right choose the pet box and Z opens the pet menu; its feed page (first entry) opens no list on a category
        /// without food (HP), lists the damage foods on the third, and each Z feeds one: 4 x 3 points take the pet's damage
        /// to level 1 and give its damage bonus.
        /// </summary>
        [Fact]
        public void ThePetBoxOfTheCharacterPageOpensThePetMenuThatFeedsThePet()
        {
            try
            {
                Assert.True(StartStoryGame());
                PetInfo xPet = host.Run(g =>
                {
                    g._Item_PickUp(ItemCodex.ItemTypes._Misc_DamagePetFood, g.xLocalPlayer, 4, false);
                    g._Enemy_TurnEnemyIntoPet(g.xLocalPlayer, g._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Rabbi, g.xLocalPlayer.xEntity.xTransform.v2Pos + new Microsoft.Xna.Framework.Vector2(60, 0)), true);
                    return g.xLocalPlayer.xEquipment.xActivePet;
                });
                Press(Keys.Escape, Keys.Z, Keys.Down, Keys.Right, Keys.Z);
                Assert.True(host.FramesUntil(g => g.xShopMenu.bInMenu && g.xShopMenu.bIsPetMenu && g.xShopMenu.iOpenCloseCounter == 0, 120));
                Press(Keys.Z);
                Assert.True(host.FramesUntil(g => g.xShopMenu.enCurrentMenu == ShopMenu.ShopType.Feed && g.xShopMenu.iOpenCloseCounter == 0, 120));
                Press(Keys.Z);
                Assert.False(host.Run(g => g.xShopMenu.bInContentWindow));
                Press(Keys.Down, Keys.Down, Keys.Z);
                Assert.True(host.Run(g => g.xShopMenu.bInContentWindow && g.xShopMenu.lxCurrentDisplay.Count == 1));
                for (int i = 0; i < 4; i++)
                    Press(Keys.Z);
                Assert.Equal((0, (ushort)1, (ushort)2), host.Run(g => (g.xLocalPlayer.xInventory.GetAmount(ItemCodex.ItemTypes._Misc_DamagePetFood), xPet.deniStatLevels[PetInfo.PetBonus.Damage], xPet.deniStatLevelProgress[PetInfo.PetBonus.Damage])));
                Assert.True(host.Run(g => xPet.deniStatBonuses[PetInfo.PetBonus.Damage]) > 0);
            }
            finally
            {
                QuitToMainMenu();
            }
        }

        /// <summary>
        /// System tab (left of Character): Z opens the video options page, down moves its line,
        /// X closes it again.
        /// </summary>
        [Fact]
        public void TheSystemPageOpensItsOptionsPages()
        {
            try
            {
                Assert.True(StartStoryGame());
                Press(Keys.Escape, Keys.Left, Keys.Z, Keys.Z);
                Assert.Equal(InGameMenu.SystemView.Categories.OptionsVideo, host.Run(g => g.xInGameMenu.xSystemView.enSelectedCategory));
                Assert.Equal(InGameMenu.SystemView.MenuLevel.Content, host.Run(g => g.xInGameMenu.xSystemView.enMenuLevel));
                Press(Keys.Down);
                Assert.Equal(1, host.Run(g => g.xInGameMenu.xSystemView.iInContentPosition));
                Press(Keys.X);
                Assert.Equal(InGameMenu.SystemView.MenuLevel.Category, host.Run(g => g.xInGameMenu.xSystemView.enMenuLevel));
            }
            finally
            {
                QuitToMainMenu();
            }
        }
    }
}
