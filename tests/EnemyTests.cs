/*
 * Drives the running game through a shared host to check enemies end to end: an arcade room's
 * enemies hurting the player, a boar's death, a Lood leaving on its timer or dropping its ball,
 * and season mages attacking again and again. Each test starts a session, changes game state
 * inside host.Run callbacks, then advances frames until a condition holds or a frame limit runs
 * out. Each quits to the main menu in its finally block, so the next test on the same host starts
 * from the menu.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SoG;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Every class in the "game" collection shares one GameFixture, and xUnit runs them one after
    /// another, so all of them drive the same game host.
    /// </summary>
    [Collection("game")]
    public class EnemyTests
    {
        private readonly GameHost host;

        public EnemyTests(GameFixture fixture)
        {
            host = fixture.Host;
        }

        [Fact]
        public void AnEnemyOfAnArcadeRoomComesAtThePlayerAndHurtsIt()
        {
            try
            {
                // There is no StartStoryGame here: entering the arcade is inside the try, so a
                // failed entry still quits to the menu.
                Assert.True(host.EnterArcadia("Arcade"));
                Assert.True(host.WalkIntoArcadiasGate());
                host.Frames(30);

                // The player steps into the exit of a neighbouring normal room of floor 1; the room's own code sends its enemies.
                host.Run(g =>
                {
                    RogueLikeMode.Room xRoom = g.xGameSessionData.xRogueLikeSession.xCurrentRoom;
                    // This picks the first zoning field whose neighbouring room (north, east or
                    // south by zone, otherwise west) is Normal; First throws if no exit leads to
                    // one.
                    Level.ZoningField xExit = g.xLevelMaster.xCurrentLevel.lxZoningFields.First(f =>
                        (f.enZoneToLoad == Level.ZoneEnum.RogueLike_ZoneNorth ? xRoom.xNorth : f.enZoneToLoad == Level.ZoneEnum.RogueLike_ZoneEast ? xRoom.xEast
                        : f.enZoneToLoad == Level.ZoneEnum.RogueLike_ZoneSouth ? xRoom.xSouth : xRoom.xWest).enRoomType == RogueLikeMode.Room.RoomTypes.Normal);
                    // Setting the position at the centre of the exit's leader bounds puts the
                    // player inside the zoning field at once, without walking there.
                    g.xLocalPlayer.xEntity.xTransform.v2Pos = new Vector2(xExit.recAreaLeaderBounds.Center.X, xExit.recAreaLeaderBounds.Center.Y);
                    return 0;
                });
                // The wait ends only once the new room is Normal, zoning has settled back to 0 and
                // at least one enemy is active.
                Assert.True(host.FramesUntil(g => g.xGameSessionData.xRogueLikeSession.xCurrentRoom.enRoomType == RogueLikeMode.Room.RoomTypes.Normal && g.xLevelMaster.xZoningHelper.iZoningStateProgress == 0 && g.xEntityMaster.lxActiveEnemies.Count > 0, 3000));

                // HP is read after arrival, so only damage taken in the new room counts; any drop
                // within 1200 frames passes.
                int iHP = host.Run(g => g.xLocalPlayer.xEntity.xBaseStats.iHP);
                Assert.True(host.FramesUntil(g => g.xLocalPlayer.xEntity.xBaseStats.iHP < iHP, 1200));
            }
            finally
            {
                host.QuitToMainMenu();
            }
            Assert.Equal(StateMaster.GameStates.MainMenu, host.Run(g => g.xStateMaster.enGameState));
        }

        [Fact]
        public void ABoarKilledByTheSwordEndsItsDeathAndIsRemoved()
        {
            Assert.True(host.StartStoryGame());
            try
            {
                host.Run(g => { g._Item_Equipped(ItemCodex.ItemTypes._OneHanded_WoodenSword, Equipment.EquipSlot.Weapon, g.xLocalPlayer, false); return 0; });
                host.Frames(10);
                // Facing right aims the swing at the boar, which is placed 18 to the player's
                // right.
                host.Press(Keys.Right);
                Enemy xBoar = host.Run(g => g._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Boar, g.xLocalPlayer.xEntity.xTransform.v2Pos + new Vector2(18, 0)));
                // With 1 HP left, a single sword hit defeats it.
                host.Run(g => xBoar.xBaseStats.iHP = 1);
                host.Press(Keys.Z);
                Assert.True(host.FramesUntil(g => xBoar.bDefeated, 30));
                // Read on the first frame bDefeated holds: the boar must already be in an
                // animation from 32 to 35.
                Assert.True(host.Run(g => xBoar.xRenderComponent.iActiveAnimation >= 32 && xBoar.xRenderComponent.iActiveAnimation <= 35));
                // Removal within 120 frames shows the death ran to its end.
                Assert.True(host.FramesUntil(g => !g.xEntityMaster.lxActiveEnemies.Contains(xBoar), 120));
            }
            finally
            {
                host.QuitToMainMenu();
            }
            Assert.Equal(StateMaster.GameStates.MainMenu, host.Run(g => g.xStateMaster.enGameState));
        }

        [Fact]
        public void ALoodWarnsAndLeavesAtItsTimeOrDropsItsBallWhenFelled()
        {
            Assert.True(host.StartStoryGame());
            try
            {
                // A Lood left alone warns 60 ticks before its 300 (103: it faces no right) and leaves
                // (111), rising out of sight and gone.
                Enemy xLood = host.Run(g => g._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Lood_Gold, g.xLocalPlayer.xEntity.xTransform.v2Pos + new Vector2(0, -80)));
                // The warning falls at tick 240 (60 before 300), so a limit of 260 leaves 20
                // frames of slack.
                Assert.True(host.FramesUntil(g => xLood.xRenderComponent.iActiveAnimation == 103, 260));
                // Leaving comes about 60 frames after the warning; 80 frames allows 20 frames of
                // slack.
                Assert.True(host.FramesUntil(g => xLood.xRenderComponent.iActiveAnimation == 111, 80));
                Assert.True(host.FramesUntil(g => !g.xEntityMaster.lxActiveEnemies.Contains(xLood), 120));
                // This is read after removal: the render offset must have risen more than 300
                // above the Lood.
                Assert.True(host.Run(g => xLood.xRenderComponent.v2OffsetRenderPos.Y < -300));

                // One felled by the sword drops its Lood ball.
                host.Run(g => { g._Item_Equipped(ItemCodex.ItemTypes._OneHanded_WoodenSword, Equipment.EquipSlot.Weapon, g.xLocalPlayer, false); return 0; });
                host.Frames(10);
                host.Press(Keys.Right);
                xLood = host.Run(g => g._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Lood_Gold, g.xLocalPlayer.xEntity.xTransform.v2Pos + new Vector2(18, 0)));
                host.Run(g => xLood.xBaseStats.iHP = 1);
                host.Press(Keys.Z);
                // With 1 HP, a single swing removes it within 30 frames.
                Assert.True(host.FramesUntil(g => !g.xEntityMaster.lxActiveEnemies.Contains(xLood), 30));
                Assert.True(host.Run(g => g.xEntityMaster.dixDynamicEnvironment.Values.OfType<LoodBall>().Any()));
            }
            finally
            {
                host.QuitToMainMenu();
            }
            Assert.Equal(StateMaster.GameStates.MainMenu, host.Run(g => g.xStateMaster.enGameState));
        }

        /// <summary>
        /// A season mage of each kind beside the player in a story game circles it, then shoots (an attack animation, 4 to 11),
        /// and after its cooldown shoots again: each decision sets the mage's frame countdown to the next one, which its update
        /// counts down.
        /// </summary>
        [Fact]
        public void EachSeasonMageShootsAtThePlayerAgainAndAgain()
        {
            Assert.True(host.StartStoryGame());
            try
            {
                host.Run(g => g.xLocalPlayer.xEntity.xBaseStats.iBaseMaxHP = g.xLocalPlayer.xEntity.xBaseStats.iHP = 100000);
                // Mages are placed 90 below the player at x offsets -100, 0 and 100, in the order
                // Autumn, Summer, Winter, matching the indexes used below.
                Enemy[] axMages = host.Run(g => new[] { EnemyCodex.EnemyTypes.SeasonMage_Autumn, EnemyCodex.EnemyTypes.SeasonMage_Summer, EnemyCodex.EnemyTypes.SeasonMage_Winter }
                    .Select((en, i) => g._EntityMaster_AddEnemy(en, g.xLocalPlayer.xEntity.xTransform.v2Pos + new Vector2(-100 + 100 * i, 90))).ToArray());
                // Per mage: attacks begun (an attack animation after a frame of another one).
                int[] aiAttacks = new int[3];
                // Holds the previous frame's state, so a held attack animation counts once.
                bool[] abWasAttacking = new bool[3];
                Assert.True(host.FramesUntil(g =>
                {
                    for (int i = 0; i < 3; i++)
                    {
                        // A mage in animation 6 for ten frames counts as one attack; leaving 4 to
                        // 11 and coming back counts as the next.
                        bool bAttacking = axMages[i].xRenderComponent.iActiveAnimation >= 4 && axMages[i].xRenderComponent.iActiveAnimation <= 11;
                        if (bAttacking && !abWasAttacking[i])
                            aiAttacks[i]++;
                        abWasAttacking[i] = bAttacking;
                    }
                    // The wait ends once each of the three mages has begun at least two attacks;
                    // the message lists the counts if it times out.
                    return GameHost.Fatal(g) != null || aiAttacks.All(n => n >= 2);
                }, 2000), "attacks: " + string.Join(", ", aiAttacks));
                Assert.Null(host.Run(g => GameHost.Fatal(g)));
            }
            finally
            {
                host.QuitToMainMenu();
            }
            Assert.Equal(StateMaster.GameStates.MainMenu, host.Run(g => g.xStateMaster.enGameState));
        }
    }
}
