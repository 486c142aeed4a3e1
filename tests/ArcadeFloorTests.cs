using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SoG;
using Xunit;

namespace Game.Tests
{
    [Collection("game")]
    public class ArcadeFloorTests
    {
        private readonly GameHost host;

        public ArcadeFloorTests(GameFixture fixture)
        {
            host = fixture.Host;
        }

        /// <summary> The exit field of the current room that leads into the given room. </summary>
        internal static Level.ZoningField ExitTo(Game1 g, RogueLikeMode.Room xTarget)
        {
            RogueLikeMode.Room xRoom = g.xGameSessionData.xRogueLikeSession.xCurrentRoom;
            return g.xLevelMaster.xCurrentLevel.lxZoningFields.First(f =>
                (f.enZoneToLoad == Level.ZoneEnum.RogueLike_ZoneNorth ? xRoom.xNorth : f.enZoneToLoad == Level.ZoneEnum.RogueLike_ZoneEast ? xRoom.xEast
                : f.enZoneToLoad == Level.ZoneEnum.RogueLike_ZoneSouth ? xRoom.xSouth : xRoom.xWest) == xTarget);
        }

        /// <summary> Set-up: the player steps into the exit of the current room that leads into the given room; true once it is loaded. </summary>
        private bool StepInto(RogueLikeMode.Room xTarget)
        {
            host.Run(g =>
            {
                Rectangle rec = ExitTo(g, xTarget).recAreaLeaderBounds;
                g.xLocalPlayer.xEntity.xTransform.v2Pos = new Vector2(rec.Center.X, rec.Center.Y);
                return 0;
            });
            return host.FramesUntil(g => GameHost.Fatal(g) != null || g.xGameSessionData.xRogueLikeSession.xCurrentRoom == xTarget && g.xLevelMaster.xZoningHelper.iZoningStateProgress == 0, 3000)
                && host.Run(g => GameHost.Fatal(g)) == null;
        }

        /// <summary>
        /// The spinning fan pin (dropped beside the player as a room clear drops a pin, set-up) is walked
        /// onto and placed by Z: its fan cuts a slime it passes, and after a room change the fan is there
        /// again with the pin still worn.
        /// </summary>
        [Fact]
        public void TheSpinningFanPinCutsASlimeAndComesBackInTheNextRoom()
        {
            try
            {
                Assert.True(host.EnterArcadia("Runner"));
                Assert.True(host.WalkIntoArcadiasGate());
                host.Frames(60);
                host.Run(g => g._EntityMaster_AddWatcher(new Watchers.PinSpawned(PinCodex.PinType.PriestessFan_Close, g.xLocalPlayer.xEntity.xTransform.v2Pos + new Vector2(0, -40), g.xLocalPlayer.xEntity.xTransform.v2Pos), true));
                Assert.True(host.FramesUntil(g => g.xEntityMaster.lxWatchers.Any(w => w is Watchers.PlaceBadgeWatcher), 300));
                for (int i = 0; i < 30 && !host.Run(g => g.xLocalPlayer.xEquipment.lenEquippedPins.Contains(PinCodex.PinType.PriestessFan_Close)); i++)
                {
                    host.Press(Keys.Z);
                    host.Frames(5);
                }
                System.Func<Game1, bool> bFan = g => g.xEntityMaster.dixActiveSpellInstances.Values.Any(x => x is _Spells_BadgeSpinningFan);
                Assert.True(host.FramesUntil(g => bFan(g) && !g.xEntityMaster.lxWatchers.Any(w => w is Watchers.PlaceBadgeWatcher), 300));

                // The close fan circles 20 from the player.
                Enemy xSlime = host.Run(g => g._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.GreenSlime, g.xLocalPlayer.xEntity.xTransform.v2Pos + new Vector2(20, 0)));
                host.Run(g => { xSlime.xBaseStats.iBaseMaxHP = 3000; xSlime.xBaseStats.iHP = 3000; g.xLocalPlayer.xEntity.xBaseStats.iHP = g.xLocalPlayer.xEntity.xBaseStats.iMaxHP; return 0; });
                Assert.True(host.FramesUntil(g => xSlime.xBaseStats.iHP < 3000, 120));

                RogueLikeMode.Room xRoom = host.Run(g => g.xGameSessionData.xRogueLikeSession.xCurrentRoom);
                Assert.True(StepInto(new[] { xRoom.xNorth, xRoom.xEast, xRoom.xSouth, xRoom.xWest }.First(r => r != null)));
                Assert.True(host.FramesUntil(bFan, 60));
                Assert.Contains(PinCodex.PinType.PriestessFan_Close, host.Run(g => g.xLocalPlayer.xEquipment.lenEquippedPins));
            }
            finally
            {
                host.QuitToMainMenu();
            }
            Assert.Equal(StateMaster.GameStates.MainMenu, host.Run(g => g.xStateMaster.enGameState));
        }

