using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SoG;
using Xunit;

namespace Game.Tests
{
    /// <summary> An arcade floor 4 boss that drifted off its spots, and out of the room, in its animation set. </summary>
    [Collection("game")]
    public class EnemyAnimationSetPhasemanTests
    {
        private readonly GameHost host;

        public EnemyAnimationSetPhasemanTests(GameFixture fixture)
        {
            host = fixture.Host;
        }

        /// <summary>
        /// The phase man in its arcade room (floor 4, reached as set-up, the floor's other two bosses counted as met so that
        /// his is drawn): his shots take the player's HP; having phased to a side he stands on his spot while he fires his
        /// volley; his health set to 1, a sword swing fells him and the room's exit opens.
        /// </summary>
        [Fact]
        public void ThePhasemanHurtsThePlayerStandsToFireAndFalls()
        {
            try
            {
                Assert.True(host.EnterArcadia("Phase"));
                Assert.True(host.WalkIntoArcadiasGate());
                host.Run(g =>
                {
                    GameSessionData.RogueLikeSession xRun = g.xGameSessionData.xRogueLikeSession;
                    xRun.iCurrentFloor = 3;
                    xRun.lenEncounteredBosses.Add(RogueLikeMode.Room.BossEncounters.CrystalChallenge);
                    xRun.lenEncounteredBosses.Add(RogueLikeMode.Room.BossEncounters.Gund4m);
                    g._Level_PrepareSwitchAuto(LevelBlueprint.GetBlueprint(Level.ZoneEnum.RogueLike_NewFloor), 3, Level.ZoneEnum.RogueLike_NewFloor);
                    return 0;
                });
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || g.xGameSessionData.xRogueLikeSession.iCurrentFloor == 4
                    && g.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.RogueLike_TestMoset && g.xLevelMaster.xZoningHelper.iZoningStateProgress == 0, 3000));
                host.Run(g =>
                {
                    // Set-up: the player stands in a room beside his.
                    RogueLikeMode.Floor xFloor = g.xGameSessionData.xRogueLikeSession.xCurrentFloor;
                    RogueLikeMode.Room xBoss = xFloor.lxRooms.First(r => r.enRoomType == RogueLikeMode.Room.RoomTypes.Boss);
                    g.xGameSessionData.xRogueLikeSession.xCurrentRoom = xFloor.lxRooms.First(r => r.xNorth == xBoss || r.xEast == xBoss || r.xSouth == xBoss || r.xWest == xBoss);
                    return 0;
                });
                Assert.True(ArcadeFloorTests.IntoTheBossRoom(host));
                Enemy xBoss = host.Run(g =>
                {
                    g.xLocalPlayer.xEntity.xBaseStats.iBaseMaxHP = g.xLocalPlayer.xEntity.xBaseStats.iHP = 100000;
                    return g.xEntityMaster.lxActiveEnemies.First(e => e.xBehaviour is Behaviours.RoguePhasemanAI);
                });
                Behaviours.RoguePhasemanAI xAI = (Behaviours.RoguePhasemanAI)xBoss.xBehaviour;
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || g.xLocalPlayer.xEntity.xBaseStats.iHP < 100000, 3000),
                    host.Run(g => xAI.enCurrentAction + " " + xBoss.xTransform.v2Pos + "; player " + g.xLocalPlayer.xEntity.xTransform.v2Pos));
                Assert.Null(host.Run(g => GameHost.Fatal(g)));

                // At a side spot he fires his volley where he arrived.
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || xAI.enCurrentAction == Behaviours.RoguePhasemanAI.PhasemanAction.FiringNormalBullets
                    || xAI.enCurrentAction == Behaviours.RoguePhasemanAI.PhasemanAction.FiringNormalBullets_Hard, 3000), host.Run(g => xAI.enCurrentAction + " " + xBoss.xTransform.v2Pos));
                host.Frames(120);
                Assert.True(host.Run(g => Vector2.Distance(xBoss.xTransform.v2Pos, xAI.v2PhaseTarget) < 1), host.Run(g => xBoss.xTransform.v2Pos + " " + xAI.v2PhaseTarget));

                host.Run(g =>
                {
                    xBoss.xBaseStats.iHP = 1;
                    g.xLocalPlayer.xEntity.xTransform.v2Pos = xBoss.xTransform.v2Pos + new Vector2(0, 20);
                    return 0;
                });
                host.Press(Keys.Up);
                host.Press(Keys.Z);
                Assert.True(host.FramesUntil(g => xBoss.bDefeated || xBoss.xBaseStats.iHP <= 0, 30));
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || !g.xLevelMaster.xZoningHelper.bDisallowZoning, 600));
                Assert.Null(host.Run(g => GameHost.Fatal(g)));
            }
            finally
            {
                host.QuitToMainMenu();
            }
        }
    }
}
