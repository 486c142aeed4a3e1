using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SoG;
using Xunit;

namespace Game.Tests
{
    /// <summary> Fields that enemies cast on the ground around the player. </summary>
    [Collection("game")]
    public class EnemyFieldTests
    {
        private readonly GameHost host;

        public EnemyFieldTests(GameFixture fixture)
        {
            host = fixture.Host;
        }

        /// <summary>
        /// A purple Guardian placed near the player in the arena casts its slow field (CrystalAI.CreateSlow, as it does on
        /// a player in reach) just below the player; walking down into it, the player is slowed, with no fatal error; the
        /// field gathers and the Guardian goes on to hold its slow.
        /// </summary>
        [Fact]
        public void APurpleGuardiansSlowFieldSlowsThePlayerWalkingInIt()
        {
            Assert.True(host.StartStoryGame());
            try
            {
                host.Run(g =>
                {
                    g.xLocalPlayer.xEntity.xBaseStats.iBaseMaxHP = g.xLocalPlayer.xEntity.xBaseStats.iHP = 100000;
                    g._Level_PrepareSwitchAuto(LevelBlueprint.GetBlueprint(Level.ZoneEnum.EvergrindArena01), 0);
                    return 0;
                });
                Assert.True(host.FramesUntil(g => g.xStateMaster.enGameState == StateMaster.GameStates.InGame && g.xLevelMaster.xZoningHelper.iZoningStateProgress == 0
                    && g.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.EvergrindArena01, 3000));
                Behaviours.CrystalAI xCrystal = host.Run(g =>
                {
                    Vector2 v2Player = g.xLocalPlayer.xEntity.xTransform.v2Pos;
                    Enemy xGuardian = g._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Guardian, v2Player + new Vector2(0, -70));
                    Behaviours.CrystalAI xCast = xGuardian.xBehaviour as Behaviours.CrystalAI;
                    xCast.enCrystalColor = Behaviours.CrystalAI.CrystalColor.Purple;
                    xCast.recHomeRectangle = new Rectangle((int)v2Player.X - 150, (int)v2Player.Y - 150, 300, 300);
                    xCast.CreateSlow(v2Player + new Vector2(0, 50));
                    return xCast;
                });
                Assert.True(host.Run(g => g.xEntityMaster.dixDynamicEnvironment.Values.OfType<CrystalForceField>().Any()));
                Assert.True(host.HoldUntil(Keys.Down, g => GameHost.Fatal(g) != null || g.xLocalPlayer.xEntity.xBaseStats.fCurrentMoveSpeedDebuff < 1f, 60));
                Assert.Null(host.Run(g => GameHost.Fatal(g)));
                // Once its field has gathered, the Guardian holds its slow (and drifts) until it ends it.
                Assert.True(host.FramesUntil(g => xCrystal.enCurrentAction == Behaviours.CrystalAI.CrystalAction.Slow_Active, 120));
            }
            finally
            {
                host.QuitToMainMenu();
            }
        }
    }
}
