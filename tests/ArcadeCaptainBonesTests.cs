using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SoG;
using Xunit;

namespace Game.Tests
{
    /// <summary> Arcade floor 10's Captain Bones, whose thrown things never flew, so his mid attack's bridge never landed. </summary>
    [Collection("game")]
    public class ArcadeCaptainBonesTests
    {
        private readonly GameHost host;

        public ArcadeCaptainBonesTests(GameFixture fixture)
        {
            host = fixture.Host;
        }

        /// <summary>
        /// In his room (floor 10, reached as set-up, the floor's other two bosses counted as met), below 40 % HP his mid
        /// attack throws things up from the water and at last its bridge, which lands by itself and makes him hittable:
        /// a sword swing takes his HP (and his head), and at 1 HP one fells him once he is hittable again, which opens the room.
        /// </summary>
        [Fact]
        public void HisMidAttacksBridgeLandsAndHeCanBeFelled()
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
                    // Set-up: the player stands in a room beside the boss room, with HP to stand the fight.
                    RogueLikeMode.Floor xFloor = g.xGameSessionData.xRogueLikeSession.xCurrentFloor;
                    RogueLikeMode.Room xBoss = xFloor.lxRooms.First(r => r.enRoomType == RogueLikeMode.Room.RoomTypes.Boss);
                    g.xGameSessionData.xRogueLikeSession.xCurrentRoom = xFloor.lxRooms.First(r => r.xNorth == xBoss || r.xEast == xBoss || r.xSouth == xBoss || r.xWest == xBoss);
                    g.xLocalPlayer.xEntity.xBaseStats.iBaseMaxHP = g.xLocalPlayer.xEntity.xBaseStats.iHP = 100000;
                    return 0;
                });
                Assert.True(ArcadeFloorTests.IntoTheBossRoom(host));
                Enemy xBones = host.Run(g => g.xEntityMaster.lxActiveEnemies.First(e => e.enType == EnemyCodex.EnemyTypes.GhostShip_CaptainBones));

                // Set-up: his HP just below 40 %, where his mid attack begins. The bridge has landed once it lies (-1, also its
                // mark while the orb flies to it) in its landed look (4).
                host.Run(g => xBones.xBaseStats.iHP = (int)(xBones.xBaseStats.iMaxHP * 0.39f));
                System.Func<Game1, TelekineticThing> fBridge = g => g.xEntityMaster.dixDynamicEnvironment.Values.OfType<TelekineticThing>()
                    .FirstOrDefault(t => t.enType == DynamicEnvironmentCodex.ObjectTypes.GhostShip_TelekineticThing_Bridge);
                // Set-up: the room's collision map is absent, so north of the water only the north gate's blocker (X 275-359)
                // stops the bridge; the things thrown around it can push it off that span before it flies (X 243 seen), and it
                // then flies on. As it sets off it is put back at the X it rises at (285).
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || fBridge(g) != null && fBridge(g).iState == 3, 2400));
                host.Run(g => fBridge(g).xTransform.v2Pos.X = 285);
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || fBridge(g) != null && fBridge(g).iState == -1 && fBridge(g).xRenderComponent.iActiveAnimation == 4, 2400),
                    host.Run(g => (xBones.xBehaviour as Behaviours.CaptainBonesAI).enCurrentAction + " bridge " + (fBridge(g) == null ? "none" : fBridge(g).iState + " " + fBridge(g).xRenderComponent.iActiveAnimation + " " + fBridge(g).xTransform.v2Pos)));
                Assert.Null(host.Run(g => GameHost.Fatal(g)));
                Assert.False(host.Run(g => xBones.xBaseStats.bUntargetable));

                // Set-up: the player set beside him, facing him, before each swing; the first takes HP, then at 1 HP one fells him.
                int iHP = host.Run(g => xBones.xBaseStats.iHP);
                for (int i = 0; i < 12 && !host.Run(g => xBones.bDefeated); i++)
                {
                    // A hit this late in his mid attack also knocks his head off, and he takes no hits until the fight resumes.
                    host.FramesUntil(g => !xBones.xBaseStats.bUntargetable && !xBones.xBaseStats.bDamageIneffective, 900);
                    host.Run(g =>
                    {
                        if (xBones.xBaseStats.iHP < iHP)
                            xBones.xBaseStats.iHP = 1;
                        g.xLocalPlayer.xEntity.xTransform.v2Pos = xBones.xTransform.v2Pos + new Vector2(-22, 0);
                        return 0;
                    });
                    host.Press(Keys.Right);
                    host.Press(Keys.Z);
                    host.FramesUntil(g => xBones.bDefeated, 30);
                }
                Assert.True(host.Run(g => xBones.bDefeated), host.Run(g => (xBones.xBehaviour as Behaviours.CaptainBonesAI).enCurrentAction + " HP " + xBones.xBaseStats.iHP + " of " + iHP + " " + xBones.xTransform.v2Pos + " player " + g.xLocalPlayer.xEntity.xTransform.v2Pos));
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
