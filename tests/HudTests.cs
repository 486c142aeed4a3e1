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
            host.Run(() =>
            {
                Game1 g = host.Game;
                g.xStateMaster.enGameMode = StateMaster.GameModes.Story;
                GlobalData.MainMenu xMenu = g.xGlobalData.xMainMenuData;
                xMenu.enCharSelectReason = GlobalData.MainMenu.CharSelectReason.SinglePlayer;
                xMenu.iCurrentCharSelectPage = 0;
                xMenu.iSelectedChar = 0;
                g.xGameSessionData.iSaveSlot = 0;
                xMenu.xCreationDisplay = xMenu.lxCharacterDisplay[0];
                g.xTextInputMaster.lxActiveInputs["EnterName"] = new TextInput(15) { sInput = "Hero" };
                g._Menu_CreateCurrentCharacter("Hero");
                g._Menu_CharacterSelect_Selected();
            });
            try
            {
                Assert.True(host.FramesUntil(g => g.xStateMaster.enGameState == StateMaster.GameStates.InGame && g.xLevelMaster.bLevelLoaded, 3000));
                host.Run(g => { g._Spell_Equipped(SpellCodex.SpellTypes._Magic_Fire_Fireball, Equipment.EquipSlot.QuickSlot1, g.xLocalPlayer); return 0; });
                host.Frames(2);
                Assert.Equal(ISpellActivation.PrereqConditionsMet.Eligible, host.Run(g => ((Equipment.SpellSlot)g.xLocalPlayer.xEquipment.xQuickSlot1).enPrereqMetLastFrame));
            }
            finally
            {
                host.Run(() => host.Game._State_QuitSession());
                host.Frames(2);
            }
            Assert.Equal(StateMaster.GameStates.MainMenu, host.Run(g => g.xStateMaster.enGameState));
        }
    }
}
