using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SoG;
using Xunit;

namespace Game.Tests
{
    [Collection("game")]
    public class CombatTests
    {
        private readonly GameHost host;

        public CombatTests(GameFixture fixture)
        {
            host = fixture.Host;
        }

        /// <summary>
        /// Fireball (quick slot 1, C), Ice Spikes (slot 2, A) and Earth Spike (slot 3, S), learnt as
        /// the skills page leaves them, each cast by holding its key and letting go toward a slime
        /// ahead: each hurts it.
        /// </summary>
        [Fact]
        public void AFireballAnIceSpikesAndAnEarthSpikeCastHurtASlime()
        {
            Assert.True(host.StartStoryGame());
            try
            {
                SpellCodex.SpellTypes[] aenSpells = { SpellCodex.SpellTypes._Magic_Fire_Fireball, SpellCodex.SpellTypes._Magic_Ice_IceSpikes, SpellCodex.SpellTypes._Magic_Earth_EarthSpike };
                Equipment.EquipSlot[] aenSlots = { Equipment.EquipSlot.QuickSlot1, Equipment.EquipSlot.QuickSlot2, Equipment.EquipSlot.QuickSlot3 };
                Keys[] aenKeys = { Keys.C, Keys.A, Keys.S };
                host.Run(g =>
                {
                    for (int i = 0; i < aenSpells.Length; i++)
                    {
                        g.xLocalPlayer.xViewStats.SetSkillLevel(aenSpells[i], 1);
                        g._Spell_Equipped(aenSpells[i], aenSlots[i], g.xLocalPlayer);
                    }
                    return 0;
                });
                Assert.True(host.HoldUntil(Keys.Right, g => g.xLocalPlayer.xEntity.byAnimationDirection == 1, 30));
                for (int i = 0; i < aenKeys.Length; i++)
                {
                    // Earth Spike strikes where its mark stands, 20 ahead of the player.
                    Enemy xSlime = host.Run(g => g._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.GreenSlime, g.xLocalPlayer.xEntity.xTransform.v2Pos + new Vector2(i == 2 ? 22 : 50, 0)));
                    host.Run(g => xSlime.xBaseStats.iHP = 1000);
                    host.Hold(aenKeys[i], 30);
                    Assert.True(host.FramesUntil(g => xSlime.xBaseStats.iHP < 1000, 90), aenSpells[i] + " did not hurt the slime");
                    host.Run(g => { g._Enemy_TakeDamage(xSlime, 99999, 0, new AttackPhase(g.xLocalPlayer.xEntity)); return 0; });
                    host.Frames(60);
                }
            }
            finally
            {
                host.QuitToMainMenu();
            }
            Assert.Equal(StateMaster.GameStates.MainMenu, host.Run(g => g.xStateMaster.enGameState));
        }

        /// <summary>
        /// Insult to Injury at level 1 adds its 10% to a melee skill's hit on a chilled (slowed) slime and
        /// nothing on a slime that is not. Called directly: in a hit the bonus hides inside the 0-10% random
        /// extra and the crit roll.
        /// </summary>
        [Fact]
        public void InsultToInjuryAddsItsBonusAgainstAChilledSlime()
        {
            Assert.True(host.StartStoryGame());
            try
            {
                Enemy xSlime = host.Run(g => g._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.GreenSlime, g.xLocalPlayer.xEntity.xTransform.v2Pos + new Vector2(80, 0)));
                host.Run(g => { g.xLocalPlayer.xViewStats.SetSkillLevel(SpellCodex.SpellTypes._Talent_InsultToInjury, 1); return 0; });
                Assert.Equal(100, host.Run(g => AttackStats.ApplyPhysicalBonusDamage(g.xLocalPlayer, xSlime.xBaseStats, 100)));
                host.Run(g => { xSlime.xBaseStats.AddStatusEffect(BaseStats.StatusEffectSource.Chilled, 600); return 0; });
                Assert.Equal(110, host.Run(g => AttackStats.ApplyPhysicalBonusDamage(g.xLocalPlayer, xSlime.xBaseStats, 100)));
            }
            finally
            {
                host.QuitToMainMenu();
            }
            Assert.Equal(StateMaster.GameStates.MainMenu, host.Run(g => g.xStateMaster.enGameState));
        }

        /// <summary>
        /// A slime within its strike distance of the player but 14 off its line does not strike
        /// the air: it comes onto the line and its strike takes the player's HP.
        /// </summary>
        [Fact]
        public void ASlimeBesideThePlayerOffItsLineReachesIt()
        {
            Assert.True(host.StartStoryGame());
            try
            {
                int iHP = host.Run(g => g.xLocalPlayer.xEntity.xBaseStats.iHP);
                host.Run(g => g._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.GreenSlime, g.xLocalPlayer.xEntity.xTransform.v2Pos + new Vector2(-24, 14)));
                Assert.True(host.FramesUntil(g => g.xLocalPlayer.xEntity.xBaseStats.iHP < iHP, 600));
            }
            finally
            {
                host.QuitToMainMenu();
            }
            Assert.Equal(StateMaster.GameStates.MainMenu, host.Run(g => g.xStateMaster.enGameState));
        }

        /// <summary>
        /// The Halloweed, floor 1's boss, beside the player: once it comes up and bites (animation
        /// 14 or 15, facing the player), the bite takes the player's HP.
        /// </summary>
        [Fact]
        public void TheHalloweedsBiteTakesThePlayersHP()
        {
            Assert.True(host.StartStoryGame());
            try
            {
                Enemy xWeed = host.Run(g => g._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Halloweed, g.xLocalPlayer.xEntity.xTransform.v2Pos + new Vector2(30, 0)));
                Assert.True(host.FramesUntil(g => xWeed.xRenderComponent.iActiveAnimation == 14 || xWeed.xRenderComponent.iActiveAnimation == 15, 1200));
                int iHP = host.Run(g => g.xLocalPlayer.xEntity.xBaseStats.iHP);
                Assert.True(host.FramesUntil(g => g.xLocalPlayer.xEntity.xBaseStats.iHP < iHP, 60));
            }
            finally
            {
                host.QuitToMainMenu();
            }
            Assert.Equal(StateMaster.GameStates.MainMenu, host.Run(g => g.xStateMaster.enGameState));
        }
    }
}
