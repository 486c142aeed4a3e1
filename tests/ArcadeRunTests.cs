using System;
using System.IO;
using Microsoft.Xna.Framework.Input;
using SoG;
using Xunit;

namespace Game.Tests
{
    [Collection("game")]
    public class ArcadeRunTests
    {
        private readonly GameHost host;

        public ArcadeRunTests(GameFixture fixture)
        {
            host = fixture.Host;
        }

        private static object Fatal(Game1 g) => typeof(Game1).GetField("exceptionFatalError", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(g);

        /// <summary> Waits for the menu to settle on the page, puts its cursor on the entry, then presses the key there. </summary>
        private void PressOn(GlobalData.MainMenu.MenuLevel enPage, Action<GlobalData.MainMenu> select, Keys enKey)
        {
            Assert.True(host.FramesUntil(g => g.xGlobalData.xMainMenuData.enMenuLevel == enPage && g.xGlobalData.xMainMenuData.enTargetMenuLevel == GlobalData.MainMenu.MenuLevel.Null, 300));
            host.Run(g => { select(g.xGlobalData.xMainMenuData); return 0; });
            host.Press(enKey);
        }

        /// <summary> Top menu, arcade mode, single player, a random hero named "Runner"; true once the player stands in Arcadia. </summary>
        private bool EnterArcadiaAsRandomHero()
        {
            host.Run(g => { g.xGlobalData.xMainMenuData.Transition(GlobalData.MainMenu.MenuLevel.TopMenu); return 0; });
            PressOn(GlobalData.MainMenu.MenuLevel.TopMenu, m => m.iTopMenuSelection = 1, Keys.Z);
            PressOn(GlobalData.MainMenu.MenuLevel.SelectMultiOrSingle, m => m.iMultiOrSingleplayerSelection = 0, Keys.Z);
            PressOn(GlobalData.MainMenu.MenuLevel.SelectCreateOrRandom, m => m.iCreateOrRandomizeRogueSelection = 1, Keys.Z);
            PressOn(GlobalData.MainMenu.MenuLevel.EnterName, m => host.Game.xTextInputMaster.lxActiveInputs["EnterName"].sInput = "Runner", Keys.Enter);
            return host.FramesUntil(g => Fatal(g) != null || g.xStateMaster.enGameState == StateMaster.GameStates.InGame && g.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.RogueLike_NewArcadia
                && g.xLevelMaster.xZoningHelper.iZoningStateProgress == 0, 3000) && Fatal(host.Game) == null;
        }

        private void QuitToMainMenu()
        {
            host.Run(() =>
            {
                if (host.Game.xStateMaster.enGameState == StateMaster.GameStates.InGame)
                    host.Game._State_QuitSession();
            });
            host.Frames(5);
        }

        [Fact]
        public void ARandomHeroGetsARandomLook()
        {
            try
            {
                Assert.True(EnterArcadiaAsRandomHero());
                // The default look (CharacterDisplay.CreateEmpty): the first male hairstyle and clothing set A.
                PlayerPalette.ClothingSet xDefault = PlayerPalette.GetSet(PlayerPalette.ClothingSet.SetNames.TypeA);
                Assert.False(host.Run(g => g.xLocalPlayer.xEquipment.xHairdo.enItemType == ItemCodex.ItemTypes._Hairdo_Gay
                    && g.xLocalPlayer.xEquipment.xClothingSet.enHairColor == xDefault.enHairColor
                    && g.xLocalPlayer.xEquipment.xClothingSet.enPonchoColor == xDefault.enPonchoColor
                    && g.xLocalPlayer.xEquipment.xClothingSet.enShirtColor == xDefault.enShirtColor
                    && g.xLocalPlayer.xEquipment.xClothingSet.enPantColor == xDefault.enPantColor));
            }
            finally
            {
                QuitToMainMenu();
            }
            Assert.Equal(StateMaster.GameStates.MainMenu, host.Run(g => g.xStateMaster.enGameState));
        }

        /// <summary> Walking down from the arrival point into Arcadia's gate starts the run on floor 1. </summary>
        [Fact]
        public void WalkingIntoArcadiasGateStartsFloorOne()
        {
            try
            {
                Assert.True(EnterArcadiaAsRandomHero());
                host.Frames(30);
                host.Run(() => GameHost.lenKeysDown.Add(Keys.Down));
                bool bLeft = host.FramesUntil(g => g.xLevelMaster.xZoningHelper.iZoningStateProgress != 0, 600);
                host.Run(() => GameHost.lenKeysDown.Remove(Keys.Down));
                Assert.True(bLeft);
                Assert.True(host.FramesUntil(g => Fatal(g) != null || g.xLevelMaster.xZoningHelper.iZoningStateProgress == 0 && g.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.RogueLike_TestMoset, 100000));
                Assert.Null(host.Run(g => Fatal(g)));
                Assert.Equal(1, host.Run(g => g.xGameSessionData.xRogueLikeSession.iCurrentFloor));
                Assert.True(host.Run(g => g.xGameSessionData.xRogueLikeSession.bInRun));
            }
            finally
            {
                host.Run(() => GameHost.lenKeysDown.Remove(Keys.Down));
                QuitToMainMenu();
            }
            Assert.Equal(StateMaster.GameStates.MainMenu, host.Run(g => g.xStateMaster.enGameState));
        }

        /// <summary>
        /// A death in a run: the run goes into the high scores, Z on the game-over screen returns to Arcadia with
        /// the run over, its level gone and its game-over gold banked, and Save and Quit writes the arcade save.
        /// </summary>
        [Fact]
        public void ADeathInARunIsRecordedBankedAndSaved()
        {
            try
            {
                Assert.True(EnterArcadiaAsRandomHero());
                int iSavedGold = host.Run(g => g.xGlobalData.xLocalRoguelikeData.iSavedGold);
                host.Run(g => { g._EntityMaster_GetBagmanOfType<Bagmen.ArcadiaBagman>().InitiateRun(); return 0; });
                Assert.True(host.FramesUntil(g => Fatal(g) != null || g.xLevelMaster.xZoningHelper.iZoningStateProgress == 0 && g.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.RogueLike_TestMoset, 100000));
                host.Run(() =>
                {
                    Game1 g = host.Game;
                    g.xGameSessionData.xRogueLikeSession.iScore = 4321;
                    // Two minutes alive (7200 frames) earn game-over gold.
                    g.xGameSessionData.xRogueLikeSession.iActiveTimeForGoldBonus = 7200;
                    g.xLocalPlayer.xViewStats.iLevel = 4;
                    g._Player_TakeDamage(g.xLocalPlayer, g.xLocalPlayer.xEntity.xBaseStats.iHP + g.xLocalPlayer.xEntity.xBaseStats.iBarrierHP);
                });
                Assert.True(host.FramesUntil(g => g.xStateMaster.enPlayingState == StateMaster.GameplayStates.GameOverScreen, 10));
                Assert.Contains(host.Run(g => g.xGlobalData.xLocalRoguelikeData.lxHighScoreEntries), e => e.sCharacterName == "Runner" && e.iScore == 4321 && e.iFloorProgress == 1);

                Assert.True(host.FramesUntil(g => g.xStateMaster.xGameOverControl.iGameOverCounter >= 1000, 2000));
                int iGold = host.Run(g => g.xGameSessionData.xRogueLikeSession.iTotalGoldRewardFromRun);
                Assert.True(iGold > 0);
                host.Press(Keys.Z);
                Assert.True(host.FramesUntil(g => Fatal(g) != null || g.xStateMaster.enPlayingState == StateMaster.GameplayStates.Playing && g.xLevelMaster.xZoningHelper.iZoningStateProgress == 0
                    && g.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.RogueLike_NewArcadia, 3000));
                host.Frames(5);
                Assert.False(host.Run(g => g.xGameSessionData.xRogueLikeSession.bInRun));
                Assert.Equal(1, host.Run(g => (int)g.xLocalPlayer.xViewStats.iLevel));
                Assert.Equal(iSavedGold + iGold, host.Run(g => g.xGlobalData.xLocalRoguelikeData.iSavedGold));
                Assert.Equal(iSavedGold + iGold, host.Run(g => g.xLocalPlayer.xInventory.GetMoney()));

                // Save and Quit: the in-game menu, the System tab (left of the first), its Save and Quit entry
                // (the menu keeps its cursors, so they are put on the first tab and entry).
                string sSave = Path.Combine(host.Run(g => g.sAppData), "arcademode.sav");
                File.Delete(sSave);
                host.Press(Keys.Escape);
                host.Run(g => g.xInGameMenu.xTopView.enSelectedMainView = InGameMenu.BaseView.Character);
                host.Press(Keys.Left);
                host.Press(Keys.Z);
                host.Run(g => g.xInGameMenu.xSystemView.enSelectedCategory = InGameMenu.SystemView.Categories.OptionsVideo);
                host.Press(Keys.Up);
                host.Press(Keys.Z);
                Assert.True(host.FramesUntil(g => g.xStateMaster.enGameState == StateMaster.GameStates.MainMenu, 200));
                Assert.True(File.Exists(sSave));

                // What a restart reads back.
                host.Run(g => g.xGlobalData.xLocalRoguelikeData = new GlobalData.RogueLikePersistentData());
                Assert.True(host.Run(g => g._Loading_LoadRogueFile("arcademode.sav")));
                Assert.Equal(iSavedGold + iGold, host.Run(g => g.xGlobalData.xLocalRoguelikeData.iSavedGold));
                Assert.Contains(host.Run(g => g.xGlobalData.xLocalRoguelikeData.lxHighScoreEntries), e => e.sCharacterName == "Runner" && e.iScore == 4321);
            }
            finally
            {
                QuitToMainMenu();
            }
            Assert.Equal(StateMaster.GameStates.MainMenu, host.Run(g => g.xStateMaster.enGameState));
        }

        /// <summary> Arcade mode's Highscore entry opens the high score page, which draws the local list. </summary>
        [Fact]
        public void TheArcadeHighscoreEntryOpensTheDrawnHighScorePage()
        {
            host.Run(g =>
            {
                g.xGlobalData.xLocalRoguelikeData.AddHighScore(new GlobalData.RogueLikePersistentData.HighScoreEntry("Scorer", 99999, 7));
                g.xGlobalData.xMainMenuData.Transition(GlobalData.MainMenu.MenuLevel.TopMenu);
                return 0;
            });
            PressOn(GlobalData.MainMenu.MenuLevel.TopMenu, m => m.iTopMenuSelection = 1, Keys.Z);
            PressOn(GlobalData.MainMenu.MenuLevel.SelectMultiOrSingle, m => m.iMultiOrSingleplayerSelection = 0, Keys.Down);
            host.Press(Keys.Down);
            host.Press(Keys.Z);
            Assert.True(host.FramesUntil(g => g.xGlobalData.xMainMenuData.enMenuLevel == GlobalData.MainMenu.MenuLevel.Highscore && g.xGlobalData.xMainMenuData.enTargetMenuLevel == GlobalData.MainMenu.MenuLevel.Null, 300));
            host.Frames(10);
            Assert.Null(host.Run(g => Fatal(g)));
            Assert.Equal("Scorer", host.Run(g => g.xGlobalData.xLocalRoguelikeData.lxHighScoreEntries[0].txName.sText));

            host.Press(Keys.X);
            Assert.True(host.FramesUntil(g => g.xGlobalData.xMainMenuData.enMenuLevel == GlobalData.MainMenu.MenuLevel.SelectMultiOrSingle, 300));
            Assert.Equal(StateMaster.GameStates.MainMenu, host.Run(g => g.xStateMaster.enGameState));
        }
    }
}