        /// <summary> By keys, walks to the middle of the field: sideways until in line with it, then on into it; true if the room changed meanwhile. </summary>
        internal static bool WalkInto(GameHost host, Level.ZoningField xField, int iMax)
        {
            RogueLikeMode.Room xRoom = host.Run(g => g.xGameSessionData.xRogueLikeSession.xCurrentRoom);
            Rectangle rec = xField.recAreaLeaderBounds;
            bool bVertical = xField.enZoneToLoad == Level.ZoneEnum.RogueLike_ZoneEast || xField.enZoneToLoad == Level.ZoneEnum.RogueLike_ZoneWest;
            System.Func<Game1, float> fAcross = g => bVertical ? g.xLocalPlayer.xEntity.xTransform.v2Pos.Y - rec.Center.Y : g.xLocalPlayer.xEntity.xTransform.v2Pos.X - rec.Center.X;
            Keys enBack = bVertical ? Keys.Up : Keys.Left, enOn = bVertical ? Keys.Down : Keys.Right;
            if (host.Run(fAcross) > 0)
                host.HoldUntil(enBack, g => fAcross(g) <= 0, 300);
            else
                host.HoldUntil(enOn, g => fAcross(g) >= 0, 300);
            Vector2 v2Pos = host.Run(g => g.xLocalPlayer.xEntity.xTransform.v2Pos);
            Keys enInto = bVertical ? (v2Pos.X > rec.Center.X ? Keys.Left : Keys.Right) : (v2Pos.Y > rec.Center.Y ? Keys.Up : Keys.Down);
            return host.HoldUntil(enInto, g => g.xLevelMaster.xZoningHelper.iZoningStateProgress != 0 || g.xGameSessionData.xRogueLikeSession.xCurrentRoom != xRoom, iMax);
        }

        /// <summary> By keys, walks out into the neighbouring room and back in; true once back, 60 frames after the load. </summary>
        internal static bool OutAndBackIn(GameHost host, RogueLikeMode.Room xNear)
        {
            RogueLikeMode.Room xRoom = host.Run(g => g.xGameSessionData.xRogueLikeSession.xCurrentRoom);
            foreach (RogueLikeMode.Room xNext in new[] { xNear, xRoom })
                if (!WalkInto(host, host.Run(g => ExitTo(g, xNext)), 1200) || !host.FramesUntil(g => GameHost.Fatal(g) != null
                    || g.xGameSessionData.xRogueLikeSession.xCurrentRoom == xNext && g.xLevelMaster.xZoningHelper.iZoningStateProgress == 0, 3000))
                    return false;
            host.Frames(60);
            return host.Run(g => GameHost.Fatal(g)) == null;
        }

