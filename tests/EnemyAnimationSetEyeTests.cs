using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SoG;
using Xunit;

namespace Game.Tests
{
    /// <summary> The arcade floor 10 evil eye, which stood still without its animation set. </summary>
    [Collection("game")]
    public class EnemyAnimationSetEyeTests
    {
        private readonly GameHost host;

        public EnemyAnimationSetEyeTests(GameFixture fixture)
        {
            host = fixture.Host;
        }

        /// <summary>
        /// The evil eye in its arcade room (floor 10, reached as set-up, the other two bosses of the floor counted as met so
        /// that its room is drawn; its intro cutscene, absent content, set past as its instructions 4, 6 and 3 would): its
        /// wall attacks take the player's HP and its colour laser charges and blasts through its animations' callbacks;
        /// brought low, a sword swing fells it, it dies away and its room opens.
        /// </summary>
        [Fact]
        public void TheEvilEyeInItsArcadeRoomFiresAtThePlayerAndFalls()
        {
            try
            {
                Assert.True(host.EnterArcadia("Eye"));
                Assert.True(host.WalkIntoArcadiasGate());
                host.Run(g =>
                {
                    GameSessionData.RogueLikeSession xRun = g.xGameSessionData.xRogueLikeSession;
                    xRun.iCurrentFloor = 9;
                    xRun.lenEncounteredBosses.Add(RogueLikeMode.Room.BossEncounters.CptBones);
                    xRun.lenEncounteredBosses.Add(RogueLikeMode.Room.BossEncounters.Dalbedex);
                    g._Level_PrepareSwitchAuto(LevelBlueprint.GetBlueprint(Level.ZoneEnum.RogueLike_NewFloor), 3, Level.ZoneEnum.RogueLike_NewFloor);
                    return 0;
                });
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || g.xGameSessionData.xRogueLikeSession.iCurrentFloor == 10
                    && g.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.RogueLike_TestMoset && g.xLevelMaster.xZoningHelper.iZoningStateProgress == 0, 3000));
                host.Run(g =>
                {
                    g.xLocalPlayer.xEntity.xBaseStats.iBaseMaxHP = g.xLocalPlayer.xEntity.xBaseStats.iHP = 100000;
                    RogueLikeMode.Floor xFloor = g.xGameSessionData.xRogueLikeSession.xCurrentFloor;
                    g.xGameSessionData.xRogueLikeSession.xCurrentRoom = xFloor.lxRooms.First(r => r.enRoomType != RogueLikeMode.Room.RoomTypes.Boss
                        && new[] { r.xNorth, r.xEast, r.xSouth, r.xWest }.Any(n => n != null && n.enBossEncounter == RogueLikeMode.Room.BossEncounters.EvilEye));
                    return 0;
                });
                Assert.True(ArcadeFloorTests.IntoTheBossRoom(host));
                Enemy xEye = host.Run(g => g.xEntityMaster.lxActiveEnemies.First(e => e.enType == EnemyCodex.EnemyTypes.GhostShip_EvilEye));
                Behaviours.EvilEyeAI xAI = xEye.xBehaviour as Behaviours.EvilEyeAI;
                Assert.True(host.Run(g => xAI.xBagman.iStage == -11 && xEye.xRenderComponent.iActiveAnimation == 100));
                // Set-up: the intro cutscene (absent content) would stand the eye by (its animation 101, whose end
                // ends its hold), then open it and start the battle.
                host.Run(g => { xAI.xBagman.OnInstruction(4); return 0; });
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || xAI.enCurrentAction == Behaviours.EvilEyeAI.Action.Chillin, 120));
                int iHP = host.Run(g =>
                {
                    xAI.xBagman.OnInstruction(6);
                    xAI.xBagman.OnInstruction(3);
                    // Set-up: the wall's eyes are the room map's effects (absent content); with none, the watcher's blinking
                    // (state 1) would throw every frame, so it is left idle.
                    xAI.xBagman.xWallOfEyes.iState = 0;
                    return g.xLocalPlayer.xEntity.xBaseStats.iHP;
                });
                // Its wall attacks take the player's HP; its colour laser readies (20), and the end of that animation
                // (callback 2) splits its pupil and starts the charge, which ends in the blast.
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || g.xLocalPlayer.xEntity.xBaseStats.iHP < iHP, 3000));
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || xAI.enCurrentAction == Behaviours.EvilEyeAI.Action.ColorLaser_ChargeAndFire, 8000));
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || xAI.enCurrentAction == Behaviours.EvilEyeAI.Action.ColorLaser_AfterBlast, 1000));
                Assert.Null(host.Run(g => GameHost.Fatal(g)));
                host.Run(g =>
                {
                    xEye.xBaseStats.iHP = 1;
                    // Set-up: its HP floor on the wall (a fifth of its HP) lifted, as the end of its jump-out does.
                    xEye.xBaseStats.fHPCantGoBelow = -1f;
                    // Set-up: the player stands below the eye in its wall.
                    g.xLocalPlayer.xEntity.xTransform.v2Pos = xEye.xTransform.v2Pos + new Vector2(0, 18);
                    return 0;
                });
                host.Press(Keys.Up);
                host.Press(Keys.Z);
                Assert.True(host.FramesUntil(g => xAI.enCurrentAction == Behaviours.EvilEyeAI.Action.DYING, 30));
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || !g.xEntityMaster.lxActiveEnemies.Contains(xEye), 600));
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
