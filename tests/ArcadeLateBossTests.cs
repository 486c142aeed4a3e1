using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SoG;
using Xunit;

namespace Game.Tests
{
    /// <summary> Arcade floor 5's toy machine, whose trains are steered into it by levers the players hit. </summary>
    [Collection("game")]
    public class ArcadeLateBossTests
    {
        private readonly GameHost host;

        public ArcadeLateBossTests(GameFixture fixture)
        {
            host = fixture.Host;
        }

        /// <summary>
        /// The toy machine's room (floor 5, reached as set-up, the other two bosses of the floor counted as met): once its
        /// levers are shown and unlocked, as its bagman does when a train's round begins, a sword swing at a lever throws
        /// it and flips its rail.
        /// </summary>
        [Fact]
        public void AToyMachineLeverStruckBySwordFlipsItsRail()
        {
            try
            {
                IntoTheBossRoomOf("Lever", 5, RogueLikeMode.Room.BossEncounters.ToyMachine, RogueLikeMode.Room.BossEncounters.FrostlingYeti, RogueLikeMode.Room.BossEncounters.Marino);
                Bagmen.RogueToyFactoryBossRoomBagman xBag = host.Run(g => g._EntityMaster_GetBagmanOfType<Bagmen.RogueToyFactoryBossRoomBagman>());
                TrainSwitchLever xLever = xBag.lxTrainSwitchLevers[2];
                bool bRail = host.Run(g =>
                {
                    // Set-up: the levers shown and unlocked, as the bagman does when a train's round begins (its state 1).
                    xBag.ShowLevers();
                    foreach (TrainSwitchLever xEach in xBag.lxTrainSwitchLevers)
                    {
                        xEach.bUnlocked = true;
                        xEach.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.All);
                    }
                    // Set-up: the player stands below the middle lever.
                    g.xLocalPlayer.xEntity.xTransform.v2Pos = xLever.xTransform.v2Pos + new Vector2(0, 14);
                    return xBag.lxSwitches[2].bSwitchedState;
                });
                host.Frames(30);
                host.Press(Keys.Up);
                host.Press(Keys.Z);
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || xBag.lxSwitches[2].bSwitchedState != bRail, 60));
                Assert.Null(host.Run(g => GameHost.Fatal(g)));
            }
            finally
            {
                host.QuitToMainMenu();
            }
        }

        /// <summary>
        /// The felled toy machine (its health taken by a set-up blow, as its trains would) plays its defeat, which leaves a
        /// way past its body; walked out of and into again, the room is open without the machine, and the player walks up
        /// into the floor's transfer and its results.
        /// </summary>
        [Fact]
        public void TheFelledToyMachineLetsThePlayerOnToTheNextFloor()
        {
            try
            {
                IntoTheBossRoomOf("Felled", 5, RogueLikeMode.Room.BossEncounters.ToyMachine, RogueLikeMode.Room.BossEncounters.FrostlingYeti, RogueLikeMode.Room.BossEncounters.Marino);
                host.Run(g =>
                {
                    Bagmen.RogueToyFactoryBossRoomBagman xBag = g._EntityMaster_GetBagmanOfType<Bagmen.RogueToyFactoryBossRoomBagman>();
                    g._Enemy_TakeArbitraryDamage(xBag.xBoss.xOwner, xBag.xBoss.xOwner.xBaseStats.iHP, 0, new AttackPhase(xBag));
                    return 0;
                });
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || g.xCutsceneMaster.bInCutscene, 120));
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || !g.xCutsceneMaster.bInCutscene, 600));
                // Out by the south field and in again (the room below counted as cleared, as set-up): the room comes back
                // open, built as before (its own transfer), without the machine.
                RogueLikeMode.Room xBelow = host.Run(g => g.xGameSessionData.xRogueLikeSession.xCurrentRoom.xSouth);
                host.Run(g => xBelow.bCompleted = true);
                Assert.True(ArcadeFloorTests.OutAndBackIn(host, xBelow));
                Assert.True(host.Run(g => !g.xEntityMaster.lxActiveEnemies.Any(e => e.enType == EnemyCodex.EnemyTypes.EnragedToyMachine)
                    && !g.xLevelMaster.xZoningHelper.bDisallowZoning && !g.xCutsceneMaster.bInCutscene));
                Level.ZoningField xTransfer = host.Run(g => g.xLevelMaster.xCurrentLevel.lxZoningFields.First(f => f.enZoneToLoad == Level.ZoneEnum.RogueLike_Transfer && f.recAreaLeaderBounds.Y > 100));
                Assert.True(ArcadeFloorTests.WalkInto(host, xTransfer, 600));
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || g.xStolenInput is Bagmen.FloorScoreBagman, 3000));
                Assert.Null(host.Run(g => GameHost.Fatal(g)));
            }
            finally
            {
                host.QuitToMainMenu();
            }
        }

        /// <summary>
        /// The toy machine (its health put below 95% as set-up, as its trains would) moves on to its second phase and drops
        /// a bomb row at the player; with the player then untargetable (as set-up, as the pin master's sequence makes every
        /// player), its next row is not started rather than falling without end.
        /// </summary>
        [Fact]
        public void TheToyMachineStartsNoBombRowWithoutATarget()
        {
            try
            {
                IntoTheBossRoomOf("Bombs", 5, RogueLikeMode.Room.BossEncounters.ToyMachine, RogueLikeMode.Room.BossEncounters.FrostlingYeti, RogueLikeMode.Room.BossEncounters.Marino);
                Bagmen.RogueToyFactoryBossRoomBagman xBag = host.Run(g => g._EntityMaster_GetBagmanOfType<Bagmen.RogueToyFactoryBossRoomBagman>());
                host.Run(g => xBag.xBoss.xOwner.xBaseStats.iHP = xBag.xBoss.xOwner.xBaseStats.iMaxHP * 93 / 100);
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || xBag.bBombsActive, 1500));
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || !xBag.bBombsActive, 120));
                host.Run(g => g.xLocalPlayer.xEntity.xBaseStats.bUntargetable = true);
                host.Frames(400);
                Assert.False(host.Run(g => xBag.bBombsActive));
                Assert.Null(host.Run(g => GameHost.Fatal(g)));
            }
            finally
            {
                host.QuitToMainMenu();
            }
        }

        /// <summary>
        /// Marino's room (floor 9, reached as set-up, the floor's other two bosses counted as met): Marino, come by the
        /// room's own spawn, swipes at the player set in his reach (one of his swipes, 16 to 19, takes its HP) and sends his
        /// shadow dash; at 1 HP a sword swing fells him.
        /// </summary>
        [Fact]
        public void MarinoSwipesAndDashesAtThePlayerAndFalls()
        {
            try
            {
                IntoTheBossRoomOf("Marino", 9, RogueLikeMode.Room.BossEncounters.MarinoV2, RogueLikeMode.Room.BossEncounters.SolGem, RogueLikeMode.Room.BossEncounters.Remedi);
                Enemy xMarino = host.Run(g => g.xEntityMaster.lxActiveEnemies.First(e => e.enType == EnemyCodex.EnemyTypes.MarinoV2));

                // Set-up: the player beside Marino (his clones, which swipe too, taken off so that his own swipe is seen).
                host.Run(g =>
                {
                    foreach (Enemy xClone in g.xEntityMaster.lxActiveEnemies.Where(e => e.enType == EnemyCodex.EnemyTypes.MarinoShadowClone))
                        xClone.xTransform.v2Pos += new Vector2(0, 2000);
                    g.xLocalPlayer.xEntity.xTransform.v2Pos = xMarino.xTransform.v2Pos + new Vector2(-22, 0);
                    return 0;
                });
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || g.xLocalPlayer.xEntity.xBaseStats.iHP < 100000
                    && xMarino.xRenderComponent.iActiveAnimation >= 16 && xMarino.xRenderComponent.iActiveAnimation <= 19, 600));
                Assert.True(host.FramesUntil(g => g.xEntityMaster.dixActiveSpellInstances.Values.OfType<_EnemySpells_MarinoShadowDash>().Any(d => d.iState == 1), 600));
                Assert.Null(host.Run(g => GameHost.Fatal(g)));

                for (int i = 0; i < 5 && !host.Run(g => xMarino.bDefeated); i++)
                {
                    host.Run(g =>
                    {
                        xMarino.xBaseStats.iHP = 1;
                        g.xLocalPlayer.xEntity.xTransform.v2Pos = xMarino.xTransform.v2Pos + new Vector2(-22, 0);
                        return 0;
                    });
                    host.Press(Keys.Right);
                    host.Press(Keys.Z);
                    host.FramesUntil(g => xMarino.bDefeated, 30);
                }
                Assert.True(host.Run(g => xMarino.bDefeated));
            }
            finally
            {
                host.QuitToMainMenu();
            }
        }

        /// <summary> Set-up: a run on floor iFloor (its other two bosses counted as met), the player, strengthened, in enBoss's room. </summary>
        private void IntoTheBossRoomOf(string sName, int iFloor, RogueLikeMode.Room.BossEncounters enBoss, params RogueLikeMode.Room.BossEncounters[] aenMet)
        {
            Assert.True(host.EnterArcadia(sName));
            Assert.True(host.WalkIntoArcadiasGate());
            host.Run(g =>
            {
                GameSessionData.RogueLikeSession xRun = g.xGameSessionData.xRogueLikeSession;
                xRun.iCurrentFloor = iFloor - 1;
                xRun.lenEncounteredBosses.AddRange(aenMet);
                g._Level_PrepareSwitchAuto(LevelBlueprint.GetBlueprint(Level.ZoneEnum.RogueLike_NewFloor), 3, Level.ZoneEnum.RogueLike_NewFloor);
                return 0;
            });
            Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || g.xGameSessionData.xRogueLikeSession.iCurrentFloor == iFloor
                && g.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.RogueLike_TestMoset && g.xLevelMaster.xZoningHelper.iZoningStateProgress == 0, 3000));
            host.Run(g =>
            {
                g.xLocalPlayer.xEntity.xBaseStats.iBaseMaxHP = g.xLocalPlayer.xEntity.xBaseStats.iHP = 100000;
                RogueLikeMode.Floor xFloor = g.xGameSessionData.xRogueLikeSession.xCurrentFloor;
                g.xGameSessionData.xRogueLikeSession.xCurrentRoom = xFloor.lxRooms.First(r => r.enRoomType != RogueLikeMode.Room.RoomTypes.Boss
                    && new[] { r.xNorth, r.xEast, r.xSouth, r.xWest }.Any(n => n != null && n.enBossEncounter == enBoss));
                return 0;
            });
            Assert.True(ArcadeFloorTests.IntoTheBossRoom(host));
        }
    }
}
