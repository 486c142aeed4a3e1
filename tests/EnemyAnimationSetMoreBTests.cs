using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SoG;
using Xunit;

namespace Game.Tests
{
    /// <summary> Ghost Ship enemies that stood still without their animation sets. </summary>
    [Collection("game")]
    public class EnemyAnimationSetMoreBTests
    {
        private readonly GameHost host;

        public EnemyAnimationSetMoreBTests(GameFixture fixture)
        {
            host = fixture.Host;
        }

        /// <summary>
        /// A skeleton placed near the player in a story zone (the arena, reached as set-up) comes at it and its slash takes
        /// HP; the player shifts into twilight (D, the twilight shift given as set-up), where alone the skeleton's body can be
        /// hit, and with its health set to 1 a sword swing kills it and it is removed once it has collapsed.
        /// </summary>
        [Fact]
        public void ASkeletonInAStoryZoneHurtsThePlayerAndIsKilledInTwilight()
        {
            Assert.True(host.StartStoryGame());
            try
            {
                host.Run(g =>
                {
                    g._Item_Equipped(ItemCodex.ItemTypes._OneHanded_WoodenSword, Equipment.EquipSlot.Weapon, g.xLocalPlayer, false);
                    g.xLocalPlayer.xEntity.xBaseStats.iBaseMaxHP = g.xLocalPlayer.xEntity.xBaseStats.iHP = 100000;
                    g.xGameSessionData.henActiveFlags.Add(FlagCodex.FlagID._MainStory_GhostShip_GotTwilightShift);
                    g._Level_PrepareSwitchAuto(LevelBlueprint.GetBlueprint(Level.ZoneEnum.EvergrindArena01), 0);
                    return 0;
                });
                Assert.True(host.FramesUntil(g => g.xStateMaster.enGameState == StateMaster.GameStates.InGame && g.xLevelMaster.xZoningHelper.iZoningStateProgress == 0
                    && g.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.EvergrindArena01, 3000));
                Enemy xEnemy = host.Run(g => g._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.GhostShip_Skeleton, g.xLocalPlayer.xEntity.xTransform.v2Pos + new Vector2(60, 0)));
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || g.xLocalPlayer.xEntity.xBaseStats.iHP < 100000, 400));
                Assert.Null(host.Run(g => GameHost.Fatal(g)));
                host.Press(Keys.D);
                Assert.True(host.Run(g => g.xLocalPlayer.xEntity.bInTwilightMode));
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
