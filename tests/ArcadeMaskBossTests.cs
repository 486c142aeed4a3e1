using System.Linq;
using SoG;
using Xunit;

namespace Game.Tests
{
    /// <summary> The arcade's worm fight (floor 8's boss encounter, GiantThornWorm). </summary>
    [Collection("game")]
    public class ArcadeMaskBossTests
    {
        private readonly GameHost host;

        public ArcadeMaskBossTests(GameFixture fixture)
        {
            host = fixture.Host;
        }

        /// <summary>
        /// A run's boss room set (by query) to the worm fight, as floor 8 draws it: entering it, the mask boss bagman's
        /// first worm is a giant worm; it acts (leaves its idle) and the fight runs some hundreds of frames with no fatal
        /// error.
        /// </summary>
        [Fact]
        public void TheWormFightsFirstWormIsAGiantWormAndTheFightRuns()
        {
            try
            {
                Assert.True(host.EnterArcadia("Wormy"));
                Assert.True(host.WalkIntoArcadiasGate());
                host.Frames(30);
                host.Run(g =>
                {
                    g.xGameSessionData.xRogueLikeSession.xCurrentFloor.lxRooms.First(r => r.enRoomType == RogueLikeMode.Room.RoomTypes.Boss).enBossEncounter
                        = RogueLikeMode.Room.BossEncounters.GiantThornWorm;
                    g.xLocalPlayer.xEntity.xBaseStats.iBaseMaxHP = g.xLocalPlayer.xEntity.xBaseStats.iHP = 100000;
                    return 0;
                });
                Assert.True(ArcadeFloorTests.IntoTheBossRoom(host));
                Bagmen.Arcade_MaskBossBagman xBag = host.Run(g => g._EntityMaster_GetBagmanOfType<Bagmen.Arcade_MaskBossBagman>());
                Assert.Equal(EnemyCodex.EnemyTypes.TimeTemple_GiantWorm, host.Run(g => xBag.xWORM1.enType));
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null
                    || (xBag.xWORM1.xBehaviour as Behaviours.GiantThornWormAI).enCurrentAction != Behaviours.GiantThornWormAI.Action.Chillin, 600));
                host.Frames(300);
                Assert.Null(host.Run(g => GameHost.Fatal(g)));
            }
            finally
            {
                host.QuitToMainMenu();
            }
        }
    }
}
