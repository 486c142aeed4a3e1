/*
 * Two tests on arcade starts, each running the shared game through GameHost: host.Run executes
 * code on the game and returns its value, and the Frames, FramesUntil and HoldUntil calls step
 * frames and feed keys. The first checks that an arcade entry lands in game, in rogue-like mode,
 * in the Arcadia zone with the nickname passed, then that quitting the session returns to the main
 * menu. The second writes the house flag into the arcade save, quits, enters again so the level is
 * built from that save, and proves by a key hold that the player can move. Its finally block
 * removes the flag and saves again.
 */
using Microsoft.Xna.Framework.Input;
using SoG;
using Xunit;

namespace Game.Tests
{
    [Collection("game")]
    public class ArcadeTests
    {
        private readonly GameHost host;

        public ArcadeTests(GameFixture fixture)
        {
            host = fixture.Host;
        }

        [Fact]
        public void ArcadeRunStartsWithThePlayerInArcadia()
        {
            Assert.True(host.EnterArcadia("Arcade"));
            // Sixty frames let the entry settle before the state, mode and zone are read.
            host.Frames(60);
            Assert.Null(host.Run(g => GameHost.Fatal(g)));
            Assert.Equal(StateMaster.GameStates.InGame, host.Run(g => g.xStateMaster.enGameState));
            Assert.Equal(StateMaster.GameModes.RogueLike, host.Run(g => g.xStateMaster.enGameMode));
            Assert.Equal(Level.ZoneEnum.RogueLike_NewArcadia, host.Run(g => g.xLevelMaster.xCurrentLevel.enZone));
            Assert.True(host.Run(g => g.dixPlayers.ContainsValue(g.xLocalPlayer) && g.xLocalPlayer.sNetworkNickname == "Arcade"));

            // The quit runs on the game, and five frames let the state switch to the main menu
            // before it is checked.
            host.Run(() => host.Game._State_QuitSession());
            host.Frames(5);
            Assert.Null(host.Run(g => GameHost.Fatal(g)));
            Assert.Equal(StateMaster.GameStates.MainMenu, host.Run(g => g.xStateMaster.enGameState));
        }

        /// <summary>
        /// An arcade file with the player's house built starts in a playable Arcadia: the house's door mat, made while the
        /// level loads, takes the player's movement collider, which the first spawn must have given it by then.
        /// </summary>
        [Fact]
        public void AnArcadeStartWithThePlayerHouseBuiltPlays()
        {
            try
            {
                // This first entry only gives a session in which to set the flag and write the
                // file; the quit after it makes the second entry load the level from the saved
                // file.
                Assert.True(host.EnterArcadia("Owner"));
                // Set-up: the house built, in the arcade file.
                host.Run(g =>
                {
                    g.xGlobalData.WorldRelevantData.henActiveFlags.Add(FlagCodex.FlagID._Roguelike_Improvement_PlayerHouse);
                    g._Saving_SaveRogueToFile();
                    return 0;
                });
                host.QuitToMainMenu();

                // On failure the message shows the game's fatal error, if any.
                Assert.True(host.EnterArcadia("Owner"), host.Run(g => "fatal error: " + GameHost.Fatal(g)));
                Assert.True(host.FramesUntil(g => g._State_PlayerHasControl() && g.xStolenInput == null && !g.xCutsceneMaster.bInCutscene, 3000));
                float fX = host.Run(g => g.xLocalPlayer.xEntity.xTransform.v2Pos.X);
                // Holding Right must carry the player more than 10 px within 60 frames, which
                // shows the player is not stuck after the start.
                Assert.True(host.HoldUntil(Keys.Right, g => g.xLocalPlayer.xEntity.xTransform.v2Pos.X > fX + 10, 60));
                Assert.Null(host.Run(g => GameHost.Fatal(g)));
            }
            finally
            {
                // The flag is removed and the file saved again, so later tests sharing this save
                // do not start with the house built.
                host.Run(g =>
                {
                    g.xGlobalData.WorldRelevantData.henActiveFlags.Remove(FlagCodex.FlagID._Roguelike_Improvement_PlayerHouse);
                    g._Saving_SaveRogueToFile();
                    return 0;
                });
                host.QuitToMainMenu();
            }
            Assert.Equal(StateMaster.GameStates.MainMenu, host.Run(g => g.xStateMaster.enGameState));
        }
    }
}