        /// <summary>
        /// Set-up: the player steps room by room, as the exits' fields would take it (so joined games follow), along the
        /// shortest way from the current room to the boss room; true once that is loaded and its start is over.
        /// </summary>
        internal static bool IntoTheBossRoom(GameHost host)
        {
            List<RogueLikeMode.Room> lxWay = host.Run(g =>
            {
                RogueLikeMode.Room xFrom = g.xGameSessionData.xRogueLikeSession.xCurrentRoom;
                Dictionary<RogueLikeMode.Room, RogueLikeMode.Room> dixCameFrom = new Dictionary<RogueLikeMode.Room, RogueLikeMode.Room> { { xFrom, null } };
                Queue<RogueLikeMode.Room> qxNext = new Queue<RogueLikeMode.Room>(new[] { xFrom });
                RogueLikeMode.Room xRoom = xFrom;
                while (xRoom.enRoomType != RogueLikeMode.Room.RoomTypes.Boss)
                {
                    xRoom = qxNext.Dequeue();
                    foreach (RogueLikeMode.Room xNear in new[] { xRoom.xNorth, xRoom.xEast, xRoom.xSouth, xRoom.xWest })
                        if (xNear != null && dixCameFrom.TryAdd(xNear, xRoom))
                            qxNext.Enqueue(xNear);
                }
                List<RogueLikeMode.Room> lxBack = new List<RogueLikeMode.Room>();
                for (; xRoom != xFrom; xRoom = dixCameFrom[xRoom])
                    lxBack.Insert(0, xRoom);
                return lxBack;
            });
            foreach (RogueLikeMode.Room xNext in lxWay)
            {
                host.Run(g =>
                {
                    RogueLikeMode.Room xRoom = g.xGameSessionData.xRogueLikeSession.xCurrentRoom;
                    Level.ZoneEnum enZone = xRoom.xNorth == xNext ? Level.ZoneEnum.RogueLike_ZoneNorth : xRoom.xEast == xNext ? Level.ZoneEnum.RogueLike_ZoneEast
                        : xRoom.xSouth == xNext ? Level.ZoneEnum.RogueLike_ZoneSouth : Level.ZoneEnum.RogueLike_ZoneWest;
                    g._Level_PrepareSwitch(LevelBlueprint.GetBlueprint(enZone), enZone == Level.ZoneEnum.RogueLike_ZoneNorth ? 3 : enZone == Level.ZoneEnum.RogueLike_ZoneEast ? 4 : enZone == Level.ZoneEnum.RogueLike_ZoneSouth ? 1 : 2, 0, -1, enZone);
                    return 0;
                });
                if (!host.FramesUntil(g => GameHost.Fatal(g) != null || g.xGameSessionData.xRogueLikeSession.xCurrentRoom == xNext && g.xLevelMaster.xZoningHelper.iZoningStateProgress == 0, 3000))
                    return false;
            }
            return host.FramesUntil(g => GameHost.Fatal(g) != null || !g.xCutsceneMaster.bInCutscene, 3000) && host.Run(g => GameHost.Fatal(g)) == null;
        }

