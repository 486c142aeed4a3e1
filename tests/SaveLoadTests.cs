using SoG;
using Xunit;

namespace Game.Tests
{
    [Collection("game")]
    public class SaveLoadTests
    {
        private readonly GameHost host;

        public SaveLoadTests(GameFixture fixture)
        {
            host = fixture.Host;
        }

        [Fact]
        public void CharacterRoundTripsThroughItsSaveSlot()
        {
            host.Run(() =>
            {
                Game1 g = host.Game;
                g._Menu_StartNewGame();
                PlayerView xView = g.xLocalPlayer;
                xView.sNetworkNickname = "Savey";
                for (int i = 0; i < 4; i++)
                    g._Player_ApplyLvUpBonus(xView);
                xView.xInventory.SetMoney(1234);
                xView.xInventory.AddItem(ItemCodex.ItemTypes._Misc_Branch, 3);
                g._Saving_SaveCharacterToFile(2);

                g._Menu_StartNewGame();
                xView.sNetworkNickname = "Other";
            });
            Assert.Equal(0, host.Run(g => g.xLocalPlayer.xInventory.GetAmount(ItemCodex.ItemTypes._Misc_Branch)));

            Assert.True(host.Run(g => g._GameLoading_LoadLocalCharacter(2)), host.Run(g => g.sSaveAndLoadErrorMessage));
            Assert.Equal("Savey", host.Run(g => g.xLocalPlayer.sNetworkNickname));
            Assert.Equal(5, host.Run(g => (int)g.xLocalPlayer.xViewStats.iLevel));
            Assert.Equal(1234, host.Run(g => g.xLocalPlayer.xInventory.GetMoney()));
            Assert.Equal(3, host.Run(g => g.xLocalPlayer.xInventory.GetAmount(ItemCodex.ItemTypes._Misc_Branch)));

            host.Run(g => g._Saving_DeleteCharacterFile(2));
            host.Run(g => { g._Menu_StartNewGame(); return 0; });
            Assert.Equal(StateMaster.GameStates.MainMenu, host.Run(g => g.xStateMaster.enGameState));
        }

        [Fact]
        public void ArcadeSaveRoundTrips()
        {
            int iEssence = host.Run(g => g.xGlobalData.xLocalRoguelikeData.iEssence);
            host.Run(() =>
            {
                Game1 g = host.Game;
                g.xGlobalData.xLocalRoguelikeData.iEssence = iEssence + 77;
                g._Saving_SaveRogueToFile("arcademode.sav");
                g.xGlobalData.xLocalRoguelikeData.iEssence = 0;
            });
            Assert.True(host.Run(g => g._Loading_LoadRogueFile("arcademode.sav")));
            Assert.Equal(iEssence + 77, host.Run(g => g.xGlobalData.xLocalRoguelikeData.iEssence));
            host.Run(g => { g.xGlobalData.xLocalRoguelikeData.iEssence = iEssence; g._Saving_SaveRogueToFile("arcademode.sav"); return 0; });
            Assert.Equal(StateMaster.GameStates.MainMenu, host.Run(g => g.xStateMaster.enGameState));
        }
    }
}
