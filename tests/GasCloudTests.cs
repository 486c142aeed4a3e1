using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SoG;
using Xunit;

namespace Game.Tests
{
    /// <summary> Gas clouds that act on the players they touch. </summary>
    [Collection("game")]
    public class GasCloudTests
    {
        private readonly GameHost host;

        public GasCloudTests(GameFixture fixture)
        {
            host = fixture.Host;
        }

        /// <summary> Set-up: the player's HP set to 100000 and the arena reached. </summary>
        private void IntoTheArena()
        {
            host.Run(g =>
            {
                g.xLocalPlayer.xEntity.xBaseStats.iBaseMaxHP = g.xLocalPlayer.xEntity.xBaseStats.iHP = 100000;
                g._Level_PrepareSwitchAuto(LevelBlueprint.GetBlueprint(Level.ZoneEnum.EvergrindArena01), 0);
                return 0;
            });
            Assert.True(host.ArrivedIn(Level.ZoneEnum.EvergrindArena01, 3000));
        }

        /// <summary>
        /// A poison flower placed near the player in a story zone (the arena, reached as set-up) throws its spore balls, whose
        /// clouds, touching the player, mark it poisoned (no fatal error).
        /// </summary>
        [Fact]
        public void APoisonFlowersCloudMarksThePlayerPoisoned()
        {
            Assert.True(host.StartStoryGame());
            try
            {
                IntoTheArena();
                // The flower throws its spores into its home rectangle, which a level gives it: here one around the player.
                host.Run(g =>
                {
                    Vector2 v2Player = g.xLocalPlayer.xEntity.xTransform.v2Pos;
                    Enemy xFlower = g._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.MtBloom_PoisonFlower, v2Player + new Vector2(40, 0));
                    xFlower.xBehaviour.recHomeRectangle = new Rectangle((int)v2Player.X - 20, (int)v2Player.Y - 20, 40, 40);
                    return xFlower;
                });
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || g.xLocalPlayer.xEntity.xBaseStats.deniStatusChangeDuration.ContainsKey(BaseStats.StatusEffectSource.Poison), 900));
                Assert.Null(host.Run(g => GameHost.Fatal(g)));
            }
            finally
            {
                host.QuitToMainMenu();
            }
        }

        /// <summary>
        /// An elite fire shroom placed near the player in the arena (reached as set-up) leaves a cloud where each hop
        /// starts; touching one sets a burn on the player, and his HP runs down. A non-elite one, its hop blocked by the
        /// shield (X, held facing it), reels and leaves a cloud as it reels.
        /// </summary>
        [Fact]
        public void AFireShroomsCloudBurnsThePlayer()
        {
            Assert.True(host.StartStoryGame());
            try
            {
                IntoTheArena();
                host.Run(g =>
                {
                    Enemy xShroom = g._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.MtBloom_FireShroom, g.xLocalPlayer.xEntity.xTransform.v2Pos + new Vector2(70, 0));
                    g._Enemy_MakeElite(xShroom);
                    return xShroom;
                });
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || g.xEntityMaster.dixActiveSpellInstances.Values.OfType<_Spells_BurnInstance>().Any(x => x.xBurningActor == g.xLocalPlayer.xEntity), 1800));
                Assert.Null(host.Run(g => GameHost.Fatal(g)));
                Assert.True(host.Run(g => g.xLocalPlayer.xEntity.xBaseStats.iHP) < 100000);

                host.Run(g => { g._EntityMaster_DestroyAllEnemies(); g._Item_Equipped(ItemCodex.ItemTypes._Shield_WoodenShield, Equipment.EquipSlot.Shield, g.xLocalPlayer, false); return 0; });
                Assert.True(host.FramesUntil(g => !g.xEntityMaster.dixActiveSpellInstances.Values.OfType<_EnemySpells_GasCloud>().Any() && g.xLocalPlayer.xEntity.xBaseStats.iShieldHP == g.xLocalPlayer.xEntity.xBaseStats.iShieldMaxHP, 1000));
                host.Press(Keys.Right);
                host.Run(g => g._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.MtBloom_FireShroom, g.xLocalPlayer.xEntity.xTransform.v2Pos + new Vector2(50, 0)));
                Assert.True(host.HoldUntil(Keys.X, g => g.xEntityMaster.dixActiveSpellInstances.Values.OfType<_EnemySpells_GasCloud>().Any(), 600));
            }
            finally
            {
                host.QuitToMainMenu();
            }
        }

        /// <summary>
        /// In Arcadia (entered by keys; the dojo's Mt Bloom fight brings shrooms there) a plain shroom placed near the player
        /// (HP 100000 as set-up), its hop blocked by the shield (X, held facing it), reels and grows mushrooms around it.
        /// </summary>
        [Fact]
        public void APlainShroomsBlockedHopGrowsMushrooms()
        {
            try
            {
                Assert.True(host.EnterArcadia("Spore"));
                host.Run(g => g.xLocalPlayer.xEntity.xBaseStats.iBaseMaxHP = g.xLocalPlayer.xEntity.xBaseStats.iHP = 100000);
                host.Frames(30);
                host.Press(Keys.Right);
                host.Run(g => g._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.MtBloom_Shroom, g.xLocalPlayer.xEntity.xTransform.v2Pos + new Vector2(50, 0)));
                Assert.True(host.HoldUntil(Keys.X, g => g.xEntityMaster.dixDynamicEnvironment.Values.OfType<BlindingMushroom>().Any(), 600));
            }
            finally
            {
                host.QuitToMainMenu();
            }
        }
    }
}