        /// <summary> Set-up: every enemy of the room dies (as the player's blows would end them), until the room's gate bag opens. </summary>
        internal static bool KillTheRoom(GameHost host)
        {
            for (int i = 0; i < 100; i++)
            {
                host.Run(g =>
                {
                    foreach (Enemy xEnemy in g.xEntityMaster.lxActiveEnemies.ToList())
                        if (!xEnemy.bDefeated)
                            g._Enemy_TakeDamage(xEnemy, xEnemy.xBaseStats.iHP + 1, 0, null);
                    return 0;
                });
                if (host.FramesUntil(g => g._EntityMaster_GetBagmanOfType<Bagmen.OpenGatesAtRoomClear>().bOpened, 30))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// A normal room of floor 1 (Pillar Mountains) is sealed while its enemies live: zoning is off and the exit the
        /// player came in by is blocked, so walking into it leaves the player in the room; once they are dead the room
        /// opens and the same walk leads out.
        /// </summary>
        [Fact]
        public void AFloorOneRoomStaysSealedUntilItsEnemiesAreDead()
        {
            try
            {
                Assert.True(host.EnterArcadia("Sealed"));
                Assert.True(host.WalkIntoArcadiasGate());
                host.Frames(30);
                RogueLikeMode.Room xStart = host.Run(g => g.xGameSessionData.xRogueLikeSession.xCurrentRoom);
                RogueLikeMode.Room xNormal = host.Run(g => new[] { xStart.xNorth, xStart.xEast, xStart.xSouth, xStart.xWest }.First(r => r != null && r.enRoomType == RogueLikeMode.Room.RoomTypes.Normal));
                Assert.True(StepInto(xNormal));
                Assert.Equal(Level.WorldRegion.PillarMountains, host.Run(g => g.xGameSessionData.xRogueLikeSession.enCurrentRegion));
                Assert.True(host.FramesUntil(g => g.xEntityMaster.lxActiveEnemies.Count > 0, 600));
                Assert.True(host.Run(g => g.xLevelMaster.xZoningHelper.bDisallowZoning));

                // Set-up: enough health to stand the room's enemies while the walk goes on.
                host.Run(g => { g.xLocalPlayer.xEntity.xBaseStats.iBaseMaxHP = 50000; g.xLocalPlayer.xEntity.xBaseStats.iHP = g.xLocalPlayer.xEntity.xBaseStats.iMaxHP; return 0; });
                Level.ZoningField xBack = host.Run(g => ExitTo(g, xStart));
                Assert.False(WalkInto(host, xBack, 240));
                Assert.Same(xNormal, host.Run(g => g.xGameSessionData.xRogueLikeSession.xCurrentRoom));
                Assert.False(host.Run(g => xBack.recAreaLeaderBounds.Contains((int)g.xLocalPlayer.xEntity.xTransform.v2Pos.X, (int)g.xLocalPlayer.xEntity.xTransform.v2Pos.Y)));

                Assert.True(KillTheRoom(host));
                Assert.True(host.FramesUntil(g => !g.xLevelMaster.xZoningHelper.bDisallowZoning, 300));
                Assert.True(WalkInto(host, xBack, 600), host.Run(g => g.xLocalPlayer.xEntity.xTransform.v2Pos + " " + xBack.recAreaLeaderBounds));
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || g.xGameSessionData.xRogueLikeSession.xCurrentRoom == xStart && g.xLevelMaster.xZoningHelper.iZoningStateProgress == 0, 3000));
                Assert.Null(host.Run(g => GameHost.Fatal(g)));
            }
            finally
            {
                host.QuitToMainMenu();
            }
            Assert.Equal(StateMaster.GameStates.MainMenu, host.Run(g => g.xStateMaster.enGameState));
        }

        /// <summary>
        /// After floor 1's boss its room, walked out of and into again by keys, is open with no boss and gives no second
        /// reward; its north field leads into the floor's transfer zone, which shows the floor's results
        /// (they take the input and grade the floor); holding Z leaves them and the player arrives on floor 2, in the
        /// starting room of its own region.
        /// </summary>
        [Fact]
        public void AfterFloorOnesBossTheResultsShowAndThePlayerArrivesOnFloorTwo()
        {
            try
            {
                Assert.True(host.EnterArcadia("Climber"));
                Assert.True(host.WalkIntoArcadiasGate());
                host.Frames(30);
                // Set-up: the floor's boss is Vilya (one of floor 1's three), whose own death drops her loot.
                host.Run(g => { g.xGameSessionData.xRogueLikeSession.xCurrentFloor.lxRooms.First(r => r.enRoomType == RogueLikeMode.Room.RoomTypes.Boss).enBossEncounter = RogueLikeMode.Room.BossEncounters.VilyaSolo; return 0; });
                Assert.True(IntoTheBossRoom(host));
                host.Run(g => { g.xLocalPlayer.xEntity.xBaseStats.iBaseMaxHP = 50000; g.xLocalPlayer.xEntity.xBaseStats.iHP = g.xLocalPlayer.xEntity.xBaseStats.iMaxHP; return 0; });
                Assert.True(KillTheRoom(host));
                Assert.True(host.FramesUntil(g => !g.xLevelMaster.xZoningHelper.bDisallowZoning, 300));

                // Out by the south field and in again: the beaten room comes back open, with no boss and no second reward.
                GameSessionData.RogueLikeSession xRun = host.Game.xGameSessionData.xRogueLikeSession;
                RogueLikeMode.Room xBoss = host.Run(g => xRun.xCurrentRoom);
                // Set-up: the room below, passed through by set-up steps, counts as cleared.
                int iScore = host.Run(g => { xBoss.xSouth.bCompleted = true; return xRun.iScore; });
                Assert.True(OutAndBackIn(host, xBoss.xSouth));
                Assert.True(host.Run(g => g.xEntityMaster.lxActiveEnemies.Count == 0 && !g.xLevelMaster.xZoningHelper.bDisallowZoning && !g.xCutsceneMaster.bInCutscene && xRun.iScore == iScore));

                Level.ZoningField xTransfer = host.Run(g => g.xLevelMaster.xCurrentLevel.lxZoningFields.First(f => f.enZoneToLoad == Level.ZoneEnum.RogueLike_Transfer));
                Assert.True(WalkInto(host, xTransfer, 1200));
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || g.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.RogueLike_MidPathPillarToEGF
                    && g.xLevelMaster.xZoningHelper.iZoningStateProgress == 0, 3000));
                Assert.True(host.FramesUntil(g => g.xStolenInput is Bagmen.FloorScoreBagman, 60));
                Assert.True(host.Run(g => g.xCutsceneMaster.bInCutscene && g.xGameSessionData.xRogueLikeSession.lenFloorGrades.Count == 1));

