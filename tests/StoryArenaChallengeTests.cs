using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SoG;
using Xunit;

namespace Game.Tests
{
    /// <summary> The story arena's later challenges, and the enemies of more than one part that they and the story zones bring. </summary>
    [Collection("game")]
    public class StoryArenaChallengeTests
    {
        private readonly GameHost host;

        public StoryArenaChallengeTests(GameFixture fixture)
        {
            host = fixture.Host;
        }

        /// <summary>
        /// Challenges 4, 5 and 6 (the second to fourth gauntlets: Pecko's, the season knights' and mages', the echo's), picked by keys in
        /// the challenge menu (opened as set-up, with the story flags that unlock them), load the arena with their gauntlet, whose
        /// enemies come at the player (its health set low so that the fight ends fast) and beat it: the game is over.
        /// </summary>
        [Fact]
        public void ChallengesFourToSixLoadAndTheirEnemiesBeatThePlayer()
        {
            Type[] axBagmen = { typeof(Bagmen.ArenaChallengeBagman_Gauntlet2), typeof(Bagmen.ArenaChallengeBagman_Gauntlet3), typeof(Bagmen.ArenaChallengeBagman_Gauntlet4) };
            for (int iChallenge = 1; iChallenge <= 3; iChallenge++)
            {
                try
                {
                    Assert.True(host.StartStoryGame());
                    host.Run(g =>
                    {
                        g.xGameSessionData.henActiveFlags.Add(FlagCodex.FlagID.Recruited_Catherine);
                        g.xGameSessionData.henActiveFlags.Add(FlagCodex.FlagID.TheLostVillage_DefeatImposterElder);
                        g.xGameSessionData.henActiveFlags.Add(FlagCodex.FlagID.Farm_JumboShroom_Defeated);
                        g._State_EnterNewGenericMenu(new ChallengeMenu());
                        return 0;
                    });
                    host.Frames(30);
                    host.Press(Keys.Z);
                    for (int i = 0; i < iChallenge; i++)
                        host.Press(Keys.Down);
                    host.Frames(10);
                    host.Press(Keys.Z);
                    Assert.True(host.ArrivedIn(Level.ZoneEnum.EvergrindArena01, 3000));
                    Type xBagman = axBagmen[iChallenge - 1];
                    Assert.True(host.Run(g => System.Linq.Enumerable.Any(g.xEntityMaster.dbyxBagmen.Values, b => b.GetType() == xBagman)));
                    host.Run(g => g.xLocalPlayer.xEntity.xBaseStats.iHP = 20);
                    Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || g.xStateMaster.enPlayingState == StateMaster.GameplayStates.GameOverScreen, 3000));
                    Assert.Null(host.Run(g => GameHost.Fatal(g)));
                }
                finally
                {
                    host.QuitToMainMenu();
                }
            }
        }

        /// <summary>
        /// A Pecko (head and neck on its body) and an echo (its sword beside it), each placed near the player in the first story
        /// zone, hurt it, and each, its health set to 1, is killed by a sword swing and removed once its death has played.
        /// </summary>
        [Fact]
        public void APeckoAndAnEchoInAStoryZoneHurtThePlayerAndAreKilled()
        {
            Assert.True(host.StartStoryGame());
            try
            {
                host.Run(g =>
                {
                    g._Item_Equipped(ItemCodex.ItemTypes._OneHanded_WoodenSword, Equipment.EquipSlot.Weapon, g.xLocalPlayer, false);
                    g.xLocalPlayer.xEntity.xBaseStats.iBaseMaxHP = g.xLocalPlayer.xEntity.xBaseStats.iHP = 100000;
                    return 0;
                });
                foreach (EnemyCodex.EnemyTypes enType in new[] { EnemyCodex.EnemyTypes.Pecko, EnemyCodex.EnemyTypes.TimeTemple_Echo })
                {
                    Enemy xEnemy = host.Run(g => g._EntityMaster_AddEnemy(enType, g.xLocalPlayer.xEntity.xTransform.v2Pos + new Vector2(40, 0)));
                    int iHP = host.Run(g => g.xLocalPlayer.xEntity.xBaseStats.iHP);
                    Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || g.xLocalPlayer.xEntity.xBaseStats.iHP < iHP, 900));
                    Assert.Null(host.Run(g => GameHost.Fatal(g)));
                    host.Press(Keys.Right);
                    host.Run(g =>
                    {
                        xEnemy.xBaseStats.iHP = 1;
                        xEnemy.xTransform.v2Pos = g.xLocalPlayer.xEntity.xTransform.v2Pos + new Vector2(18, 0);
                        return 0;
                    });
                    host.Press(Keys.Z);
                    Assert.True(host.FramesUntil(g => xEnemy.bDefeated, 30));
                    Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || !g.xEntityMaster.lxActiveEnemies.Contains(xEnemy), 300));
                    Assert.Null(host.Run(g => GameHost.Fatal(g)));
                }
            }
            finally
            {
                host.QuitToMainMenu();
            }
        }

        /// <summary>
        /// Challenges 4, 5 and 6, picked by keys in the challenge menu (opened as set-up), are won: each wave's enemies that the
        /// gauntlet tracks are struck down as set-up (a blow of the player's too large to live), until the gauntlet's last
        /// stage is cleared; its results show, are left by z, the record is kept in the journal and the player
        /// is back in the arena's reception, with no exception on the way.
        /// </summary>
        private static string Stage(Game1 g)
        {
            Bagmen.Bagman xBagman = System.Linq.Enumerable.First(g.xEntityMaster.dbyxBagmen.Values, b => b is Bagmen.ArenaChallengeBagman);
            System.Collections.Generic.List<Enemy> lxEnemies = (System.Collections.Generic.List<Enemy>)xBagman.GetType().GetField("lxEnemies").GetValue(xBagman);
            return "stage " + xBagman.GetType().GetField("iEncounterStage").GetValue(xBagman) + " counter " + xBagman.GetType().GetField("iCounter").GetValue(xBagman)
                + " enemies " + string.Join(",", System.Linq.Enumerable.Select(lxEnemies, e => e.enType + ":" + e.xBaseStats.iHP + ":" + e.bDefeated + ":" + e.xTransform.v2Pos));
        }

        [Fact]
        public void ChallengesFourToSixCanBeWon()
        {
            for (int iChallenge = 1; iChallenge <= 3; iChallenge++)
            {
                try
                {
                    Assert.True(host.StartStoryGame());
                    host.Run(g =>
                    {
                        g.xGameSessionData.henActiveFlags.Add(FlagCodex.FlagID.Recruited_Catherine);
                        g.xGameSessionData.henActiveFlags.Add(FlagCodex.FlagID.TheLostVillage_DefeatImposterElder);
                        g.xGameSessionData.henActiveFlags.Add(FlagCodex.FlagID.Farm_JumboShroom_Defeated);
                        g.xLocalPlayer.xEntity.xBaseStats.iBaseMaxHP = g.xLocalPlayer.xEntity.xBaseStats.iHP = 1000000;
                        g._State_EnterNewGenericMenu(new ChallengeMenu());
                        return 0;
                    });
                    host.Frames(30);
                    host.Press(Keys.Z);
                    for (int i = 0; i < iChallenge; i++)
                        host.Press(Keys.Down);
                    host.Frames(10);
                    host.Press(Keys.Z);
                    Assert.True(host.ArrivedIn(Level.ZoneEnum.EvergrindArena01, 3000));
                    Assert.True(host.FramesUntil(g =>
                    {
                        if (GameHost.Fatal(g) != null || g.xStolenInput is Bagmen.ChallengeResults && ((Bagmen.ChallengeResults)g.xStolenInput).iStage == 4)
                            return true;
                        Bagmen.Bagman xBagman = System.Linq.Enumerable.First(g.xEntityMaster.dbyxBagmen.Values, b => b is Bagmen.ArenaChallengeBagman);
                        System.Collections.Generic.List<Enemy> lxEnemies = (System.Collections.Generic.List<Enemy>)xBagman.GetType().GetField("lxEnemies").GetValue(xBagman);
                        foreach (Enemy xEnemy in lxEnemies.ToArray())
                            if (!xEnemy.bDefeated && xEnemy.xBaseStats.iHP > 0 && g.xStateMaster.iInGameFrameUpdates % 30 == 0)
                                g._Enemy_TakeDamage(xEnemy, 99999, 0, new AttackPhase(g.xLocalPlayer.xEntity));
                        return false;
                    }, 30000), host.Run(g => Stage(g)));
                    Assert.Null(host.Run(g => GameHost.Fatal(g)));
                    host.Press(Keys.Z);
                    Assert.True(host.ArrivedIn(Level.ZoneEnum.EvergrindArenaReception, 600));
                    Assert.True(host.Run(g => g.xLocalPlayer.xJournalInfo.denxChallengeRecords.ContainsKey((ChallengeDataHolder.ChallangeType)(3 + iChallenge))));
                }
                finally
                {
                    host.QuitToMainMenu();
                }
            }
        }
    }
}
