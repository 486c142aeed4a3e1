/*
 * Two tests drive the running game through a GameHost shared by every test in the "game"
 * collection, and each puts the player into one challenge room of a later arcade floor. Each test
 * follows the same order. It enters Arcadia and its gate, then sets the floor one below the target
 * and marks the floor's other challenges as met. It starts a new-floor switch and checks that the
 * floor's challenge room holds the expected encounter. It then makes a neighbouring room current
 * and switches into the challenge room through the side that faces it. Only after the room has
 * loaded does it read the room's objects and check how they behave.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using SoG;
using Xunit;

namespace Game.Tests
{
    /// <summary> A challenge room of the arcade's later floors that threw as it loaded. </summary>
    [Collection("game")]
    public class ArcadeLateChallengeTests
    {
        /// <summary>
        /// Comes from the fixture, so the same game instance carries over between tests; xUnit runs
        /// tests in one collection one after another, not side by side.
        /// </summary>
        private readonly GameHost host;

        public ArcadeLateChallengeTests(GameFixture fixture)
        {
            host = fixture.Host;
        }

        /// <summary>
        /// Floor 8's barrels and fire spit challenge (the floor reached as set-up, its other challenges counted as met so
        /// that this one is drawn, its room entered from a room beside it): the room loads with its six bouncing barrels,
        /// which roll, and no fatal error (their landing read the movement collider that nothing built).
        /// </summary>
        [Fact]
        public void TheBarrelsAndFireSpitRoomLoadsAndItsBarrelsRoll()
        {
            try
            {
                Assert.True(host.EnterArcadia("Barrel"));
                Assert.True(host.WalkIntoArcadiasGate());
                host.Run(g =>
                {
                    GameSessionData.RogueLikeSession xRun = g.xGameSessionData.xRogueLikeSession;
                    // The new-floor switch raises this by one: the wait below expects floor 8
                    // after 7 is set here.
                    xRun.iCurrentFloor = 7;
                    xRun.lenEncounteredChallenges.Add(RogueLikeMode.Room.ChallengeRooms.TaiMingKillAtSameTime01_Statues);
                    xRun.lenEncounteredChallenges.Add(RogueLikeMode.Room.ChallengeRooms.ChickenChaseTaiMing01);
                    xRun.lenEncounteredChallenges.Add(RogueLikeMode.Room.ChallengeRooms.TaiMingPerfectGuard01_MonkeyThrows);
                    xRun.lenEncounteredChallenges.Add(RogueLikeMode.Room.ChallengeRooms.TaiMingSurvival01_MimicShockwaveDontGetHit);
                    g._Level_PrepareSwitchAuto(LevelBlueprint.GetBlueprint(Level.ZoneEnum.RogueLike_NewFloor), 3, Level.ZoneEnum.RogueLike_NewFloor);
                    return 0;
                });
                // Also waiting for the floor's zone and a zoning progress of 0 means the level has
                // finished loading, not merely that the floor counter has changed.
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || g.xGameSessionData.xRogueLikeSession.iCurrentFloor == 8
                    && g.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.RogueLike_TestMoset && g.xLevelMaster.xZoningHelper.iZoningStateProgress == 0, 3000));
                // First throws if the floor has no challenge room, and that fails the test before
                // anything else runs.
                RogueLikeMode.Room xRoom = host.Run(g => g.xGameSessionData.xRogueLikeSession.xCurrentFloor.lxRooms.First(r => r.enRoomType == RogueLikeMode.Room.RoomTypes.Challenge));
                Assert.Equal(RogueLikeMode.Room.ChallengeRooms.TaiMingSurvival02_BarrelsAndFireSpit, xRoom.enChallengeEncounter);
                Level.ZoneEnum enZone = host.Run(g =>
                {
                    RogueLikeMode.Floor xFloor = g.xGameSessionData.xRogueLikeSession.xCurrentFloor;
                    // This is any room with a side pointing at the challenge room, so the switch
                    // below comes in from next door.
                    RogueLikeMode.Room xStart = xFloor.lxRooms.First(r => r.xNorth == xRoom || r.xEast == xRoom || r.xSouth == xRoom || r.xWest == xRoom);
                    g.xGameSessionData.xRogueLikeSession.xCurrentRoom = xStart;
                    // The chained assignment sets both the base max HP and the current HP to
                    // 100000, so the room's damage cannot end the run during the waits.
                    g.xLocalPlayer.xEntity.xBaseStats.iBaseMaxHP = g.xLocalPlayer.xEntity.xBaseStats.iHP = 100000;
                    // The side of xStart that holds xRoom picks the zone. North is the fallback,
                    // and it is right, because xStart was chosen for having one of the four sides
                    // on xRoom. For example, xStart.xEast == xRoom gives RogueLike_ZoneEast.
                    return xStart.xEast == xRoom ? Level.ZoneEnum.RogueLike_ZoneEast : xStart.xWest == xRoom ? Level.ZoneEnum.RogueLike_ZoneWest
                        : xStart.xSouth == xRoom ? Level.ZoneEnum.RogueLike_ZoneSouth : Level.ZoneEnum.RogueLike_ZoneNorth;
                });
                host.Run(g =>
                {
                    // Each zone is paired with its own entry number: North 3, East 4, South 1 and
                    // any other zone (West) 2.
                    g._Level_PrepareSwitch(LevelBlueprint.GetBlueprint(enZone), enZone == Level.ZoneEnum.RogueLike_ZoneNorth ? 3 : enZone == Level.ZoneEnum.RogueLike_ZoneEast ? 4
                        : enZone == Level.ZoneEnum.RogueLike_ZoneSouth ? 1 : 2, 0, -1, enZone);
                    return 0;
                });
                // The fatal check ends the wait early on a crash, and the next line then reports
                // the fatal error instead of a timeout.
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || g.xGameSessionData.xRogueLikeSession.xCurrentRoom.enRoomType == RogueLikeMode.Room.RoomTypes.Challenge
                    && g.xLevelMaster.xZoningHelper.iZoningStateProgress == 0, 3000));
                Assert.Null(host.Run(g => GameHost.Fatal(g)));
                // ToArray takes a snapshot, so the later lambdas compare the very same barrel
                // objects.
                MonkeyThrowThing_BouncingBarrel[] axBarrels = host.Run(g => g.xEntityMaster.dixDynamicEnvironment.Values.OfType<MonkeyThrowThing_BouncingBarrel>().ToArray());
                Assert.Equal(6, axBarrels.Length);
                // Vector2 is a struct, so this array keeps the positions as they were, not live
                // references.
                Vector2[] av2Before = host.Run(g => axBarrels.Select(x => x.xTransform.v2Pos).ToArray());
                host.Frames(60);
                // The index in Select pairs barrel i with its own start position. A single barrel
                // that stays put fails the test.
                Assert.True(host.Run(g => axBarrels.Select((x, i) => x.xTransform.v2Pos != av2Before[i]).All(b => b)));
                Assert.Null(host.Run(g => GameHost.Fatal(g)));
            }
            finally
            {
                // This runs even after a failed assert, so the shared host is back at the main
                // menu for the next test.
                host.QuitToMainMenu();
            }
        }

        /// <summary>
        /// Floor 4's perfect guard challenge (the floor reached as set-up, its other challenges counted as met so that this
        /// one is drawn, its room entered from a room beside it): the machine turns on while the player stands on its plate,
        /// and once the player walks off, it turns off again within 60 frames (the plate's 40-frame grace, then its off look).
        /// </summary>
        [Fact]
        public void ThePerfectGuardMachineTurnsOffWhenThePlayerWalksOffItsPlate()
        {
            try
            {
                Assert.True(host.EnterArcadia("Guard"));
                Assert.True(host.WalkIntoArcadiasGate());
                host.Run(g =>
                {
                    GameSessionData.RogueLikeSession xRun = g.xGameSessionData.xRogueLikeSession;
                    // The switch below raises this to floor 4, which is where the perfect guard
                    // challenge is expected.
                    xRun.iCurrentFloor = 3;
                    xRun.lenEncounteredChallenges.Add(RogueLikeMode.Room.ChallengeRooms.BulletHell01);
                    xRun.lenEncounteredChallenges.Add(RogueLikeMode.Room.ChallengeRooms.BulletHell02);
                    xRun.lenEncounteredChallenges.Add(RogueLikeMode.Room.ChallengeRooms.BulletHell03);
                    xRun.lenEncounteredChallenges.Add(RogueLikeMode.Room.ChallengeRooms.KillInOrderFF01);
                    xRun.lenEncounteredChallenges.Add(RogueLikeMode.Room.ChallengeRooms.KillInOrderFF02);
                    g._Level_PrepareSwitchAuto(LevelBlueprint.GetBlueprint(Level.ZoneEnum.RogueLike_NewFloor), 3, Level.ZoneEnum.RogueLike_NewFloor);
                    return 0;
                });
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || g.xGameSessionData.xRogueLikeSession.iCurrentFloor == 4
                    && g.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.RogueLike_TestMoset && g.xLevelMaster.xZoningHelper.iZoningStateProgress == 0, 3000));
                RogueLikeMode.Room xRoom = host.Run(g => g.xGameSessionData.xRogueLikeSession.xCurrentFloor.lxRooms.First(r => r.enRoomType == RogueLikeMode.Room.RoomTypes.Challenge));
                Assert.Equal(RogueLikeMode.Room.ChallengeRooms.PerfectGuardFlying01, xRoom.enChallengeEncounter);
                Level.ZoneEnum enZone = host.Run(g =>
                {
                    RogueLikeMode.Floor xFloor = g.xGameSessionData.xRogueLikeSession.xCurrentFloor;
                    RogueLikeMode.Room xStart = xFloor.lxRooms.First(r => r.xNorth == xRoom || r.xEast == xRoom || r.xSouth == xRoom || r.xWest == xRoom);
                    g.xGameSessionData.xRogueLikeSession.xCurrentRoom = xStart;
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
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || g.xGameSessionData.xRogueLikeSession.xCurrentRoom.enRoomType == RogueLikeMode.Room.RoomTypes.Challenge
                    && g.xLevelMaster.xZoningHelper.iZoningStateProgress == 0, 3000));
                Assert.Null(host.Run(g => GameHost.Fatal(g)));
                // Single throws if the room holds no machine or more than one.
                Unique_PerfectGuardRoguelikeChallenge xMachine = host.Run(g => g.xEntityMaster.dixDynamicEnvironment.Values.OfType<Unique_PerfectGuardRoguelikeChallenge>().Single());

                // Set-up: the player set in the middle of the plate; the machine turns on.
                host.Run(g => g.xLocalPlayer.xEntity.xTransform.v2Pos = new Vector2(xMachine.recCheckForPlayers.Center.X, xMachine.recCheckForPlayers.Center.Y));
                // Both conditions must hold: the machine is enabled and its render component shows
                // animation 2.
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || xMachine.bEnabled && xMachine.xRenderComponent.iActiveAnimation == 2, 300));
                Assert.Null(host.Run(g => GameHost.Fatal(g)));

                // The player walks off the plate, and the machine turns off.
                host.HoldUntil(Microsoft.Xna.Framework.Input.Keys.Right, g => !xMachine.recCheckForPlayers.Contains(Utility.Vector2ToPoint(g.xLocalPlayer.xEntity.xTransform.v2Pos)), 120);
                // HoldUntil can give up after 120 frames with the player still on the plate, so
                // this checks that the walk really left it.
                Assert.False(host.Run(g => xMachine.recCheckForPlayers.Contains(Utility.Vector2ToPoint(g.xLocalPlayer.xEntity.xTransform.v2Pos))));
                // Gives 60 frames with no fatal short-circuit; the machine has to switch itself
                // off within that time.
                Assert.True(host.FramesUntil(g => !xMachine.bEnabled, 60));
                Assert.Null(host.Run(g => GameHost.Fatal(g)));
            }
            finally
            {
                host.QuitToMainMenu();
            }
        }
    }
}
