using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SoG;
using Xunit;

namespace Game.Tests
{
    /// <summary> Held keys: one held past the in-game menu's closing acts once; Escape held through a scene skips it. </summary>
    [Collection("game")]
    public class HeldKeyTests
    {
        private readonly GameHost host;

        public HeldKeyTests(GameFixture fixture)
        {
            host = fixture.Host;
        }

        /// <summary>
        /// Story game: Escape held 40 frames closes the in-game menu and leaves it closed; Z held 1.6 s
        /// on Save and Quit ends on the main menu's top page, which stays there (the held Z does not go
        /// on to the character page and load the character again).
        /// </summary>
        [Fact]
        public void AHeldKeyThatClosesTheInGameMenuActsOnce()
        {
            InGameMenu.BaseView enTab = host.Run(g => g.xInGameMenu.xTopView.enSelectedMainView);
            InGameMenu.SystemView.Categories enCategory = host.Run(g => g.xInGameMenu.xSystemView.enSelectedCategory);
            Assert.True(host.StartStoryGame());
            try
            {
                host.Frames(30);
                host.Press(Keys.Escape);
                Assert.True(host.Run(g => g.xInGameMenu.bInGameMenu));
                host.Hold(Keys.Escape, 40);
                Assert.False(host.Run(g => g.xInGameMenu.bInGameMenu));

                // Save and Quit: the System tab (left of the first), its entry above the first (the menu keeps its
                // cursors, so they are put on the first tab and entry).
                host.Press(Keys.Escape);
                Assert.True(host.Run(g => g.xInGameMenu.bInGameMenu));
                host.Run(g => g.xInGameMenu.xTopView.enSelectedMainView = InGameMenu.BaseView.Character);
                host.Press(Keys.Left);
                host.Press(Keys.Z);
                host.Run(g => g.xInGameMenu.xSystemView.enSelectedCategory = InGameMenu.SystemView.Categories.OptionsVideo);
                host.Press(Keys.Up);
                Assert.Equal(InGameMenu.SystemView.Categories.SaveAndQuit, host.Run(g => g.xInGameMenu.xSystemView.enSelectedCategory));
                host.Hold(Keys.Z, 96);
                host.Frames(60);
                Assert.Equal(StateMaster.GameStates.MainMenu, host.Run(g => g.xStateMaster.enGameState));
                Assert.Equal(GlobalData.MainMenu.MenuLevel.TopMenu, host.Run(g => g.xGlobalData.xMainMenuData.enMenuLevel));
                Assert.Equal(GlobalData.MainMenu.MenuLevel.Null, host.Run(g => g.xGlobalData.xMainMenuData.enTargetMenuLevel));
            }
            finally
            {
                host.QuitToMainMenu();
                host.Run(() =>
                {
                    host.Game.xInGameMenu.xTopView.enSelectedMainView = enTab;
                    host.Game.xInGameMenu.xSystemView.enSelectedCategory = enCategory;
                });
            }
        }

        /// <summary>
        /// Story, the toy machine's arena refight (picked as the challenge menu picks it, the machine felled by a set-up blow):
        /// Escape held through its defeat scene (180 frames of its own) opens no in-game menu and skips the scene, after which
        /// the player has control again.
        /// </summary>
        [Fact]
        public void EscapeHeldThroughASceneSkipsIt()
        {
            Assert.True(host.StartStoryGame());
            try
            {
                host.Run(g =>
                {
                    g.xLocalPlayer.xEntity.dsfArbitraryTemporaryValues["ArenaEncounter"] = (float)(int)EnemyCodex.EnemyTypes.EnragedToyMachine;
                    g.xLocalPlayer.xEntity.dsfArbitraryTemporaryValues["ArenaScaling"] = 0f;
                    g._Level_PrepareSwitch(LevelBlueprint.GetBlueprint(Level.ZoneEnum.ArenaBossRefightBaseLevel), 0, 0, -1, Level.ZoneEnum.None, false);
                    return 0;
                });
                Assert.True(host.ArrivedIn(Level.ZoneEnum.ArenaBossRefightBaseLevel, 3000));
                host.Run(g =>
                {
                    Bagmen.RogueToyFactoryBossRoomBagman xBag = g._EntityMaster_GetBagmanOfType<Bagmen.RogueToyFactoryBossRoomBagman>();
                    g._Enemy_TakeArbitraryDamage(xBag.xBoss.xOwner, xBag.xBoss.xOwner.xBaseStats.iHP, 0, new AttackPhase(xBag));
                    return 0;
                });
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || g.xCutsceneMaster.bInCutscene, 120));
                Assert.True(host.HoldUntil(Keys.Escape, g => !g.xCutsceneMaster.bInCutscene, 100), host.Run(g => "menu open: " + g.xInGameMenu.bInGameMenu));
                Assert.False(host.Run(g => g.xInGameMenu.bInGameMenu));
                Assert.Equal(new Vector2(1000, 1000), host.Run(g => g._EntityMaster_GetBagmanOfType<Bagmen.RogueToyFactoryBossRoomBagman>().xBoss.xOwner.xTransform.v2Pos));
                Assert.True(host.FramesUntil(g => g._State_PlayerHasControl() && g.xRenderMaster.xCurrentScreenFade == null, 60));
                Assert.Null(host.Run(g => GameHost.Fatal(g)));
            }
            finally
            {
                host.QuitToMainMenu();
            }
        }
    }
}