                Assert.True(host.HoldUntil(Keys.Z, g => GameHost.Fatal(g) != null || g.xLevelMaster.xZoningHelper.iZoningStateProgress != 0, 3000));
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || g.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.RogueLike_TestMoset
                    && g.xLevelMaster.xZoningHelper.iZoningStateProgress == 0, 3000));
                Assert.Null(host.Run(g => GameHost.Fatal(g)));
                Assert.Equal(2, host.Run(g => xRun.iCurrentFloor));
                Assert.True(host.Run(g => xRun.xCurrentRoom == xRun.xCurrentFloor.lxRooms[0] && xRun.xCurrentFloor.enRegion != Level.WorldRegion.PillarMountains));
                Assert.True(host.Run(g => g.xStolenInput == null && !g.xCutsceneMaster.bInCutscene));
            }
            finally
            {
                host.QuitToMainMenu();
            }
            Assert.Equal(StateMaster.GameStates.MainMenu, host.Run(g => g.xStateMaster.enGameState));
        }

        /// <summary> The blessing shrine event room loads with its shrine chest, the blessing it grants chosen. </summary>
        [Fact]
        public void TheBlessingShrineRoomLoadsWithItsChest()
        {
            try
            {
                Assert.True(host.EnterArcadia("Blessed"));
                Assert.True(host.WalkIntoArcadiasGate());
                host.Frames(30);
                // Set-up: the start room's first neighbour is made the blessing shrine room.
                RogueLikeMode.Room xShrine = host.Run(g =>
                {
                    RogueLikeMode.Room xStart = g.xGameSessionData.xRogueLikeSession.xCurrentRoom;
                    RogueLikeMode.Room xRoom = new[] { xStart.xNorth, xStart.xEast, xStart.xSouth, xStart.xWest }.First(r => r != null);
                    xRoom.enRoomType = RogueLikeMode.Room.RoomTypes.EventRoom;
                    xRoom.enEvent = RogueLikeMode.Room.EventTypes.BlessingShrine;
                    return xRoom;
                });
                Assert.True(StepInto(xShrine));
                host.Frames(10);
                Assert.Null(host.Run(g => GameHost.Fatal(g)));
                Assert.True(host.Run(g => g.xEntityMaster.dixDynamicEnvironment.Values.Any(d => d.enType == DynamicEnvironmentCodex.ObjectTypes._Chestholder
                    && d is ElmevoStatueChest && ((ElmevoStatueChest)d).enMainDrop != ItemCodex.ItemTypes.Null)));
            }
            finally
            {
                host.QuitToMainMenu();
            }
            Assert.Equal(StateMaster.GameStates.MainMenu, host.Run(g => g.xStateMaster.enGameState));
        }
    }
}
