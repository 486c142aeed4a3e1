using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SoG;
using Xunit;

namespace Game.Tests
{
    /// <summary> Mt Bloom and desert enemies that stood still without their animation sets. </summary>
    [Collection("game")]
    public class EnemyAnimationSetMoreATests
    {
        private readonly GameHost host;

        public EnemyAnimationSetMoreATests(GameFixture fixture)
        {
            host = fixture.Host;
        }

        /// <summary>
        /// A crystal beetle placed near the player in a story zone (the arena, reached as set-up) winds up, spins at it and
        /// takes HP; its spin over and its health set to 1, a sword swing kills it and it is removed once it has slid off.
        /// </summary>
        [Fact]
        public void ACrystalBeetleInAStoryZoneHurtsThePlayerAndIsKilled()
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
                Enemy xEnemy = host.Run(g => g._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.MtBloom_CrystalBeetle, g.xLocalPlayer.xEntity.xTransform.v2Pos + new Vector2(60, 0)));
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || g.xLocalPlayer.xEntity.xBaseStats.iHP < 100000, 400));
                Assert.Null(host.Run(g => GameHost.Fatal(g)));
                Assert.True(host.FramesUntil(g => ((Behaviours.CrystalBeetleAI)xEnemy.xBehaviour).enCurrentAction == Behaviours.CrystalBeetleAI.Action.Chillin, 600));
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
