using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SoG;
using Xunit;

namespace Game.Tests
{
    /// <summary> Enemies of story arena challenge 4 that stood still without their animation sets. </summary>
    [Collection("game")]
    public class EnemyAnimationSetTests
    {
        private readonly GameHost host;

        public EnemyAnimationSetTests(GameFixture fixture)
        {
            host = fixture.Host;
        }

        /// <summary>
        /// A BrawlerBot placed near the player in a story zone (the arena, reached as set-up: it is open on each side the robot
        /// may come from, where the first zone's ledges can keep it from reaching) comes at it and its strike takes HP; its
        /// health set to 1, a sword swing kills it and it is removed once its death has played.
        /// </summary>
        [Fact]
        public void ABrawlerBotInAStoryZoneHurtsThePlayerAndIsKilled()
        {
            Assert.True(host.StartStoryGame());
            try
            {
                host.Run(g =>
                {
                    g._Item_Equipped(ItemCodex.ItemTypes._OneHanded_WoodenSword, Equipment.EquipSlot.Weapon, g.xLocalPlayer, false);
                    g.xLocalPlayer.xEntity.xBaseStats.iBaseMaxHP = g.xLocalPlayer.xEntity.xBaseStats.iHP = 100000;
                    g._Level_PrepareSwitchAuto(LevelBlueprint.GetBlueprint(Level.ZoneEnum.EvergrindArena01), 0);
                    return 0;
                });
                Assert.True(host.FramesUntil(g => g.xStateMaster.enGameState == StateMaster.GameStates.InGame && g.xLevelMaster.xZoningHelper.iZoningStateProgress == 0
                    && g.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.EvergrindArena01, 3000));
                Enemy xEnemy = host.Run(g => g._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.BrawlerBot, g.xLocalPlayer.xEntity.xTransform.v2Pos + new Vector2(60, 0)));
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || g.xLocalPlayer.xEntity.xBaseStats.iHP < 100000, 400));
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
            finally
            {
                host.QuitToMainMenu();
            }
        }

        /// <summary>
        /// A monkey placed near the player in the first story zone jumps at it and its grab and shot take HP; its health set
        /// to 1, a sword swing kills it and it is removed once it has slid off.
        /// </summary>
        [Fact]
        public void AMonkeyInAStoryZoneHurtsThePlayerAndIsKilled()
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
                Enemy xEnemy = host.Run(g => g._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.TimeTemple_Monkey, g.xLocalPlayer.xEntity.xTransform.v2Pos + new Vector2(70, 0)));
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || g.xLocalPlayer.xEntity.xBaseStats.iHP < 100000, 400));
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
            finally
            {
                host.QuitToMainMenu();
            }
        }
    }
}
