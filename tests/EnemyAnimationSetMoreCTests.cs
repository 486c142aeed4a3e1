using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SoG;
using Xunit;

namespace Game.Tests
{
    /// <summary> A boss that stood still without its animation set. </summary>
    [Collection("game")]
    public class EnemyAnimationSetMoreCTests
    {
        private readonly GameHost host;

        public EnemyAnimationSetMoreCTests(GameFixture fixture)
        {
            host = fixture.Host;
        }

        /// <summary>
        /// The troll, placed in battle near the player (with the chicken its white potion turns it into, as its rooms give it) in a story zone (the arena, reached as set-up), jumps, walks or dashes
        /// at it and its slam takes HP; its health set to 1, a sword swing fells it and it lies in its fall (50, 51), which its
        /// battle's bagman takes over.
        /// </summary>
        [Fact]
        public void TheTrollInAStoryZoneHurtsThePlayerAndFalls()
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
                Enemy xEnemy = host.Run(g =>
                {
                    Vector2 v2Player = g.xLocalPlayer.xEntity.xTransform.v2Pos;
                    Enemy xTroll = g._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.BossTroll, v2Player + new Vector2(70, 0));
                    xTroll.xBehaviour.recHomeRectangle = new Rectangle((int)v2Player.X - 150, (int)v2Player.Y - 100, 300, 200);
                    xTroll.xBehaviour.bActive = true;
                    (xTroll as Boss).EnterBattle();
                    (xTroll.xBehaviour as Behaviours.TrollBossAI).xReplacementChicken = g._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Chicken, new Vector2(30000, 30000));
                    return xTroll;
                });
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || g.xLocalPlayer.xEntity.xBaseStats.iHP < 100000, 1500));
                Assert.Null(host.Run(g => GameHost.Fatal(g)));
                Assert.True(host.FramesUntil(g => xEnemy.xRenderComponent.iActiveAnimation <= 1 && xEnemy.xRenderComponent.v2OffsetRenderPos.Y == 0, 600));
                host.Press(Keys.Right);
                host.Run(g =>
                {
                    xEnemy.xBaseStats.iHP = 1;
                    xEnemy.xTransform.v2Pos = g.xLocalPlayer.xEntity.xTransform.v2Pos + new Vector2(24, 0);
                    return 0;
                });
                host.Press(Keys.Z);
                Assert.True(host.FramesUntil(g => xEnemy.bDefeated, 30));
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || xEnemy.xRenderComponent.iActiveAnimation >= 50, 300));
                Assert.Null(host.Run(g => GameHost.Fatal(g)));
            }
            finally
            {
                host.QuitToMainMenu();
            }
        }
    }
}
