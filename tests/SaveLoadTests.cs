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
        public void StoryWorldSavedByTheAutoSaveComesBackThroughCharacterSelect()
        {
            Assert.True(host.StartStoryGame(1, "World"));
            host.Run(() =>
            {
                Game1 g = host.Game;
                g.xGameSessionData.henActiveFlags.Add(FlagCodex.FlagID._MainStory_PumpkinWoods_ElitesDiscovered);
                Quests.Quest xQuest = Quests.QuestCodex.GetQuestInstance(Quests.QuestCodex.QuestID._MainQuest_FirstVillage_FindApples);
                g.xLocalPlayer.xJournalInfo.xQuestLog.AddQuest(xQuest);
                g.xHUD.xTrackedQuest = xQuest;
                g._Saving_DoTheAutoSaveBoom();
                g._State_QuitSession();
            });
            Assert.DoesNotContain(FlagCodex.FlagID._MainStory_PumpkinWoods_ElitesDiscovered, host.Run(g => g.xGameSessionData.henActiveFlags));

            Assert.True(host.StartStoryGame(1, null));
            Assert.Contains(FlagCodex.FlagID._MainStory_PumpkinWoods_ElitesDiscovered, host.Run(g => g.xGameSessionData.henActiveFlags));
            Assert.Equal(Quests.QuestCodex.QuestID._MainQuest_FirstVillage_FindApples, host.Run(g => g.xHUD.xTrackedQuest?.enQuestID));

            host.Run(() =>
            {
                Game1 g = host.Game;
                g._State_QuitSession();
                g._Saving_DeleteCharacterFile(1);
                g._Saving_DeleteWorldFile(1);
            });
            Assert.Equal(StateMaster.GameStates.MainMenu, host.Run(g => g.xStateMaster.enGameState));
        }
    }
}
