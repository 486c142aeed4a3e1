using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SoG;
using Xunit;

namespace Game.Tests
{
    /// <summary> An arcade floor 10 boss that stood still without its animation set. </summary>
    [Collection("game")]
    public class EnemyAnimationSetGhostTests
    {
        private readonly GameHost host;

        public EnemyAnimationSetGhostTests(GameFixture fixture)
        {
            host = fixture.Host;
        }

        /// <summary>
        /// Captain Bones in his arcade room (floor 10, reached as set-up, the other two bosses of the floor counted as met
        /// so that his room is drawn): his slash takes the player's HP and ends back in his idle, from which he acts again;
        /// brought low, a sword swing fells him and his room's defeat removes him.
        /// </summary>
        [Fact]
        public void CaptainBonesInHisArcadeRoomSlashesThePlayerAndFalls()
        {
            try
            {
                Assert.True(host.EnterArcadia("Bones"));
                Assert.True(host.WalkIntoArcadiasGate());
                host.Run(g =>
                {
                    GameSessionData.RogueLikeSession xRun = g.xGameSessionData.xRogueLikeSession;
                    xRun.iCurrentFloor = 9;
                    xRun.lenEncounteredBosses.Add(RogueLikeMode.Room.BossEncounters.EvilEye);
                    xRun.lenEncounteredBosses.Add(RogueLikeMode.Room.BossEncounters.Dalbedex);
                    g._Level_PrepareSwitchAuto(LevelBlueprint.GetBlueprint(Level.ZoneEnum.RogueLike_NewFloor), 3, Level.ZoneEnum.RogueLike_NewFloor);
                    return 0;
                });
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || g.xGameSessionData.xRogueLikeSession.iCurrentFloor == 10
                    && g.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.RogueLike_TestMoset && g.xLevelMaster.xZoningHelper.iZoningStateProgress == 0, 3000));
                host.Run(g =>
                {
                    g.xLocalPlayer.xEntity.xBaseStats.iBaseMaxHP = g.xLocalPlayer.xEntity.xBaseStats.iHP = 100000;
                    // Set-up: the player stands in the room west of his (his room joins its parent on the east side).
                    RogueLikeMode.Floor xFloor = g.xGameSessionData.xRogueLikeSession.xCurrentFloor;
                    g.xGameSessionData.xRogueLikeSession.xCurrentRoom = xFloor.lxRooms.First(r => r.xEast != null && r.xEast.enBossEncounter == RogueLikeMode.Room.BossEncounters.CptBones);
                    return 0;
                });
                Assert.True(ArcadeFloorTests.IntoTheBossRoom(host));
                Enemy xBones = host.Run(g => g.xEntityMaster.lxActiveEnemies.First(e => e.enType == EnemyCodex.EnemyTypes.GhostShip_CaptainBones));
                Behaviours.CaptainBonesAI xAI = xBones.xBehaviour as Behaviours.CaptainBonesAI;
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || xAI.enCurrentAction == Behaviours.CaptainBonesAI.Action.NormalAttack, 1500));
                int iHP = host.Run(g => g.xLocalPlayer.xEntity.xBaseStats.iHP);
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || g.xLocalPlayer.xEntity.xBaseStats.iHP < iHP, 300));
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || xAI.enCurrentAction != Behaviours.CaptainBonesAI.Action.NormalAttack && xBones.xRenderComponent.iActiveAnimation <= 1, 300));
                Assert.Null(host.Run(g => GameHost.Fatal(g)));
                host.Press(Keys.Right);
                host.Run(g =>
                {
                    xBones.xBaseStats.iHP = 1;
                    xBones.xTransform.v2Pos = g.xLocalPlayer.xEntity.xTransform.v2Pos + new Vector2(24, 0);
                    return 0;
                });
                host.Press(Keys.Z);
                Assert.True(host.FramesUntil(g => xBones.bDefeated, 30));
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || !g.xEntityMaster.lxActiveEnemies.Contains(xBones), 300));
                Assert.Null(host.Run(g => GameHost.Fatal(g)));
            }
            finally
            {
                host.QuitToMainMenu();
            }
        }
    }
}
