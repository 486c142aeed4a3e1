using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SoG;
using Xunit;

namespace Game.Tests
{
    /// <summary> A boss that stood still without its animation set. </summary>
    [Collection("game")]
    public class EnemyAnimationSetTempleTests
    {
        private readonly GameHost host;

        public EnemyAnimationSetTempleTests(GameFixture fixture)
        {
            host = fixture.Host;
        }

        /// <summary>
        /// The temple guardian's refight in the story arena (picked as the challenge menu picks it, as set-up): it glides to
        /// a spot and throws its first fans (its side fans, callback 2 of animation 1), which take the player's HP and end
        /// back in its idle; its health set to 1 and the player set below it facing up, a swing fells it (lying broken in 110) and the
        /// refight ends.
        /// </summary>
        [Fact]
        public void TheTempleGuardiansFansHitThePlayerAndItFalls()
        {
            Assert.True(host.StartStoryGame());
            try
            {
                host.Run(g =>
                {
                    g._Item_Equipped(ItemCodex.ItemTypes._OneHanded_WoodenSword, Equipment.EquipSlot.Weapon, g.xLocalPlayer, false);
                    g.xLocalPlayer.xEntity.dsfArbitraryTemporaryValues["ArenaEncounter"] = (float)(int)EnemyCodex.EnemyTypes.TimeTemple_TempleGuardianBoss;
                    g.xLocalPlayer.xEntity.dsfArbitraryTemporaryValues["ArenaScaling"] = 0f;
                    g._Level_PrepareSwitch(LevelBlueprint.GetBlueprint(Level.ZoneEnum.ArenaBossRefightBaseLevel), 0, 0, -1, Level.ZoneEnum.None, false);
                    return 0;
                });
                Assert.True(host.ArrivedIn(Level.ZoneEnum.ArenaBossRefightBaseLevel, 3000));
                Enemy xGuardian = host.Run(g =>
                {
                    g.xLocalPlayer.xEntity.xBaseStats.iBaseMaxHP = g.xLocalPlayer.xEntity.xBaseStats.iHP = 100000;
                    return g.xEntityMaster.lxActiveEnemies.First(e => e.xBehaviour is Behaviours.TempleGuardianAI);
                });
                Vector2 v2Start = host.Run(g => xGuardian.xTransform.v2Pos);
                // Its first fans: it throws them in animation 1 and is back in its idle (0) once they are out.
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || xGuardian.xRenderComponent.iActiveAnimation == 1, 900));
                Assert.NotEqual(v2Start, host.Run(g => xGuardian.xTransform.v2Pos));
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || g.xLocalPlayer.xEntity.xBaseStats.iHP < 100000, 900));
                Assert.Null(host.Run(g => GameHost.Fatal(g)));
                host.Press(Keys.Up);
                // Back standing, not gliding, its shield (raised by its specials) down, and the player no longer pushed by the fans'
                // hits (a push left over carries the player away from the spot it is set to, and the swing misses).
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || (xGuardian.xRenderComponent.iActiveAnimation == 0 && !xGuardian.xBaseStats.bDamageIneffective
                    && (xGuardian.xBehaviour as Behaviours.TempleGuardianAI).enCurrentAction == Behaviours.TempleGuardianAI.Action.Chillin
                    && (xGuardian.xBehaviour as Behaviours.TempleGuardianAI).v2CurrentTarget == Vector2.Zero && g.xLocalPlayer.xEntity.xTransform.v2SmoothPush == Vector2.Zero), 3000));
                host.Run(g =>
                {
                    xGuardian.xBaseStats.iHP = 1;
                    g.xLocalPlayer.xEntity.xTransform.v2Pos = xGuardian.xTransform.v2Pos + new Vector2(0, 14);
                    return 0;
                });
                host.Press(Keys.Z);
                Assert.True(host.FramesUntil(g => xGuardian.bDefeated, 30));
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || xGuardian.xRenderComponent.iActiveAnimation == 110, 120));
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || g._EntityMaster_GetBagmanOfType<Bagmen.BossRefightBagman>().bFinished, 120));
                Assert.Null(host.Run(g => GameHost.Fatal(g)));
            }
            finally
            {
                host.QuitToMainMenu();
            }
        }

        /// <summary>
        /// The giant worm's refight in the story arena (picked as set-up): its room loads (the toy crates and doll parts
        /// strewn there got no colliders, and loading threw) and the worm strikes the player.
        /// </summary>
        [Fact]
        public void TheGiantWormsRefightLoadsAndTheWormStrikes()
        {
            Assert.True(host.StartStoryGame());
            try
            {
                host.Run(g =>
                {
                    g.xLocalPlayer.xEntity.dsfArbitraryTemporaryValues["ArenaEncounter"] = (float)(int)EnemyCodex.EnemyTypes.TimeTemple_GiantWorm;
                    g.xLocalPlayer.xEntity.dsfArbitraryTemporaryValues["ArenaScaling"] = 0f;
                    g._Level_PrepareSwitch(LevelBlueprint.GetBlueprint(Level.ZoneEnum.ArenaBossRefightBaseLevel), 0, 0, -1, Level.ZoneEnum.None, false);
                    return 0;
                });
                Assert.True(host.ArrivedIn(Level.ZoneEnum.ArenaBossRefightBaseLevel, 3000));
                host.Run(g => g.xLocalPlayer.xEntity.xBaseStats.iBaseMaxHP = g.xLocalPlayer.xEntity.xBaseStats.iHP = 100000);
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || g.xLocalPlayer.xEntity.xBaseStats.iHP < 100000, 1500));
                Assert.Null(host.Run(g => GameHost.Fatal(g)));
            }
            finally
            {
                host.QuitToMainMenu();
            }
        }
    }
}
