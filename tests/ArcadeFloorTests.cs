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
        /// The way (the rooms to step into) from the current room to the nearest room that fGoal takes, through rooms that fCross
        /// takes (breadth first); null if there is none.
        /// </summary>
        internal static List<RogueLikeMode.Room> WayTo(Game1 g, System.Func<RogueLikeMode.Room, bool> fGoal, System.Func<RogueLikeMode.Room, bool> fCross)
        {
            RogueLikeMode.Room xFrom = g.xGameSessionData.xRogueLikeSession.xCurrentRoom;
            Dictionary<RogueLikeMode.Room, RogueLikeMode.Room> dixCameFrom = new Dictionary<RogueLikeMode.Room, RogueLikeMode.Room> { { xFrom, null } };
            Queue<RogueLikeMode.Room> qxNext = new Queue<RogueLikeMode.Room>(new[] { xFrom });
            while (qxNext.Count > 0)
            {
                RogueLikeMode.Room xRoom = qxNext.Dequeue();
                if (fGoal(xRoom))
                {
                    List<RogueLikeMode.Room> lxWay = new List<RogueLikeMode.Room>();
                    for (; xRoom != xFrom; xRoom = dixCameFrom[xRoom])
                        lxWay.Insert(0, xRoom);
                    return lxWay;
                }
                if (xRoom == xFrom || fCross(xRoom))
                    foreach (RogueLikeMode.Room xNear in new[] { xRoom.xNorth, xRoom.xEast, xRoom.xSouth, xRoom.xWest })
                        if (xNear != null && dixCameFrom.TryAdd(xNear, xRoom))
                            qxNext.Enqueue(xNear);
            }
            return null;
        }

        /// <summary>
        /// Set-up: the player steps room by room, as the exits' fields would take it (so joined games follow), along the
        /// shortest way from the current room to the boss room; true once that is loaded and its start is over.
        /// </summary>
        internal static bool IntoTheBossRoom(GameHost host)
        {
            List<RogueLikeMode.Room> lxWay = host.Run(g => WayTo(g, r => r.enRoomType == RogueLikeMode.Room.RoomTypes.Boss, r => true));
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

        /// <summary> Set-up: the start room's first neighbour is made a room of the given type and event; true once the player is stepped into it. </summary>
        private bool IntoANeighbourAs(RogueLikeMode.Room.RoomTypes enType, RogueLikeMode.Room.EventTypes enEvent)
        {
            RogueLikeMode.Room xRoom = host.Run(g =>
            {
                RogueLikeMode.Room xStart = g.xGameSessionData.xRogueLikeSession.xCurrentRoom;
                RogueLikeMode.Room xNear = new[] { xStart.xNorth, xStart.xEast, xStart.xSouth, xStart.xWest }.First(r => r != null);
                xNear.enRoomType = enType;
                xNear.enEvent = enEvent;
                return xNear;
            });
            return StepInto(xRoom);
        }

        /// <summary> By keys, walks toward v2To, across and then along, until fThere holds; true once it does. </summary>
        internal static bool WalkUpTo(GameHost host, Vector2 v2To, System.Func<Game1, bool> fThere, int iMax)
        {
            for (int i = 0; i < 3 && !host.Run(fThere); i++)
            {
                Vector2 v2 = host.Run(g => g.xLocalPlayer.xEntity.xTransform.v2Pos);
                if (System.Math.Abs(v2To.X - v2.X) > 3)
                    host.HoldUntil(v2To.X > v2.X ? Keys.Right : Keys.Left, g => fThere(g) || System.Math.Abs(g.xLocalPlayer.xEntity.xTransform.v2Pos.X - v2To.X) <= 3, iMax);
                if (System.Math.Abs(v2To.Y - v2.Y) > 3 && !host.Run(fThere))
                    host.HoldUntil(v2To.Y > v2.Y ? Keys.Down : Keys.Up, g => fThere(g) || System.Math.Abs(g.xLocalPlayer.xEntity.xTransform.v2Pos.Y - v2To.Y) <= 3, iMax);
            }
            return host.Run(fThere);
        }

        /// <summary> Once the open question can take a key (a player reads it first), Z answers with its first answer, Down and Z with its second. </summary>
        private void Answer(int iAnswer)
        {
            Assert.True(host.FramesUntil(g => g.xDialogueSystem.xQuery.iCounter >= 0, 60));
            host.Frames(10);
            if (iAnswer == 1)
                host.Press(Keys.Down);
            host.Press(Keys.Z);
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

        /// <summary>
        /// The blessing shrine event room loads with its shrine chest, the blessing it grants chosen; walking up to it
        /// opens it (the room made it under a type the chest did not know as a blessing chest); its heal blessing
        /// heals with its catalyst bonus (the bonus was added after the amount was fixed).
        /// </summary>
        [Fact]
        public void TheBlessingShrineRoomLoadsWithItsChestThatOpensWhenWalkedUpTo()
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
                ElmevoStatueChest xChest = host.Run(g => g.xEntityMaster.dixDynamicEnvironment.Values.OfType<ElmevoStatueChest>().FirstOrDefault(d => d.enType == DynamicEnvironmentCodex.ObjectTypes._Chestholder));
                Assert.True(xChest != null && xChest.enMainDrop != ItemCodex.ItemTypes.Null);
                // Set-up: its blessing is the heal, the player at 1 of 1000 HP with no catalyst worn.
                host.Run(g => { xChest.enMainDrop = ItemCodex.ItemTypes._ArcadiaBlessings_Heal; g.xLocalPlayer.xEntity.xBaseStats.iBaseMaxHP = 1000; g.xLocalPlayer.xEntity.xBaseStats.iHP = 1; return CAS.WorldRogueLikeData.byCatalystsEquipped = 0; });

                // Walked up to by keys, the shrine opens by itself and grants its blessing once: the run keeps it as opened.
                Assert.True(WalkUpTo(host, xChest.xTransform.v2Pos + new Vector2(0, 40), g => xChest.bHasBeenOpened, 300));
                int iHP = host.Run(g => g.xLocalPlayer.xEntity.xBaseStats.iHP), iMaxHP = host.Run(g => g.xLocalPlayer.xEntity.xBaseStats.iMaxHP);
                Assert.True(host.FramesUntil(g => xChest.iOpenDelayLol > 96, 300));
                // The heal is 40% of max HP and 30% more for fewer than two catalysts worn.
                Assert.InRange(host.Run(g => g.xLocalPlayer.xEntity.xBaseStats.iHP) - iHP, (int)(iMaxHP * 0.69f), (int)(iMaxHP * 0.71f));
                Assert.Contains(xChest.v3FloorAndPosition, host.Run(g => g.xGameSessionData.xRogueLikeSession.lv3OpenedChests));
                Assert.Null(host.Run(g => GameHost.Fatal(g)));
            }
            finally
            {
                host.QuitToMainMenu();
            }
            Assert.Equal(StateMaster.GameStates.MainMenu, host.Run(g => g.xStateMaster.enGameState));
        }
        /// <summary>
        /// Tannie freed (the trap sprung by walking up to her cage, its enemies dead) marks her rescue; her room, walked
        /// out of and into again, comes back open and empty and pays nothing more (the flag the rescue sets was not
        /// the one the room asked for, so the cage and its fight came back).
        /// </summary>
        [Fact]
        public void AFreedCaptivesRoomComesBackOpenAndEmpty()
        {
            try
            {
                Assert.True(host.EnterArcadia("Rescuer"));
                Assert.True(host.WalkIntoArcadiasGate());
                host.Frames(30);
                GameSessionData.RogueLikeSession xRun = host.Game.xGameSessionData.xRogueLikeSession;
                RogueLikeMode.Room xStart = host.Run(g => xRun.xCurrentRoom);
                Assert.True(IntoANeighbourAs(RogueLikeMode.Room.RoomTypes.EventRoom, RogueLikeMode.Room.EventTypes.SaveNPC_Tannie));
                host.Run(g => { g.xLocalPlayer.xEntity.xBaseStats.iBaseMaxHP = 50000; g.xLocalPlayer.xEntity.xBaseStats.iHP = g.xLocalPlayer.xEntity.xBaseStats.iMaxHP; return 0; });
                Bagmen.CapturedNPCInRoguelikeBagman xCage = host.Run(g => g._EntityMaster_GetBagmanOfType<Bagmen.CapturedNPCInRoguelikeBagman>());
                Assert.True(WalkUpTo(host, new Vector2(320, 160), g => xCage.bEncounterTriggered, 300));
                Assert.True(host.FramesUntil(g => g.xEntityMaster.lxActiveEnemies.Count > 0, 600));
                Assert.True(KillTheRoom(host));
                Assert.True(host.FramesUntil(g => xCage.bNPCFreed, 600));
                // The clear's score counts in over some frames.
                host.Frames(300);

                int iScore = host.Run(g => xRun.iScore);
                Assert.True(OutAndBackIn(host, xStart));
                Assert.True(host.Run(g => g._EntityMaster_GetBagmanOfType<Bagmen.CapturedNPCInRoguelikeBagman>() == null && g.xEntityMaster.lxActiveEnemies.Count == 0));
                Assert.True(host.Run(g => !g.xLevelMaster.xZoningHelper.bDisallowZoning && xRun.iScore == iScore), host.Run(g => "score " + xRun.iScore + ", was " + iScore));
            }
            finally
            {
                host.QuitToMainMenu();
            }
        }

        /// <summary>
        /// The run's nurse, there when her room is entered, asks her question at Z; Healing opens her menu, where Right
        /// and Z heal for gold, and with no gold nothing is bought.
        /// </summary>
        [Fact]
        public void TheNurseIsThereAsksHerQuestionAndHealsForGold()
        {
            try
            {
                Assert.True(host.EnterArcadia("Patient"));
                Assert.True(host.WalkIntoArcadiasGate());
                host.Frames(30);
                // Set-up: the neighbour is a room the nurse came to (its clear made it a Nurse room); the player is hurt.
                Assert.True(IntoANeighbourAs(RogueLikeMode.Room.RoomTypes.Nurse, RogueLikeMode.Room.EventTypes.None));
                NPC xNurse = host.Run(g => g.dixNPCList.Values.FirstOrDefault(n => n.enType == NPCCodex.NPCTypes.RogueLike_Nurse));
                Assert.NotNull(xNurse);
                host.Run(g => { g.xLocalPlayer.xEntity.xBaseStats.iHP = g.xLocalPlayer.xEntity.xBaseStats.iMaxHP / 2; g.xLocalPlayer.xInventory.AddMoney(1000 - g.xLocalPlayer.xInventory.GetMoney()); return 0; });

                Assert.True(WalkUpTo(host, xNurse.xTransform.v2Pos + new Vector2(0, 20), g => g.xCollisionMaster.TryCollision(xNurse.colInteractCollider, g.xLocalPlayer.xEntity.xCollisionComponent.xMovementCollider), 300));
                host.Press(Keys.Z);
                Assert.True(host.FramesUntil(g => g.xDialogueSystem.xQuery != null, 60));
                Assert.Equal("HealPls", host.Run(g => g.xDialogueSystem.xQuery.lxAnswers[1].sCommand));
                Answer(1);
                Assert.True(host.FramesUntil(g => g.xShopMenu.bInMenu && g.xShopMenu.enCurrentMenu == ShopMenu.ShopType.NurseHeal, 60));

                int iHP = host.Run(g => g.xLocalPlayer.xEntity.xBaseStats.iHP);
                host.Press(Keys.Right);
                host.Press(Keys.Right);
                host.Press(Keys.Z);
                Assert.True(host.Run(g => g.xLocalPlayer.xEntity.xBaseStats.iHP == iHP + 2 && g.xLocalPlayer.xInventory.GetMoney() < 1000));

                // Set-up: the gold is gone; the same keys buy nothing.
                host.Run(g => { g.xLocalPlayer.xInventory.SubtractMoney(g.xLocalPlayer.xInventory.GetMoney()); return 0; });
                host.Press(Keys.Right);
                host.Press(Keys.Z);
                Assert.Equal(iHP + 2, host.Run(g => g.xLocalPlayer.xEntity.xBaseStats.iHP));
                Assert.Null(host.Run(g => GameHost.Fatal(g)));
            }
            finally
            {
                host.QuitToMainMenu();
            }
        }

        /// <summary>
        /// Stepping on a shadier merchant's item offers it; Yes buys it for its cost in max HP.
        /// </summary>
        [Fact]
        public void TheShadierMerchantOffersTheItemSteppedOnForMaxHP()
        {
            try
            {
                Assert.True(host.EnterArcadia("Shady"));
                Assert.True(host.WalkIntoArcadiasGate());
                host.Frames(30);
                Assert.True(IntoANeighbourAs(RogueLikeMode.Room.RoomTypes.EventRoom, RogueLikeMode.Room.EventTypes.ShadierMerchant));
                // Set-up: max HP enough for any price.
                host.Run(g => { g.xLocalPlayer.xEntity.xBaseStats.iBaseMaxHP = 1000; return 0; });
                Bagmen.ShadierMerchantInRoguelikeBagman xShop = host.Run(g => g._EntityMaster_GetBagmanOfType<Bagmen.ShadierMerchantInRoguelikeBagman>());
                Vector2 v2Item = host.Run(g => xShop.lxFlagTriggers[0].xTransform.v2Pos);

                Assert.True(WalkUpTo(host, v2Item + new Vector2(0, 12), g => g.xDialogueSystem.xQuery != null, 300));
                Assert.Equal("AMAcceptShadierOffer", host.Run(g => g.xDialogueSystem.xQuery.lxAnswers[0].sCommand));
                int iItem = host.Run(g => xShop.byCurrentIndex);
                int iMaxHP = host.Run(g => g.xLocalPlayer.xEntity.xBaseStats.iMaxHP);
                Answer(0);
                Assert.True(host.FramesUntil(g => xShop.lbItemBought[iItem], 60));
                Assert.Equal(iMaxHP - xShop.liItemCosts[iItem], host.Run(g => g.xLocalPlayer.xEntity.xBaseStats.iMaxHP));
                Assert.Null(host.Run(g => GameHost.Fatal(g)));
            }
            finally
            {
                host.QuitToMainMenu();
            }
        }

        /// <summary>
        /// Standing at a shadier merchant's accessory while wearing two, the second preview box compares it with the
        /// second accessory worn.
        /// </summary>
        [Fact]
        public void TheShadierMerchantsAccessoryPreviewComparesWithTheSecondAccessoryToo()
        {
            try
            {
                Assert.True(host.EnterArcadia("Twoaccs"));
                Assert.True(host.WalkIntoArcadiasGate());
                host.Frames(30);
                Assert.True(IntoANeighbourAs(RogueLikeMode.Room.RoomTypes.EventRoom, RogueLikeMode.Room.EventTypes.ShadierMerchant));
                Bagmen.ShadierMerchantInRoguelikeBagman xShop = host.Run(g => g._EntityMaster_GetBagmanOfType<Bagmen.ShadierMerchantInRoguelikeBagman>());
                // Set-up: two accessories are worn, and the first item on sale is a third one.
                host.Run(g =>
                {
                    g._Item_Equipped(ItemCodex.ItemTypes._Accessory_Scarf, Equipment.EquipSlot.AccessoryA, g.xLocalPlayer, false);
                    g._Item_Equipped(ItemCodex.ItemTypes._Accessory_RabbitsFoot, Equipment.EquipSlot.AccessoryB, g.xLocalPlayer, false);
                    xShop.lxWatchers[0].enEquipmentToCompareWith = ItemCodex.ItemTypes._Accessory_PlasmaBracelet;
                    return 0;
                });
                Vector2 v2Item = host.Run(g => xShop.lxFlagTriggers[0].xTransform.v2Pos);

                // From below the row of items, so that no other item's offer stops the walk.
                float fX = host.Run(g => g.xLocalPlayer.xEntity.xTransform.v2Pos.X);
                foreach (Vector2 v2 in new[] { new Vector2(fX, v2Item.Y + 60), v2Item + new Vector2(0, 60) })
                    Assert.True(WalkUpTo(host, v2, g => Vector2.Distance(g.xLocalPlayer.xEntity.xTransform.v2Pos, v2) <= 5, 300));
                Assert.True(WalkUpTo(host, v2Item + new Vector2(0, 12), g => xShop.lxWatchers[0].iAppearCounter > 0, 300));
                host.Frames(2);
                Assert.Equal(ItemCodex.ItemTypes._Accessory_RabbitsFoot, host.Run(g => g.xInGameMenu.xPreviewPair.xEquippedItem.enType));
                Assert.Null(host.Run(g => GameHost.Fatal(g)));
            }
            finally
            {
                host.QuitToMainMenu();
            }
        }

        /// <summary> Walking into a buff shrine gives its buff, for the shrines' time. </summary>
        [Fact]
        public void WalkingIntoABuffShrineGivesItsBuff()
        {
            try
            {
                Assert.True(host.EnterArcadia("Shrined"));
                Assert.True(host.WalkIntoArcadiasGate());
                host.Frames(30);
                Assert.True(IntoANeighbourAs(RogueLikeMode.Room.RoomTypes.EventRoom, RogueLikeMode.Room.EventTypes.BuffShrine));
                Bagmen.BuffShrineInRoguelikeBagman xShrine = host.Run(g => g._EntityMaster_GetBagmanOfType<Bagmen.BuffShrineInRoguelikeBagman>());
                Vector2 v2Shrine = host.Run(g => Utility.PointToVector2(g.xGameSessionData.xRogueLikeSession.xCurrentRoom.recSpawnRectangle.Center));
                Assert.True(WalkUpTo(host, v2Shrine + new Vector2(0, 20), g => xShrine.bBuffApplied, 300));
                BaseStats.StatusEffectSource[] aenShrineBuffs = { BaseStats.StatusEffectSource.ShrineBuffATK_ATK, BaseStats.StatusEffectSource.ShrineBuffASPD_ASPD, BaseStats.StatusEffectSource.ShrineBuffEPReg,
                    BaseStats.StatusEffectSource.ShrineBuffMSPD, BaseStats.StatusEffectSource.ShrineBuffShield, BaseStats.StatusEffectSource.ShrineBuffKnockback, BaseStats.StatusEffectSource.ShrineBuffSRankHeal };
                Assert.True(host.Run(g => aenShrineBuffs.Any(en => g.xLocalPlayer.xEntity.xBaseStats.IsBuffActive(en))));
                Assert.Null(host.Run(g => GameHost.Fatal(g)));
            }
            finally
            {
                host.QuitToMainMenu();
            }
        }

        /// <summary> The buff's name that a buff shrine shows fades out, and its text is then gone: no watcher, nothing drawn. </summary>
        [Fact]
        public void TheBuffShrinesFloatingTextGoesOnceFadedOut()
        {
            try
            {
                Assert.True(host.EnterArcadia("Faded"));
                Assert.True(host.WalkIntoArcadiasGate());
                host.Frames(30);
                Assert.True(IntoANeighbourAs(RogueLikeMode.Room.RoomTypes.EventRoom, RogueLikeMode.Room.EventTypes.BuffShrine));
                Vector2 v2Shrine = host.Run(g => Utility.PointToVector2(g.xGameSessionData.xRogueLikeSession.xCurrentRoom.recSpawnRectangle.Center));
                Assert.True(WalkUpTo(host, v2Shrine + new Vector2(0, 20), g => g.xEntityMaster.lxWatchers.Any(w => w is Watchers.ShowFloatingTextWatcher), 300));
                Watchers.ShowFloatingTextWatcher xText = host.Run(g => g.xEntityMaster.lxWatchers.OfType<Watchers.ShowFloatingTextWatcher>().Last());
                // It fades in after 32 frames' delay, holds until 300 and is faded out 20 frames later.
                Assert.True(host.FramesUntil(g => !g.xEntityMaster.lxWatchers.Contains(xText) && !g.xRenderMaster.lxGUIRenderComponents.Contains(xText.delRender), 400));
                Assert.Null(host.Run(g => GameHost.Fatal(g)));
            }
            finally
            {
                host.QuitToMainMenu();
            }
        }
    }
}
