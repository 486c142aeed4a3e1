using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SoG;
using Xunit;

namespace Game.Tests
{
    /// <summary> A boss that threw or stood still without its animation set. </summary>
    [Collection("game")]
    public class EnemyAnimationSetSoloHydraTests
    {
        private readonly GameHost host;

        public EnemyAnimationSetSoloHydraTests(GameFixture fixture)
        {
            host = fixture.Host;
        }

        /// <summary>
        /// The solo hydra of an arcade floor 6 room (the floor reached as set-up, a room of a layout
        /// that leaves room for its pit, drawn as one that allows a difficult enemy) headbutts and takes the player's HP; lying stunned after a
        /// headbutt, its health set to 1, it falls to a sword swing and is removed.
        /// </summary>
        [Fact]
        public void TheSoloHydraHurtsThePlayerAndFalls()
        {
            try
            {
                Assert.True(host.EnterArcadia("Solo"));
                Assert.True(host.WalkIntoArcadiasGate());
                host.Run(g =>
                {
                    g.xGameSessionData.xRogueLikeSession.iCurrentFloor = 5;
                    g._Level_PrepareSwitchAuto(LevelBlueprint.GetBlueprint(Level.ZoneEnum.RogueLike_NewFloor), 3, Level.ZoneEnum.RogueLike_NewFloor);
                    return 0;
                });
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || g.xGameSessionData.xRogueLikeSession.iCurrentFloor == 6
                    && g.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.RogueLike_TestMoset && g.xLevelMaster.xZoningHelper.iZoningStateProgress == 0, 3000));
                Level.ZoneEnum enZone = host.Run(g =>
                {
                    // A room of the floor of a layout that leaves room for the pit, entered from a room beside it.
                    RogueLikeMode.Room xRoom = g.xGameSessionData.xRogueLikeSession.xCurrentFloor.lxRooms.First(r => r.enRoomType == RogueLikeMode.Room.RoomTypes.Normal
                        && (r.xNorth == null || r.iRandSeed % 3 != 2));
                    RogueLikeMode.Room xStart = g.xGameSessionData.xRogueLikeSession.xCurrentFloor.lxRooms.First(r => r.xNorth == xRoom || r.xEast == xRoom || r.xSouth == xRoom || r.xWest == xRoom);
                    g.xGameSessionData.xRogueLikeSession.xCurrentRoom = xStart;
                    xRoom.enPropertyFlags |= RogueLikeMode.Room.RoomProperties.AllowDifficultEnemy;
                    g.xLocalPlayer.xEntity.xBaseStats.iBaseMaxHP = g.xLocalPlayer.xEntity.xBaseStats.iHP = 100000;
                    return xStart.xEast == xRoom ? Level.ZoneEnum.RogueLike_ZoneEast : xStart.xWest == xRoom ? Level.ZoneEnum.RogueLike_ZoneWest
                        : xStart.xSouth == xRoom ? Level.ZoneEnum.RogueLike_ZoneSouth : Level.ZoneEnum.RogueLike_ZoneNorth;
                });
                host.Run(g =>
                {
                    g._Level_PrepareSwitch(LevelBlueprint.GetBlueprint(enZone), enZone == Level.ZoneEnum.RogueLike_ZoneNorth ? 3 : enZone == Level.ZoneEnum.RogueLike_ZoneEast ? 4
                        : enZone == Level.ZoneEnum.RogueLike_ZoneSouth ? 1 : 2, 0, -1, enZone);
                    return 0;
                });
                Enemy xHydra = null;
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || g.xLevelMaster.xZoningHelper.iZoningStateProgress == 0
                    && (xHydra = g.xEntityMaster.lxActiveEnemies.FirstOrDefault(e => e.xBehaviour is Behaviours.SoloHydraAI)) != null, 3000));
                Behaviours.SoloHydraAI xAI = (Behaviours.SoloHydraAI)xHydra.xBehaviour;
                Assert.Equal(5, xAI.lxBalls.Count);
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || g.xLocalPlayer.xEntity.xBaseStats.iHP < 100000, 3000),
                    host.Run(g => xAI.enCurrentAction + " " + xHydra.xTransform.v2Pos + "; player " + g.xLocalPlayer.xEntity.xTransform.v2Pos));
                Assert.Null(host.Run(g => GameHost.Fatal(g)));

                Assert.True(host.FramesUntil(g => xAI.enCurrentAction == Behaviours.SoloHydraAI.Action.AttackToStun, 3000));
                host.Frames(30);
                host.Run(g =>
                {
                    xHydra.xBaseStats.iHP = 1;
                    g.xLocalPlayer.xEntity.xTransform.v2Pos = xHydra.xTransform.v2Pos + new Vector2(0, 26);
                    return 0;
                });
                host.Press(Keys.Up);
                host.Press(Keys.Z);
                Assert.True(host.FramesUntil(g => xHydra.bDefeated, 30));
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || xHydra.bToBeDestroyed, 300));
                Assert.Null(host.Run(g => GameHost.Fatal(g)));
            }
            finally
            {
                host.QuitToMainMenu();
            }
        }
    }
}
