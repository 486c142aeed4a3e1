using SoG;
using Xunit;

namespace Game.Tests
{
    [Collection("game")]
    public class HudTests
    {
        private readonly GameHost host;

        public HudTests(GameFixture fixture)
        {
            host = fixture.Host;
        }

        /// <summary> The HUD draws the quick slot bar each frame in play; a spell slot keeps what its last draw found. </summary>
        [Fact]
        public void InPlayTheHudDrawsASpellInTheQuickSlotBar()
        {
            try
            {
                Assert.True(host.StartStoryGame());
                host.Run(g => { g._Spell_Equipped(SpellCodex.SpellTypes._Magic_Fire_Fireball, Equipment.EquipSlot.QuickSlot1, g.xLocalPlayer); return 0; });
                host.Frames(2);
                Assert.Equal(ISpellActivation.PrereqConditionsMet.Eligible, host.Run(g => ((Equipment.SpellSlot)g.xLocalPlayer.xEquipment.xQuickSlot1).enPrereqMetLastFrame));
            }
            finally
            {
                host.QuitToMainMenu();
            }
            Assert.Equal(StateMaster.GameStates.MainMenu, host.Run(g => g.xStateMaster.enGameState));
        }
    }
}
