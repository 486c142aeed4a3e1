using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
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

        /// <summary>
        /// In a fishing room (drawn as set-up), with the rod (given: only the story's quest gives it), on a plate facing the
        /// water: z casts (it only swung the weapon); the float stays until the bite; z hooks it, Right starts the reeling,
        /// the arrows keep the fish in the zone until it is reeled in; the fish is paid once the reel-in pose is over (the
        /// wait passed on its first frame without the pose, before the splash), and the catch pose holds until the plate
        /// lets the player go.
        /// </summary>
        [Fact]
        public void AFishingCastStartedByTheActionKeyLandsItsFish()
        {
            try
            {
                Assert.True(host.EnterArcadia("Angler"));
                Assert.True(host.WalkIntoArcadiasGate());
                host.Frames(30);
                RogueLikeMode.Room xPond = host.Run(g =>
                {
                    RogueLikeMode.Room xStart = g.xGameSessionData.xRogueLikeSession.xCurrentRoom;
                    RogueLikeMode.Room xRoom = new[] { xStart.xNorth, xStart.xEast, xStart.xSouth, xStart.xWest }.First(r => r != null);
                    xRoom.enRoomType = RogueLikeMode.Room.RoomTypes.EventRoom;
                    xRoom.enEvent = RogueLikeMode.Room.EventTypes.Fishing;
                    g.xLocalPlayer.xInventory.AddItem(ItemCodex.ItemTypes._KeyItem_FishingRod, 1);
                    return xRoom;
                });
                Assert.True(ArcadeFloorTests.WalkInto(host, host.Run(g => ArcadeFloorTests.ExitTo(g, xPond)), 600));
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || g.xGameSessionData.xRogueLikeSession.xCurrentRoom == xPond && g.xLevelMaster.xZoningHelper.iZoningStateProgress == 0, 3000));
                host.Frames(30);
                // Set-up: the player stands just above a plate on the pond's upper shore, then walks down onto it by keys.
                FishingPlate xPlate = host.Run(g => g.xEntityMaster.dixDynamicEnvironment.Values.OfType<FishingPlate>().First(p => p.byDirToLook == 2));
                host.Run(g => { g.xLocalPlayer.xEntity.xTransform.SetBoth(new Vector2(xPlate.recCollider.Center.X, xPlate.recCollider.Top - 6)); return 0; });
                host.Frames(2);
                Assert.True(host.HoldUntil(Keys.Down, g => g.xLocalPlayer.xEntity.xOnFishplate == xPlate, 60));
                host.Frames(2);

                host.Press(Keys.Z);
                Assert.True(host.Run(g => g.xStolenInput == xPlate && xPlate.iPhase == 1 && g.xLocalPlayer.xEntity.xRenderComponent.iActiveAnimation == 2002));
                SortedAnimated xFloat = host.Run(g => xPlate.xFloatEffect);
                Assert.True(host.FramesUntil(g => xFloat.bToBeDestroyed || xPlate.iPhase == 4, 300));
                Assert.False(host.Run(g => xFloat.bToBeDestroyed));

                host.Press(Keys.Z);
                host.Press(Keys.Right);
                Assert.Equal(5, host.Run(g => xPlate.iPhase));
                ItemCodex.ItemTypes enFish = host.Run(g => xPlate.enCurrentFish);
                int iBefore = host.Run(g => g.xLocalPlayer.xInventory.GetAmount(enFish));
                for (int i = 0; i < 2000 && host.Run(g => xPlate.iPhase) == 5; i++)
                {
                    host.Run(g =>
                    {
                        GameHost.lenKeysDown.Remove(Keys.Left);
                        GameHost.lenKeysDown.Remove(Keys.Right);
                        GameHost.lenKeysDown.Add(xPlate.fFishPos < xPlate.iGreenZoneXPos + xPlate.iGreenZoneWidth / 2 ? Keys.Left : Keys.Right);
                        return 0;
                    });
                    host.Frames(1);
                }
                host.Run(g => { GameHost.lenKeysDown.Clear(); return 0; });
                Assert.Equal(7, host.Run(g => xPlate.iPhase));
                int iReelIn = 0;
                Assert.True(host.FramesUntil(g => iReelIn++ >= 0 && g.xLocalPlayer.xInventory.GetAmount(enFish) > iBefore, 130));
                Assert.True(iReelIn > 24, "paid after " + iReelIn + " frames of the reel-in");
                Assert.True(host.Run(g => xPlate.iPhase == 8 && g.xLocalPlayer.xEntity.xRenderComponent.iActiveAnimation == 81));
                host.Frames(110);
                Assert.Equal(81, host.Run(g => g.xLocalPlayer.xEntity.xRenderComponent.iActiveAnimation));
                Assert.True(host.FramesUntil(g => g.xLocalPlayer.xEntity.xRenderComponent.iActiveAnimation != 81, 20));
                Assert.True(host.Run(g => xPlate.iPhase == 0 && g.xStolenInput == null && !g.xLocalPlayer.xEntity.bInLockedState));
                Assert.Null(host.Run(g => GameHost.Fatal(g)));
            }
            finally
            {
                host.QuitToMainMenu();
            }
        }

        /// <summary>
        /// A health Lood (set-up) felled by Z in a room of floor 1 drops its ball; at the room's clear the ball hatches and
        /// gives its drop once (a potion, or one time in 25 its egg). It never opened: it had no hatching to end.
        /// </summary>
        [Fact]
        public void AFelledLoodsBallHatchesAtTheRoomsClearAndGivesItsDropOnce()
        {
            try
            {
                Assert.True(host.EnterArcadia("Lood"));
                Assert.True(host.WalkIntoArcadiasGate());
                host.Frames(30);
                RogueLikeMode.Room xRoom = host.Run(g => g.xGameSessionData.xRogueLikeSession.xCurrentRoom);
                xRoom = host.Run(g => new[] { xRoom.xNorth, xRoom.xEast, xRoom.xSouth, xRoom.xWest }.First(r => r != null && r.enRoomType == RogueLikeMode.Room.RoomTypes.Normal));
                Assert.True(ArcadeFloorTests.WalkInto(host, host.Run(g => ArcadeFloorTests.ExitTo(g, xRoom)), 600));
                Assert.True(host.FramesUntil(g => g.xGameSessionData.xRogueLikeSession.xCurrentRoom == xRoom && g.xLevelMaster.xZoningHelper.iZoningStateProgress == 0 && g.xEntityMaster.lxActiveEnemies.Count > 0, 3000));
                host.Run(g => g.xLocalPlayer.xEntity.xBaseStats.iBaseMaxHP = g.xLocalPlayer.xEntity.xBaseStats.iHP = 100000);
                host.Press(Keys.Right);
                Enemy xLood = host.Run(g => g._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Lood_Health, g.xLocalPlayer.xEntity.xTransform.v2Pos + new Vector2(18, 0)));
                host.Run(g => xLood.xBaseStats.iHP = 1);
                host.Press(Keys.Z);
                Assert.True(host.FramesUntil(g => !g.xEntityMaster.lxActiveEnemies.Contains(xLood), 30));
                LoodBall xBall = host.Run(g => g.xEntityMaster.dixDynamicEnvironment.Values.OfType<LoodBall>().Single());
                Assert.True(host.Run(g => xBall.xRenderComponent.iActiveAnimation is 101 or 103));

                System.Func<Game1, int> iDrops = g => g.xLocalPlayer.xInventory.GetAmount(ItemCodex.ItemTypes._Consumable_HealthPotion) + g.xLocalPlayer.xInventory.GetAmount(ItemCodex.ItemTypes._Egg_HealthLood);
                int iBefore = host.Run(iDrops);
                Assert.True(ArcadeFloorTests.KillTheRoom(host));
                Assert.True(host.FramesUntil(g => iDrops(g) > iBefore, 300));
                host.Frames(120);
                Assert.Equal(iBefore + 1, host.Run(iDrops));
            }
            finally
            {
                host.QuitToMainMenu();
            }
        }
    }
}
