using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SoG;
using Xunit;

namespace Game.Tests
{
    /// <summary> The arcade floor 9 SolGem room, whose loading ended the game (an empty loot table). </summary>
    [Collection("game")]
    public class ArcadeSolGemTests
    {
        private readonly GameHost host;

        public ArcadeSolGemTests(GameFixture fixture)
        {
            host = fixture.Host;
        }

        /// <summary>
        /// The SolGem room (floor 9, reached as set-up, the floor's other two bosses counted as met) loads with no fatal
        /// error; the boss's attacks take the player's HP, and at 1 HP a sword swing fells it, which opens the room; a walk
        /// within the arena leads into its transfer and the floor's results.
        /// </summary>
        [Fact]
        public void TheSolGemRoomLoadsAndItsFightRuns()
        {
            try
            {
                Assert.True(host.EnterArcadia("SolGem"));
                Assert.True(host.WalkIntoArcadiasGate());
                host.Run(g =>
                {
                    GameSessionData.RogueLikeSession xRun = g.xGameSessionData.xRogueLikeSession;
                    xRun.iCurrentFloor = 8;
                    xRun.lenEncounteredBosses.Add(RogueLikeMode.Room.BossEncounters.MarinoV2);
                    xRun.lenEncounteredBosses.Add(RogueLikeMode.Room.BossEncounters.Remedi);
                    g._Level_PrepareSwitchAuto(LevelBlueprint.GetBlueprint(Level.ZoneEnum.RogueLike_NewFloor), 3, Level.ZoneEnum.RogueLike_NewFloor);
                    return 0;
                });
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || g.xGameSessionData.xRogueLikeSession.iCurrentFloor == 9
                    && g.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.RogueLike_TestMoset && g.xLevelMaster.xZoningHelper.iZoningStateProgress == 0, 3000));
                host.Run(g =>
                {
                    // Set-up: the player stands in a room beside the boss room, with HP to stand the fight.
                    RogueLikeMode.Floor xFloor = g.xGameSessionData.xRogueLikeSession.xCurrentFloor;
                    RogueLikeMode.Room xBoss = xFloor.lxRooms.First(r => r.enRoomType == RogueLikeMode.Room.RoomTypes.Boss);
                    g.xGameSessionData.xRogueLikeSession.xCurrentRoom = xFloor.lxRooms.First(r => r.xNorth == xBoss || r.xEast == xBoss || r.xSouth == xBoss || r.xWest == xBoss);
                    g.xLocalPlayer.xEntity.xBaseStats.iBaseMaxHP = g.xLocalPlayer.xEntity.xBaseStats.iHP = 100000;
                    return 0;
                });
                Assert.True(ArcadeFloorTests.IntoTheBossRoom(host));
                Enemy xSolGem = host.Run(g => g.xEntityMaster.lxActiveEnemies.First(e => e.enType == EnemyCodex.EnemyTypes.Desert_SolemBossSolgem));
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || g.xLocalPlayer.xEntity.xBaseStats.iHP < 100000, 3000),
                    host.Run(g => (xSolGem.xBehaviour as Behaviours.SolemAI).enCurrentAction + " " + xSolGem.xTransform.v2Pos));
                Assert.Null(host.Run(g => GameHost.Fatal(g)));

                // Set-up: up to five swings, the boss at 1 HP and the player set beside it, facing it, before each (it is
                // out of reach while it is underground).
                for (int i = 0; i < 5 && !host.Run(g => xSolGem.bDefeated); i++)
                {
                    host.FramesUntil(g => !xSolGem.xBaseStats.bDamageIneffective, 600);
                    host.Run(g =>
                    {
                        xSolGem.xBaseStats.iHP = 1;
                        g.xLocalPlayer.xEntity.xTransform.v2Pos = xSolGem.xTransform.v2Pos + new Vector2(-22, 0);
                        return 0;
                    });
                    host.Press(Keys.Right);
                    host.Press(Keys.Z);
                    host.FramesUntil(g => xSolGem.bDefeated, 30);
                }
                Assert.True(host.Run(g => xSolGem.bDefeated));
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || !g.xLevelMaster.xZoningHelper.bDisallowZoning, 600));
                Assert.Null(host.Run(g => GameHost.Fatal(g)));

                // By keys into the floor's transfer: the walk (sideways, then straight on) ends within the arena's bounds, so it
                // never left them; then the floor's results.
                Level.ZoningField xTransfer = host.Run(g => g.xLevelMaster.xCurrentLevel.lxZoningFields.First(f => f.enZoneToLoad == Level.ZoneEnum.RogueLike_Transfer));
                Assert.True(ArcadeFloorTests.WalkInto(host, xTransfer, 1200));
                Assert.True(host.Run(g => g.xLevelMaster.xCurrentLevel.recCurrentBounds.Contains(g.xLocalPlayer.xEntity.xTransform.v2Pos.ToPoint())));
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || g.xStolenInput is Bagmen.FloorScoreBagman, 3000));
                Assert.Null(host.Run(g => GameHost.Fatal(g)));
            }
            finally
            {
                host.QuitToMainMenu();
            }
        }
    }
}
