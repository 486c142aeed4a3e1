using System.Linq;
using Microsoft.Xna.Framework;
using SoG;
using Xunit;

namespace Game.Tests
{
    /// <summary> Arcade challenge rooms. </summary>
    [Collection("game")]
    public class ArcadeChallengeTests
    {
        private readonly GameHost host;

        public ArcadeChallengeTests(GameFixture fixture)
        {
            host = fixture.Host;
        }

        /// <summary>
        /// Enters the arcade as a new character of that name and goes, through floor 1's first room, into a room beside it
        /// made that challenge room (set-up, with the further set-up given, before the room loads), and waits until it has loaded.
        /// </summary>
        private void IntoAChallengeRoomBesideTheStart(string sName, RogueLikeMode.Room.ChallengeRooms enChallenge, System.Action<Game1, RogueLikeMode.Room> delSetUp)
        {
            Assert.True(host.EnterArcadia(sName));
            Assert.True(host.WalkIntoArcadiasGate());
            host.Frames(30);
            RogueLikeMode.Room xChallenge = host.Run(g =>
            {
                RogueLikeMode.Room xStart = g.xGameSessionData.xRogueLikeSession.xCurrentRoom;
                RogueLikeMode.Room xRoom = new[] { xStart.xNorth, xStart.xEast, xStart.xSouth, xStart.xWest }.First(r => r != null);
                xRoom.enRoomType = RogueLikeMode.Room.RoomTypes.Challenge;
                xRoom.enChallengeEncounter = enChallenge;
                Level.ZoneEnum enZone = xStart.xNorth == xRoom ? Level.ZoneEnum.RogueLike_ZoneNorth : xStart.xEast == xRoom ? Level.ZoneEnum.RogueLike_ZoneEast
                    : xStart.xSouth == xRoom ? Level.ZoneEnum.RogueLike_ZoneSouth : Level.ZoneEnum.RogueLike_ZoneWest;
                delSetUp(g, xRoom);
                g._Level_PrepareSwitch(LevelBlueprint.GetBlueprint(enZone), enZone == Level.ZoneEnum.RogueLike_ZoneNorth ? 3 : enZone == Level.ZoneEnum.RogueLike_ZoneEast ? 4 : enZone == Level.ZoneEnum.RogueLike_ZoneSouth ? 1 : 2, 0, -1, enZone);
                return xRoom;
            });
            Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || g.xGameSessionData.xRogueLikeSession.xCurrentRoom == xChallenge && g.xLevelMaster.xZoningHelper.iZoningStateProgress == 0, 3000));
        }

        /// <summary>
        /// A no-damage challenge (the boar dodging room; set-up: a room beside the first room of floor 1 is made that
        /// challenge room) fails when its boars hit the player, and the room opens: it wins only if nothing hits the player
        /// until twice its par time, which the failure comes before.
        /// </summary>
        [Fact]
        public void ANoDamageChallengeFailsWhenThePlayerIsHit()
        {
            try
            {
                IntoAChallengeRoomBesideTheStart("Dodger", RogueLikeMode.Room.ChallengeRooms.BoarDodging02, (g, xRoom) => { });
                Bagmen.RogueLikeNoDamageChallange_OBSOLETE xBag = host.Run(g =>
                {
                    g.xLocalPlayer.xEntity.xBaseStats.iBaseMaxHP = g.xLocalPlayer.xEntity.xBaseStats.iHP = 100000;
                    return g._EntityMaster_GetBagmanOfType<Bagmen.RogueLikeNoDamageChallange_OBSOLETE>();
                });
                Assert.NotNull(xBag);
                Assert.True(host.Run(g => g.xEntityMaster.lxActiveEnemies.Count(e => e.enType == EnemyCodex.EnemyTypes.Boar)) == 5);

                // The boars charge the player standing in the room.
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || xBag.bFailed, 1500), "not failed after " + host.Run(g => xBag.iCounter) + " frames");
                Assert.Null(host.Run(g => GameHost.Fatal(g)));
                Assert.True(host.Run(g => xBag.bOpened && xBag.iCounter < xBag.iParTime * 2));
            }
            finally
            {
                host.QuitToMainMenu();
            }
            Assert.Equal(StateMaster.GameStates.MainMenu, host.Run(g => g.xStateMaster.enGameState));
        }

        /// <summary>
        /// Mt. Bloom's electric barrel room with no room to its west (set-up: a room beside floor 1's first room made that
        /// room, in that region, its west neighbour taken away): the player, set at its west door's arrival point, walks
        /// left and stops at the barricade across the doorway (x 52 to 99), not past it.
        /// </summary>
        [Fact]
        public void TheBarrelRoomsBarricadedWestDoorStopsThePlayer()
        {
            try
            {
                IntoAChallengeRoomBesideTheStart("Walled", RogueLikeMode.Room.ChallengeRooms.MtBloomSurvival02_SurviveInTheElectricBarrel, (g, xRoom) =>
                {
                    xRoom.xWest = null;
                    g.xGameSessionData.xRogueLikeSession.enCurrentRegion = Level.WorldRegion.MtBloom;
                });
                host.Run(g =>
                {
                    g.xLocalPlayer.xEntity.xBaseStats.iBaseMaxHP = g.xLocalPlayer.xEntity.xBaseStats.iHP = 100000;
                    g.xLocalPlayer.xEntity.xTransform.v2Pos = new Vector2(200, 611);
                    return 0;
                });
                host.Hold(Microsoft.Xna.Framework.Input.Keys.Left, 150);
                Assert.Null(host.Run(g => GameHost.Fatal(g)));
                float fX = host.Run(g => g.xLocalPlayer.xEntity.xTransform.v2Pos.X);
                Assert.True(fX > 99 && fX < 150, "player at x " + fX);
            }
            finally
            {
                host.QuitToMainMenu();
            }
        }
    }
}
