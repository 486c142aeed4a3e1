/*
 * Drives a running game through the shared host to check arcade mode: a random hero's look, floor
 * 1 entered through Arcadia's gate, a death that is scored, banked and saved, the double-damage
 * curse on a slime's hit, and the high score page reached from the menu. Most tests enter Arcadia
 * by name, step frames and read game state through host.Run, then quit to the main menu in a
 * finally block; the high score test walks back to the top menu by keys instead.
 */
using System.IO;
using Microsoft.Xna.Framework.Input;
using SoG;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The collection shares one fixture's host with the other arcade test classes, so xUnit runs
    /// these tests one at a time against one game, and each must leave it at the main menu.
    /// </summary>
    [Collection("game")]
    public class ArcadeRunTests
    {
        private readonly GameHost host;

        public ArcadeRunTests(GameFixture fixture)
        {
            host = fixture.Host;
        }

        /// <summary>
        /// No summary: the start that EnterArcadia makes must not give the hero the default look.
        /// </summary>
        [Fact]
        public void ARandomHeroGetsARandomLook()
        {
            try
            {
                Assert.True(host.EnterArcadia("Runner"));
                // The default look (CharacterDisplay.CreateEmpty): the first male hairstyle and clothing set A.
                PlayerPalette.ClothingSet xDefault = PlayerPalette.GetSet(PlayerPalette.ClothingSet.SetNames.TypeA);
                // The assert fails only when the hairdo and all four colours match the default
                // together; any one difference passes.
                Assert.False(host.Run(g => g.xLocalPlayer.xEquipment.xHairdo.enItemType == ItemCodex.ItemTypes._Hairdo_Gay
                    && g.xLocalPlayer.xEquipment.xClothingSet.enHairColor == xDefault.enHairColor
                    && g.xLocalPlayer.xEquipment.xClothingSet.enPonchoColor == xDefault.enPonchoColor
                    && g.xLocalPlayer.xEquipment.xClothingSet.enShirtColor == xDefault.enShirtColor
                    && g.xLocalPlayer.xEquipment.xClothingSet.enPantColor == xDefault.enPantColor));
            }
            finally
            {
                // Quitting here, even after a failed assert, lets the next test in the collection
                // start from the menu.
                host.QuitToMainMenu();
            }
            // Checked after the finally, so it only runs when the try succeeded, and it proves the
            // quit reached the menu.
            Assert.Equal(StateMaster.GameStates.MainMenu, host.Run(g => g.xStateMaster.enGameState));
        }

        /// <summary>
        /// Walking down from the arrival point into Arcadia's gate starts the run on floor 1: the player is in
        /// its first room (every room of a floor loads as the roguelike room layout, the zone its loader
        /// names), set up with exits and its gate, and moves there.
        /// </summary>
        [Fact]
        public void WalkingIntoArcadiasGateStartsFloorOne()
        {
            try
            {
                Assert.True(host.EnterArcadia("Runner"));
                Assert.True(host.WalkIntoArcadiasGate());
                // Sixty frames let the first room finish loading before the session is read.
                host.Frames(60);
                Assert.Null(host.Run(g => GameHost.Fatal(g)));
                // The session is taken once; the later lambdas ignore g and read this same object.
                GameSessionData.RogueLikeSession xSession = host.Game.xGameSessionData.xRogueLikeSession;
                Assert.Equal(1, host.Run(g => xSession.iCurrentFloor));
                Assert.True(host.Run(g => xSession.bInRun));
                // Both just-entered flags being false shows the floor's entry handling has already
                // run.
                Assert.True(host.Run(g => xSession.xCurrentRoom == xSession.xCurrentFloor.lxRooms[0] && !xSession.bJustEnteredNewFloor && !xSession.bJustEnteredRun));
                // Zoning fields are the room's exits; the OpenGatesAtEnemyClear bagman is its
                // gate.
                Assert.True(host.Run(g => g.xLevelMaster.xCurrentLevel.lxZoningFields.Count > 0 && g._EntityMaster_GetBagmanOfType<Bagmen.OpenGatesAtEnemyClear>() != null));
                float fY = host.Run(g => g.xLocalPlayer.xEntity.xTransform.v2Pos.Y);
                for (int i = 0; i < 5; i++)
                    host.Press(Keys.Up);
                // Y shrinks as the player moves up the screen, so five Up presses must lower it.
                Assert.True(host.Run(g => g.xLocalPlayer.xEntity.xTransform.v2Pos.Y) < fY);
            }
            finally
            {
                host.QuitToMainMenu();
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
                Assert.True(host.EnterArcadia("Runner"));
                // Baseline for the banking check: the saved gold before the run.
                int iSavedGold = host.Run(g => g.xGlobalData.xLocalRoguelikeData.iSavedGold);
                Assert.True(host.WalkIntoArcadiasGate());
                host.Run(() =>
                {
                    Game1 g = host.Game;
                    g.xGameSessionData.xRogueLikeSession.iScore = 4321;
                    // Two minutes alive (7200 frames) earn game-over gold.
                    g.xGameSessionData.xRogueLikeSession.iActiveTimeForGoldBonus = 7200;
                    g.xLocalPlayer.xViewStats.iLevel = 4;
                    // Damage equal to HP plus barrier makes this one hit fatal.
                    g._Player_TakeDamage(g.xLocalPlayer, g.xLocalPlayer.xEntity.xBaseStats.iHP + g.xLocalPlayer.xEntity.xBaseStats.iBarrierHP);
                });
                Assert.True(host.FramesUntil(g => g.xStateMaster.enPlayingState == StateMaster.GameplayStates.GameOverScreen, 10));
                Assert.Contains(host.Run(g => g.xGlobalData.xLocalRoguelikeData.lxHighScoreEntries), e => e.sCharacterName == "Runner" && e.iScore == 4321 && e.iFloorProgress == 1);

                // The game-over screen takes Z only once its counter reaches 1000.
                Assert.True(host.FramesUntil(g => g.xStateMaster.xGameOverControl.iGameOverCounter >= 1000, 2000));
                int iGold = host.Run(g => g.xGameSessionData.xRogueLikeSession.iTotalGoldRewardFromRun);
                // A positive reward shows the 7200 active frames earned gold.
                Assert.True(iGold > 0);
                host.Press(Keys.Z);
                // A fatal error also ends the wait, so it surfaces in the asserts below rather
                // than as a 3000-frame timeout.
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || g.xStateMaster.enPlayingState == StateMaster.GameplayStates.Playing && g.xLevelMaster.xZoningHelper.iZoningStateProgress == 0
                    && g.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.RogueLike_NewArcadia, 3000));
                host.Frames(5);
                host.CloseNewNPCNotices();
                Assert.False(host.Run(g => g.xGameSessionData.xRogueLikeSession.bInRun));
                Assert.Equal(1, host.Run(g => (int)g.xLocalPlayer.xViewStats.iLevel));
                // Banked gold adds to the baseline: for example 200 saved plus a 35 reward must
                // read 235 both here and as money.
                Assert.Equal(iSavedGold + iGold, host.Run(g => g.xGlobalData.xLocalRoguelikeData.iSavedGold));
                Assert.Equal(iSavedGold + iGold, host.Run(g => g.xLocalPlayer.xInventory.GetMoney()));

                // Save and Quit.
                string sSave = Path.Combine(host.Run(g => g.sAppData), "arcademode.sav");
                // Deleting first means the Exists check proves Save and Quit wrote the file.
                File.Delete(sSave);
                host.PressSaveAndQuit();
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
                host.QuitToMainMenu();
            }
            Assert.Equal(StateMaster.GameStates.MainMenu, host.Run(g => g.xStateMaster.enGameState));
        }

        /// <summary>
        /// In a run, a slime's hit takes twice as much with the double-damage curse worn (set-up) as without,
        /// and the floor's damage-taken count and hit count, which its grade reads, hold every point and hit taken.
        /// </summary>
        [Fact]
        public void TheDoubleDamageCurseDoublesAHitAndTheFloorCountsWhatIsTaken()
        {
            try
            {
                Assert.True(host.EnterArcadia("Runner"));
                Assert.True(host.WalkIntoArcadiasGate());
                host.Frames(60);
                // The stats object is kept so HP can be read before and after each strike.
                BaseStats xStats = host.Run(g => g.xLocalPlayer.xEntity.xBaseStats);
                int iStart = host.Run(g => xStats.iHP);
                Assert.Equal(0, host.Run(g => g.xGameSessionData.xRogueLikeSession.iDamageTakenOnFloor));
                // The slime spawns on the player so its strike can land at once.
                Enemy xSlime = host.Run(g => g._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.GreenSlime, g.xLocalPlayer.xEntity.xTransform.v2Pos));

                host.EnemyStrikes(xSlime);
                int iPlain = iStart - host.Run(g => xStats.iHP);
                Assert.True(iPlain > 0);
                // Both invincibility counters must run out, or the second strike could deal
                // nothing.
                Assert.True(host.FramesUntil(g => g.xLocalPlayer.xEntity.iPostHitInvincibility <= 0 && g.xLocalPlayer.xEntity.iFakeHitInvincibility <= 0, 300));
                // The curse slot is static game data, so the finally block sets it back to None
                // for later tests.
                host.Run(g => CAS.WorldRogueLikeData.enCurseTreatSlot01 = RogueLikeMode.TreatsCurses.Curse_TakeDoubleDamage);
                int iBefore = host.Run(g => xStats.iHP);
                host.EnemyStrikes(xSlime);
                // If the plain hit took 3, the cursed one must take 6.
                Assert.Equal(2 * iPlain, iBefore - host.Run(g => xStats.iHP));
                // The floor count holds every point lost since the start: 3 plus 6 gives 9 in that
                // example.
                Assert.Equal(iStart - host.Run(g => xStats.iHP), host.Run(g => g.xGameSessionData.xRogueLikeSession.iDamageTakenOnFloor));
                // Two strikes give a hit count of 2, kept as a float.
                Assert.Equal(2f, host.Run(g => g.xGameSessionData.xRogueLikeSession.fHitsTakenOnFloor));
            }
            finally
            {
                host.Run(g => CAS.WorldRogueLikeData.enCurseTreatSlot01 = RogueLikeMode.TreatsCurses.None);
                host.QuitToMainMenu();
            }
            Assert.Equal(StateMaster.GameStates.MainMenu, host.Run(g => g.xStateMaster.enGameState));
        }

        /// <summary> Arcade mode's Highscore entry opens the high score page, which draws the local list. </summary>
        [Fact]
        public void TheArcadeHighscoreEntryOpensTheDrawnHighScorePage()
        {
            // The entry is added to the local list before the menu opens and is not removed
            // afterwards.
            host.Run(g => { g.xGlobalData.xLocalRoguelikeData.AddHighScore(new GlobalData.RogueLikePersistentData.HighScoreEntry("Scorer", 99999, 7)); return 0; });
            GlobalData.MainMenu xMenu = host.Game.xGlobalData.xMainMenuData;
            host.OpenTopMenu();
            // Top-menu entry 1, then entry 2 on the next page, is the Highscore path the summary
            // names.
            host.PressDownUntil(() => xMenu.iTopMenuSelection, 1);
            host.Press(Keys.Z);
            host.WaitForMenu(GlobalData.MainMenu.MenuLevel.SelectMultiOrSingle);
            host.PressDownUntil(() => xMenu.iMultiOrSingleplayerSelection, 2);
            host.Press(Keys.Z);
            host.WaitForMenu(GlobalData.MainMenu.MenuLevel.Highscore);
            Assert.Null(host.Run(g => GameHost.Fatal(g)));
            // The check expects the added 99999 entry at index 0 of the list.
            Assert.Equal("Scorer", host.Run(g => g.xGlobalData.xLocalRoguelikeData.lxHighScoreEntries[0].txName.sText));

            // Each X goes back one menu level, first to the single-or-multi page, then to the top
            // menu.
            host.Press(Keys.X);
            host.WaitForMenu(GlobalData.MainMenu.MenuLevel.SelectMultiOrSingle);
            host.Press(Keys.X);
            host.WaitForMenu(GlobalData.MainMenu.MenuLevel.TopMenu);
            Assert.Equal(StateMaster.GameStates.MainMenu, host.Run(g => g.xStateMaster.enGameState));
        }
    }
}
