using System.Linq;
using Microsoft.Xna.Framework.Input;
using SoG;
using Xunit;

namespace Game.Tests
{
    /// <summary> The story arena's challenge 4 (the second gauntlet): its score after a win, and its end after a loss. </summary>
    [Collection("game")]
    public class ArenaScoreTests
    {
        private readonly GameHost host;

        public ArenaScoreTests(GameFixture fixture)
        {
            host = fixture.Host;
        }

        /// <summary> A new story game; the challenge menu (opened as set-up, with the flag that unlocks challenge 4) picks challenge 4 by keys. </summary>
        private void EnterChallengeFour(int iHP)
        {
            Assert.True(host.StartStoryGame());
            host.Run(g =>
            {
                g.xGameSessionData.henActiveFlags.Add(FlagCodex.FlagID.Recruited_Catherine);
                g.xLocalPlayer.xEntity.xBaseStats.iHP = iHP;
                g._State_EnterNewGenericMenu(new ChallengeMenu());
                return 0;
            });
            host.Frames(30);
            host.Press(Keys.Z);
            host.Press(Keys.Down);
            host.Frames(10);
            host.Press(Keys.Z);
            Assert.True(host.ArrivedIn(Level.ZoneEnum.EvergrindArena01, 3000));
            Assert.True(host.Run(g => g.xEntityMaster.dbyxBagmen.Values.Any(b => b is Bagmen.ArenaChallengeBagman_Gauntlet2)));
        }

        /// <summary>
        /// Challenge 4 is won (set-up: its gauntlet is put at its last stage, which ends it), its results are left by z and, back
        /// at the reception, the arena score that the challenge menu reads is the points of the kept record's grade (400 for
        /// S ... 100 for C, as a load would make it), with no reload, and the menu's next reward follows it.
        /// </summary>
        [Fact]
        public void AWonChallengeAddsItsGradesPointsToTheArenaScore()
        {
            try
            {
                EnterChallengeFour(100);
                Assert.Equal(0, host.Run(g => g.xLocalPlayer.xJournalInfo.iArenaScore));
                host.Run(g =>
                {
                    Bagmen.ArenaChallengeBagman_Gauntlet2 xGauntlet = g.xEntityMaster.dbyxBagmen.Values.OfType<Bagmen.ArenaChallengeBagman_Gauntlet2>().First();
                    xGauntlet.iEncounterStage = 8;
                    xGauntlet.iCounter = 0;
                    return 0;
                });
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || g.xStolenInput is Bagmen.ChallengeResults && ((Bagmen.ChallengeResults)g.xStolenInput).iStage == 4, 600));
                host.Press(Keys.Z);
                Assert.True(host.ArrivedIn(Level.ZoneEnum.EvergrindArenaReception, 600));
                ChallengeDataHolder.Grade enGrade = host.Run(g => g.xLocalPlayer.xJournalInfo.denxChallengeRecords[ChallengeDataHolder.ChallangeType.Challenge04_Gauntlet02].enTotalGrade);
                int iPoints = enGrade == ChallengeDataHolder.Grade.S ? 400 : enGrade == ChallengeDataHolder.Grade.A ? 300 : enGrade == ChallengeDataHolder.Grade.B ? 200 : 100;
                Assert.Equal(iPoints, host.Run(g => g.xLocalPlayer.xJournalInfo.iArenaScore));
                ChallengeMenu xMenu = host.Run(g => { ChallengeMenu xNew = new ChallengeMenu(); g._State_EnterNewGenericMenu(xNew); return xNew; });
                host.Frames(10);
                Assert.Equal(ChallengeMenu.NextReward(iPoints).iRequiredPoints, xMenu.xReward.iRequiredPoints);
                Assert.Null(host.Run(g => GameHost.Fatal(g)));
            }
            finally
            {
                host.QuitToMainMenu();
            }
        }

        /// <summary>
        /// Challenge 4 is lost (the player's health set low, its enemies beat it): after the game over the players are taken
        /// back to the reception, as after a lost boss refight, where no gauntlet runs and no enemy comes; z then does nothing
        /// more than in play.
        /// </summary>
        [Fact]
        public void ALostChallengeEndsItsWavesAndLeadsBackToTheReception()
        {
            try
            {
                EnterChallengeFour(20);
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || g.xStateMaster.enPlayingState == StateMaster.GameplayStates.GameOverScreen, 3000));
                Assert.True(host.ArrivedIn(Level.ZoneEnum.EvergrindArenaReception, 900));
                host.Press(Keys.Z);
                host.Frames(300);
                Assert.Equal(StateMaster.GameplayStates.Playing, host.Run(g => g.xStateMaster.enPlayingState));
                Assert.Equal(Level.ZoneEnum.EvergrindArenaReception, host.Run(g => g.xLevelMaster.xCurrentLevel.enZone));
                Assert.False(host.Run(g => g.xLocalPlayer.xViewStats.bIsDead));
                Assert.False(host.Run(g => g.xEntityMaster.dbyxBagmen.Values.Any(b => b is Bagmen.ArenaChallengeBagman)));
                Assert.Empty(host.Run(g => g.xEntityMaster.lxActiveEnemies.ToList()));
                Assert.Null(host.Run(g => GameHost.Fatal(g)));
            }
            finally
            {
                host.QuitToMainMenu();
            }
        }
    }
}
