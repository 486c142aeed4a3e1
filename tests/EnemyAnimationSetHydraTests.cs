using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SoG;
using Xunit;

namespace Game.Tests
{
    /// <summary> A boss that threw or stood still without its animation set. </summary>
    [Collection("game")]
    public class EnemyAnimationSetHydraTests
    {
        private readonly GameHost host;

        public EnemyAnimationSetHydraTests(GameFixture fixture)
        {
            host = fixture.Host;
        }

        /// <summary>
        /// The season hydras of arcade floor 6 (their room started as the arcade's boss practice starts it) rise, and a head's
        /// headbutt takes the player's HP; a head lying stunned after one, its health set to 1, falls to a sword swing and its
        /// room's bagman counts it dead.
        /// </summary>
        [Fact]
        public void TheSeasonHydrasHurtThePlayerAndAHeadFalls()
        {
            try
            {
                Assert.True(host.EnterArcadia("Hydra"));
                host.Run(g =>
                {
                    ArcadeModeArenaMenu.StartChallenge(RogueLikeMode.Room.BossEncounters.SeasonHydras, new Dictionary<byte, PlayerView>());
                    return 0;
                });
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || g.xLevelMaster.xZoningHelper.iZoningStateProgress == 0
                    && g.xEntityMaster.lxActiveEnemies.Count(e => e.xBehaviour is Behaviours.SeasonHydraAI) == 3, 3000));
                host.Run(g =>
                {
                    // Set-up: the walls its collision map (absent here) gives the room, which stop a headbutt (layer 5).
                    foreach (Rectangle rec in new[] { new Rectangle(0, 335, 640, 80), new Rectangle(0, 0, 40, 400), new Rectangle(600, 0, 40, 400) })
                        g.xCollisionMaster.RegisterStaticCollider(new BoxCollider(rec) { ibitLayers = Utility.CreateIntMask(5) });
                    g.xLocalPlayer.xEntity.xBaseStats.iBaseMaxHP = g.xLocalPlayer.xEntity.xBaseStats.iHP = 100000;
                    return 0;
                });
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || g.xLocalPlayer.xEntity.xBaseStats.iHP < 100000, 3000),
                    host.Run(g => string.Join("; ", g.xEntityMaster.lxActiveEnemies.Select(e => e.enType + " " + e.xTransform.v2Pos + " " + ((Behaviours.SeasonHydraAI)e.xBehaviour).enCurrentAction)) + "; player " + g.xLocalPlayer.xEntity.xTransform.v2Pos));
                Assert.Null(host.Run(g => GameHost.Fatal(g)));

                Enemy xHead = null;
                Assert.True(host.FramesUntil(g => (xHead = g.xEntityMaster.lxActiveEnemies.FirstOrDefault(e => e.xBehaviour is Behaviours.SeasonHydraAI xAI
                    && xAI.enCurrentAction == Behaviours.SeasonHydraAI.Action.AttackToStun)) != null, 3000));
                host.Frames(30);
                host.Run(g =>
                {
                    xHead.xBaseStats.iHP = 1;
                    g.xLocalPlayer.xEntity.xTransform.v2Pos = xHead.xTransform.v2Pos + new Vector2(0, 26);
                    return 0;
                });
                host.Press(Keys.Up);
                host.Press(Keys.Z);
                Assert.True(host.FramesUntil(g => xHead.bDefeated, 30));
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || xHead.bToBeDestroyed, 300));
                Assert.Null(host.Run(g => GameHost.Fatal(g)));
                Assert.Equal(1, host.Run(g => g._EntityMaster_GetBagmanOfType<Bagmen.SeasonHydraBagman>().GetDeadHeads()));
            }
            finally
            {
                host.QuitToMainMenu();
            }
        }
    }
}
