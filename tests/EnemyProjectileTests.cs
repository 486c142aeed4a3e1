using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using SoG;
using Xunit;

namespace Game.Tests
{
    [Collection("game")]
    public class EnemyProjectileTests
    {
        private readonly GameHost host;

        public EnemyProjectileTests(GameFixture fixture)
        {
            host = fixture.Host;
        }

        [Fact]
        public void AJackLanternsFlameHurtsThePlayer()
        {
            Assert.True(host.StartStoryGame());
            try
            {
                // A PyroPumpkin (JackLanternAI) in line with the player has no bite: only its flame can hurt.
                host.Run(g => g._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.PyroPumpkin, g.xLocalPlayer.xEntity.xTransform.v2Pos + new Vector2(70, 0)));
                int iHP = host.Run(g => g.xLocalPlayer.xEntity.xBaseStats.iHP);
                Assert.True(host.FramesUntil(g => g.xLocalPlayer.xEntity.xBaseStats.iHP < iHP, 1500));
            }
            finally
            {
                host.Run(() => host.Game._State_QuitSession());
                host.Frames(5);
            }
            Assert.Equal(StateMaster.GameStates.MainMenu, host.Run(g => g.xStateMaster.enGameState));
        }

        /// <summary>
        /// In the arcade's season hydras challenge, the summer hydra's breath (fireballs its behaviour makes, each with 40
        /// damage and no layer of its own) lands on the player standing still and hits them: a fireball's phase hits
        /// something and the player's HP drops.
        /// </summary>
        [Fact]
        public void TheSummerHydrasFireballHurtsThePlayerItLandsOn()
        {
            try
            {
                Assert.True(host.EnterArcadia("Fire"));
                host.Run(g =>
                {
                    ArcadeModeArenaMenu.StartChallenge(RogueLikeMode.Room.BossEncounters.SeasonHydras, new Dictionary<byte, PlayerView>());
                    return 0;
                });
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || g.xLevelMaster.xZoningHelper.iZoningStateProgress == 0
                    && g.xEntityMaster.lxActiveEnemies.Count(e => e.xBehaviour is Behaviours.SeasonHydraAI) == 3, 3000));
                host.Run(g => g.xLocalPlayer.xEntity.xBaseStats.iBaseMaxHP = g.xLocalPlayer.xEntity.xBaseStats.iHP = 100000);
                // Each fireball hits on the frame it lands and is gone the next: every one made is kept to be asked.
                HashSet<_EnemySpells_SummerHydraFire> hsxFires = new HashSet<_EnemySpells_SummerHydraFire>();
                Assert.True(host.FramesUntil(g =>
                {
                    hsxFires.UnionWith(g.xEntityMaster.dixActiveSpellInstances.Values.OfType<_EnemySpells_SummerHydraFire>());
                    return GameHost.Fatal(g) != null || hsxFires.Any(f => f.xAttackPhase.xStats.bHasHitSomething);
                }, 3000), hsxFires.Count + " fireballs made, none hit");
                Assert.True(host.Run(g => g.xLocalPlayer.xEntity.xBaseStats.iHP < 100000));
                Assert.Null(host.Run(g => GameHost.Fatal(g)));
            }
            finally
            {
                host.QuitToMainMenu();
            }
        }

        /// <summary>
        /// A moss clump beside the player in a story game (its home, which a room gives it, set around the player) throws its spore
        /// vines there; each bursts where it lands (the vine's animation 4 ends in callback 10, whose Recall makes the blast) and
        /// the blast hurts the player.
        /// </summary>
        [Fact]
        public void AMossClumpsSporeVinesBurstUnderThePlayer()
        {
            Assert.True(host.StartStoryGame());
            try
            {
                host.Run(g =>
                {
                    Vector2 v2Player = g.xLocalPlayer.xEntity.xTransform.v2Pos;
                    g.xLocalPlayer.xEntity.xBaseStats.iBaseMaxHP = g.xLocalPlayer.xEntity.xBaseStats.iHP = 100000;
                    Enemy xMoss = g._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.TimeTemple_Moss, v2Player + new Vector2(60, 0));
                    xMoss.xBehaviour.recHomeRectangle = new Rectangle((int)v2Player.X - 12, (int)v2Player.Y - 12, 24, 24);
                    return 0;
                });
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || g.xLocalPlayer.xEntity.xBaseStats.iHP < 100000, 1500));
                Assert.Null(host.Run(g => GameHost.Fatal(g)));
            }
            finally
            {
                host.QuitToMainMenu();
            }
        }

        /// <summary>
        /// A homing-spawning mega shot (Gundam, Zhamla) with an activation rectangle, set still beside the player: its
        /// attack is turned off 10 frames before its end, when it bursts, and stays off while it shrinks.
        /// </summary>
        [Fact]
        public void AMegaShotsAttackIsOffWhenItBursts()
        {
            Assert.True(host.StartStoryGame());
            try
            {
                _EnemySpells_GundamMegabullet_SpawnsHoming xShot = host.Run(g =>
                {
                    Vector2 v2Player = g.xLocalPlayer.xEntity.xTransform.v2Pos;
                    g.xLocalPlayer.xEntity.xBaseStats.iBaseMaxHP = g.xLocalPlayer.xEntity.xBaseStats.iHP = 100000;
                    _EnemySpells_GundamMegabullet_SpawnsHoming x = (_EnemySpells_GundamMegabullet_SpawnsHoming)g._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._EnemySkill_GundamMegabullet_SpawnsHoming,
                        g.xLocalPlayer.xEntity, v2Player + new Vector2(80, 0), false, new float[] { 0f, 1f, g.xLocalPlayer.xEntity.byPlayerNumberOnServer });
                    x.xPlayerToTarget = g.xLocalPlayer;
                    x.iDestroyAt = 60;
                    x.recOnlyActivateWithin = new Rectangle((int)v2Player.X - 200, (int)v2Player.Y - 200, 400, 400);
                    return x;
                });
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || xShot.iExistTimer >= xShot.iDestroyAt - 10, 120));
                Assert.Null(host.Run(g => GameHost.Fatal(g)));
                Assert.Equal(xShot.iDestroyAt - 10, xShot.iExistTimer);
                Assert.False(host.Run(g => xShot.xAttackPhasePlayer.bRegistered));
            }
            finally
            {
                host.QuitToMainMenu();
            }
        }

        /// <summary>
        /// A light speed fan whose trail wait grows by 5 each leg, sent over three nodes above the player: it warns of each
        /// leg, crosses the nodes and goes.
        /// </summary>
        [Fact]
        public void ALightSpeedFanWithAGrowingTrailWaitCrossesItsNodesAndGoes()
        {
            Assert.True(host.StartStoryGame());
            try
            {
                _EnemySpells_LightSpeedFans xFan = host.Run(g =>
                {
                    Vector2 v2Player = g.xLocalPlayer.xEntity.xTransform.v2Pos;
                    _EnemySpells_LightSpeedFans x = (_EnemySpells_LightSpeedFans)g._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._EnemySkill_TempleGuardian_LightspeedFan,
                        g.xLocalPlayer.xEntity, v2Player + new Vector2(0, -100), false);
                    x.lv2TargetPos = new List<Vector2> { v2Player + new Vector2(100, -100), v2Player + new Vector2(100, -200), v2Player + new Vector2(0, -200) };
                    x.iTrailWaitChange = 5;
                    return x;
                });
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || !g.xEntityMaster.dixActiveSpellInstances.ContainsValue(xFan), 900));
                Assert.Null(host.Run(g => GameHost.Fatal(g)));
            }
            finally
            {
                host.QuitToMainMenu();
            }
        }
    }
}
