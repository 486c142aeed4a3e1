using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SoG;
using Xunit;

namespace Game.Tests
{
    /// <summary> The arcade's worm fight (floor 8's boss encounter, GiantThornWorm) and floor 8's temple guardian. </summary>
    [Collection("game")]
    public class ArcadeMaskBossTests
    {
        private readonly GameHost host;

        public ArcadeMaskBossTests(GameFixture fixture)
        {
            host = fixture.Host;
        }

        /// <summary>
        /// A run's boss room set (by query) to the worm fight, as floor 8 draws it: entering it, the mask boss bagman's
        /// first worm is a giant worm; it acts (leaves its idle) and the fight runs some hundreds of frames with no fatal
        /// error.
        /// </summary>
        [Fact]
        public void TheWormFightsFirstWormIsAGiantWormAndTheFightRuns()
        {
            try
            {
                IntoTheBossRoomAs("Wormy", RogueLikeMode.Room.BossEncounters.GiantThornWorm);
                Bagmen.Arcade_MaskBossBagman xBag = host.Run(g => g._EntityMaster_GetBagmanOfType<Bagmen.Arcade_MaskBossBagman>());
                Assert.Equal(EnemyCodex.EnemyTypes.TimeTemple_GiantWorm, host.Run(g => xBag.xWORM1.enType));
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null
                    || (xBag.xWORM1.xBehaviour as Behaviours.GiantThornWormAI).enCurrentAction != Behaviours.GiantThornWormAI.Action.Chillin, 600));
                host.Frames(300);
                Assert.Null(host.Run(g => GameHost.Fatal(g)));
            }
            finally
            {
                host.QuitToMainMenu();
            }
        }

        /// <summary>
        /// The run's boss room set (by query) to the temple guardian's: it glides to GoTo_Top's spot, by the room's gate box,
        /// and swings its pendulum from there (its next instruction set to the pendulum as set-up); back in its idle, its
        /// health set to 1 and the player set below it facing up, a swing fells it and the room opens.
        /// </summary>
        [Fact]
        public void TheTempleGuardianGlidesToItsTopSpotAndAttacksOn()
        {
            try
            {
                IntoTheBossRoomAs("Guardy", RogueLikeMode.Room.BossEncounters.CursedPriestess);
                Enemy xGuardian = host.Run(g => g.xEntityMaster.lxActiveEnemies.First(e => e.xBehaviour is Behaviours.TempleGuardianAI));
                Behaviours.TempleGuardianAI xAI = xGuardian.xBehaviour as Behaviours.TempleGuardianAI;
                host.Run(g =>
                {
                    xAI.lenUpcomingInstructions.Insert(0, Behaviours.TempleGuardianAI.Instruction.Pendulum);
                    return 0;
                });
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || xAI.enCurrentAction == Behaviours.TempleGuardianAI.Action.PendulumAttack_Startup, 3000));
                Assert.True(host.Run(g => Vector2.Distance(xGuardian.xTransform.v2Pos, new Vector2(319, 113)) < xGuardian.xBaseStats.fMovementSpeed));
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || (xGuardian.xRenderComponent.iActiveAnimation == 0 && !xGuardian.xBaseStats.bDamageIneffective
                    && xAI.enCurrentAction == Behaviours.TempleGuardianAI.Action.Chillin), 3000));
                host.Press(Keys.Up);
                host.Run(g =>
                {
                    xGuardian.xBaseStats.iHP = 1;
                    g.xLocalPlayer.xEntity.xTransform.v2Pos = xGuardian.xTransform.v2Pos + new Vector2(0, 14);
                    return 0;
                });
                host.Press(Keys.Z);
                Assert.True(host.FramesUntil(g => xGuardian.bDefeated, 30));
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || g._EntityMaster_GetBagmanOfType<Bagmen.OpenGatesAtEnemyClear>().bOpened, 600));
                Assert.Null(host.Run(g => GameHost.Fatal(g)));
            }
            finally
            {
                host.QuitToMainMenu();
            }
        }

        /// <summary> Set-up: a run whose boss room is set (by query) to the encounter, the player, strengthened, in that room. </summary>
        private void IntoTheBossRoomAs(string sName, RogueLikeMode.Room.BossEncounters enEncounter)
        {
            Assert.True(host.EnterArcadia(sName));
            Assert.True(host.WalkIntoArcadiasGate());
            host.Frames(30);
            host.Run(g =>
            {
                g.xGameSessionData.xRogueLikeSession.xCurrentFloor.lxRooms.First(r => r.enRoomType == RogueLikeMode.Room.RoomTypes.Boss).enBossEncounter
                    = enEncounter;
                g.xLocalPlayer.xEntity.xBaseStats.iBaseMaxHP = g.xLocalPlayer.xEntity.xBaseStats.iHP = 100000;
                return 0;
            });
            Assert.True(ArcadeFloorTests.IntoTheBossRoom(host));
        }
    }
}
