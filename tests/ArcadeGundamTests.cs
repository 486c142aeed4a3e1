using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SoG;
using Xunit;

namespace Game.Tests
{
    /// <summary> Arcade floor 4's Gund4m: a head and two fists, which share their health. </summary>
    [Collection("game")]
    public class ArcadeGundamTests
    {
        private readonly GameHost host;

        public ArcadeGundamTests(GameFixture fixture)
        {
            host = fixture.Host;
        }

        /// <summary>
        /// The Gund4m's room (floor 4, reached as set-up, the floor's other two bosses counted as met): the fight begins
        /// by itself (the fists come forth, targetable), a fist struck by z punches the player, the fists felled by z
        /// bring the head's smash, and the head falls to z from beside it, the gate opens, the room's treasure drops and is taken
        /// on the floor, and the hole by the west wall leads off the floor.
        /// </summary>
        [Fact]
        public void TheGund4mIsBeatenByZAndLeftThroughItsHole()
        {
            try
            {
                Assert.True(host.EnterArcadia("Gundam"));
                Assert.True(host.WalkIntoArcadiasGate());
                host.Run(g =>
                {
                    GameSessionData.RogueLikeSession xRun = g.xGameSessionData.xRogueLikeSession;
                    xRun.iCurrentFloor = 3;
                    xRun.lenEncounteredBosses.Add(RogueLikeMode.Room.BossEncounters.CrystalChallenge);
                    xRun.lenEncounteredBosses.Add(RogueLikeMode.Room.BossEncounters.Phaseman);
                    g._Level_PrepareSwitchAuto(LevelBlueprint.GetBlueprint(Level.ZoneEnum.RogueLike_NewFloor), 3, Level.ZoneEnum.RogueLike_NewFloor);
                    return 0;
                });
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || g.xGameSessionData.xRogueLikeSession.iCurrentFloor == 4
                    && g.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.RogueLike_TestMoset && g.xLevelMaster.xZoningHelper.iZoningStateProgress == 0, 3000));
                host.Run(g =>
                {
                    g.xLocalPlayer.xEntity.xBaseStats.iBaseMaxHP = g.xLocalPlayer.xEntity.xBaseStats.iHP = 100000;
                    RogueLikeMode.Floor xFloor = g.xGameSessionData.xRogueLikeSession.xCurrentFloor;
                    g.xGameSessionData.xRogueLikeSession.xCurrentRoom = xFloor.lxRooms.First(r => r.enRoomType != RogueLikeMode.Room.RoomTypes.Boss
                        && new[] { r.xNorth, r.xEast, r.xSouth, r.xWest }.Any(n => n != null && n.enBossEncounter == RogueLikeMode.Room.BossEncounters.Gund4m));
                    return 0;
                });
                Assert.True(ArcadeFloorTests.IntoTheBossRoom(host));
                List<Enemy> lxHands = host.Run(g => g.xEntityMaster.lxActiveEnemies.Where(e => e.enType == EnemyCodex.EnemyTypes.GundamHand).ToList());
                Enemy xHead = host.Run(g => g.xEntityMaster.lxActiveEnemies.First(e => e.enType == EnemyCodex.EnemyTypes.GundamMain));
                Assert.True(host.Run(g => lxHands.All(e => !e.xBaseStats.bUntargetable)));

                // The player below the left fist strikes it, and it punches.
                host.Run(g => g.xLocalPlayer.xEntity.xTransform.v2Pos = new Vector2(229, 330));
                host.Press(Keys.Up);
                host.Press(Keys.Z);
                Assert.True(host.FramesUntil(g => lxHands[0].xBaseStats.iHP < lxHands[0].xBaseStats.iMaxHP, 60));
                Assert.True(host.FramesUntil(g => g.xLocalPlayer.xEntity.xBaseStats.iHP < 100000, 900));

                // Set-up: the fists have 1 HP left; z fells them, and the head smashes down.
                host.Run(g => { lxHands[0].xBaseStats.iHP = 1; g.xLocalPlayer.xEntity.xTransform.v2Pos = new Vector2(229, 330); return 0; });
                host.Press(Keys.Up);
                host.Press(Keys.Z);
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || (xHead.xBehaviour as Behaviours.GundamHeadAI).enCurrentAction == Behaviours.GundamHeadAI.GundamAction.SmashDown, 3000));

                // Set-up: the player in the left door (whose trigger puts it on the head's layer), then beside the head,
                // which has 1 HP left; z fells it.
                host.Run(g => g.xLocalPlayer.xEntity.xTransform.v2Pos = new Vector2(268, 200));
                host.Frames(2);
                host.Run(g => { xHead.xBaseStats.iHP = 1; g.xLocalPlayer.xEntity.xTransform.v2Pos = new Vector2(302, 224); return 0; });
                host.Press(Keys.Right);
                host.Press(Keys.Z);
                Assert.True(host.FramesUntil(g => xHead.bDefeated, 60));
                Assert.True(host.FramesUntil(g => g._EntityMaster_GetBagmanOfType<Bagmen.OpenGatesAtRoomClear>().bOpened && !g.xLevelMaster.xZoningHelper.bDisallowZoning, 300));

                // The room's treasure drops as the gate opens (its gate bag's, OpenGatesAtEnemyClear), and the player on the floor takes it.
                Assert.True(host.FramesUntil(g => g.dixLocalItemList.Values.Concat(g.dixItemList.Values).Any(), 60));
                ItemCodex.ItemTypes enTreasure = host.Run(g => g.dixLocalItemList.Values.Concat(g.dixItemList.Values).First().enType);
                int iHad = host.Run(g => g.xLocalPlayer.xInventory.GetAmount(enTreasure));
                host.Run(g => g.xLocalPlayer.xEntity.xTransform.v2Pos = new Vector2(180, 370));
                Assert.True(host.FramesUntil(g => g.xLocalPlayer.xInventory.GetAmount(enTreasure) > iHad, 300));

                Assert.True(host.HoldUntil(Keys.Down, g => g.xLevelMaster.xZoningHelper.iZoningStateProgress != 0, 120));
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || g.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.RogueLike_MidPathFlyingToFlying
                    && g.xStolenInput is Bagmen.FloorScoreBagman, 3000));
                Assert.Null(host.Run(g => GameHost.Fatal(g)));
            }
            finally
            {
                host.QuitToMainMenu();
            }
        }
    }
}
