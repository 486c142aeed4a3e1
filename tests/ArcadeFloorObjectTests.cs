using System.Linq;
using Microsoft.Xna.Framework;
using SoG;
using Xunit;

namespace Game.Tests
{
    /// <summary> Objects of the arcade floors that no caller built whole. </summary>
    [Collection("game")]
    public class ArcadeFloorObjectTests
    {
        private readonly GameHost host;

        public ArcadeFloorObjectTests(GameFixture fixture)
        {
            host = fixture.Host;
        }

        /// <summary> Sends the run on to floor iFloor, its boss drawn as enBoss (the other bosses counted as met), as set-up. </summary>
        private bool OnToFloor(int iFloor, RogueLikeMode.Room.BossEncounters enBoss)
        {
            host.Run(g =>
            {
                GameSessionData.RogueLikeSession xRun = g.xGameSessionData.xRogueLikeSession;
                xRun.iCurrentFloor = iFloor - 1;
                xRun.lenEncounteredBosses.Clear();
                foreach (RogueLikeMode.Room.BossEncounters en in System.Enum.GetValues(typeof(RogueLikeMode.Room.BossEncounters)))
                    if (en != enBoss)
                        xRun.lenEncounteredBosses.Add(en);
                g._Level_PrepareSwitchAuto(LevelBlueprint.GetBlueprint(Level.ZoneEnum.RogueLike_NewFloor), 3, Level.ZoneEnum.RogueLike_NewFloor);
                return 0;
            });
            return host.FramesUntil(g => GameHost.Fatal(g) != null || g.xGameSessionData.xRogueLikeSession.iCurrentFloor == iFloor
                && g.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.RogueLike_TestMoset && g.xLevelMaster.xZoningHelper.iZoningStateProgress == 0, 3000);
        }

        /// <summary>
        /// On floor 2 the giga slime's rain falls onto its shadows and lands as slimes (its update threw every frame on the
        /// missing shadow); a pushable block, floor 4's elevator head as its first room places it, is made with the movement
        /// collider its Setup reads (it threw there, on the level's loading thread, ending the game).
        /// </summary>
        [Fact]
        public void TheGigaSlimesRainLandsAndAPushableBlockIsMadeWhole()
        {
            try
            {
                Assert.True(host.EnterArcadia("Rain"));
                Assert.True(host.WalkIntoArcadiasGate());
                Assert.True(OnToFloor(2, RogueLikeMode.Room.BossEncounters.RegularGigaSlime));
                Assert.True(ArcadeFloorTests.IntoTheBossRoom(host));
                host.Run(g => g.xLocalPlayer.xEntity.xBaseStats.iBaseMaxHP = g.xLocalPlayer.xEntity.xBaseStats.iHP = 100000);
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || g.xEntityMaster.lxActiveEnemies.Any(e => e.enType == EnemyCodex.EnemyTypes.GreenSlime), 3000));
                Assert.Null(host.Run(g => GameHost.Fatal(g)));
                DynamicEnvironment xHead = host.Run(g => g._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.FortressElevatorHead, new Vector2(320, 252)));
                Assert.True(xHead is GenericPushableThing && xHead.xCollisionComponent.xMovementCollider.bIsRegistered);
            }
            finally
            {
                host.QuitToMainMenu();
            }
        }
    }
}
