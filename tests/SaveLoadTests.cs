/*
 * Saves and loads are driven through host.Run, which runs the code on the game's own thread. The
 * three tests check a manual save to a slot, the world flags and tracked quest kept by the
 * autosave, and that the arcade file's stored values stay out of a story character. All tests
 * share one game through the "game" collection, so each deletes the slot files and backups it made
 * and checks that the game is back at the main menu for the next test.
 */
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework.Input;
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
                // Four level-up bonuses; the load below expects level 5 from them.
                for (int i = 0; i < 4; i++)
                    g._Player_ApplyLvUpBonus(xView);
                xView.xInventory.SetMoney(1234);
                xView.xInventory.AddItem(ItemCodex.ItemTypes._Misc_Branch, 3);
                xView.xInventory.AddItem(ItemCodex.ItemTypes._Bow_WoodenBow, 1);
                xView.xInventory.AddItem(ItemCodex.ItemTypes._Bow_Arrows, 40);
                // Written to slot 2 before the second new game, so the load further down can only
                // get these values from the file.
                g._Saving_SaveCharacterToFile(2);

                g._Menu_StartNewGame();
                xView.sNetworkNickname = "Other";
            });
            // Checks that the new game really dropped the three branches; without it, the later
            // asserts could pass on leftover state.
            Assert.Equal(0, host.Run(g => g.xLocalPlayer.xInventory.GetAmount(ItemCodex.ItemTypes._Misc_Branch)));

            // On failure, the game's own error text is shown as the message.
            Assert.True(host.Run(g => g._GameLoading_LoadLocalCharacter(2)), host.Run(g => g.sSaveAndLoadErrorMessage));
            Assert.Equal("Savey", host.Run(g => g.xLocalPlayer.sNetworkNickname));
            Assert.Equal(5, host.Run(g => (int)g.xLocalPlayer.xViewStats.iLevel));
            Assert.Equal(1234, host.Run(g => g.xLocalPlayer.xInventory.GetMoney()));
            Assert.Equal(3, host.Run(g => g.xLocalPlayer.xInventory.GetAmount(ItemCodex.ItemTypes._Misc_Branch)));
            Assert.Equal(40, host.Run(g => g.xLocalPlayer.xInventory.GetAmount(ItemCodex.ItemTypes._Bow_Arrows)));

            // Deletes slot 2 so later tests find it empty.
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

            // A null name loads the existing slot-1 character rather than making a new one.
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

        /// <summary>
        /// Each start of the game loads the arcade file before the character page, and that load puts the arcade's lumber
        /// count ("lmb") among the local player's stored values. A story character saved by Save and Quit loads after it
        /// from character select with its name, money, sword, items and only its own stored values, and so again after
        /// the next start (the autosave on its arrival wrote no "lmb" into its file).
        /// </summary>
        [Fact]
        public void AStoryCharacterLoadsWithItsOwnValuesAfterTheStartsArcadeFileLoad()
        {
            // The arcade file's bytes and the in-memory arcade data are kept here, so the finally
            // block can put both back.
            string sAppData = host.Run(g => g.sAppData);
            byte[] abyArcade = File.ReadAllBytes(Path.Combine(sAppData, "arcademode.sav"));
            GlobalData.RogueLikePersistentData xArcade = host.Run(g => g.xGlobalData.xLocalRoguelikeData);
            // An arcade file holding lumber, written by the game's own save code.
            host.Run(() =>
            {
                host.Game.xLocalPlayer.dsfArbitraryPersistentCharacterValues["lmb"] = 12;
                host.Game._Saving_SaveRogueToFile();
            });
            Assert.True(host.StartStoryGame(3, "Lumby"));
            try
            {
                host.Run(() =>
                {
                    PlayerView xView = host.Game.xLocalPlayer;
                    xView.xInventory.SetMoney(777);
                    host.Game._Item_Equipped(ItemCodex.ItemTypes._OneHanded_WoodenSword, Equipment.EquipSlot.Weapon, xView, false);
                    xView.xInventory.AddItem(ItemCodex.ItemTypes._Misc_Branch, 3);
                    xView.dsfArbitraryPersistentCharacterValues["tpsc"] = 300;
                });
                // Save and Quit.
                host.PressSaveAndQuit();
                Assert.True(host.FramesUntil(g => g.xStateMaster.enGameState == StateMaster.GameStates.MainMenu, 200));

                // The second round loads the file as the first round's autosave on arrival rewrote
                // it.
                for (int iStart = 0; iStart < 2; iStart++)
                {
                    // The start's arcade file load, into the fresh local player that a quit leaves.
                    host.Run(g => { g.xGlobalData.xLocalRoguelikeData = new GlobalData.RogueLikePersistentData(); return g._Loading_LoadRogueFile("arcademode.sav"); });
                    Assert.Equal(12f, host.Run(g => g.xLocalPlayer.dsfArbitraryPersistentCharacterValues["lmb"]));
                    Assert.True(host.StartStoryGame(3, null));
                    Assert.Equal("Lumby", host.Run(g => g.xLocalPlayer.sNetworkNickname));
                    Assert.Equal(777, host.Run(g => g.xLocalPlayer.xInventory.GetMoney()));
                    Assert.Equal(ItemCodex.ItemTypes._OneHanded_WoodenSword, host.Run(g => g.xLocalPlayer.xEquipment.xWeapon?.enItemType));
                    Assert.Equal(3, host.Run(g => g.xLocalPlayer.xInventory.GetAmount(ItemCodex.ItemTypes._Misc_Branch)));
                    // The values are copied on the game thread, then compared by content as a
                    // snapshot.
                    Assert.Equal(new Dictionary<string, float> { ["tpsc"] = 300 }, host.Run(g => new Dictionary<string, float>(g.xLocalPlayer.dsfArbitraryPersistentCharacterValues)));
                    host.QuitToMainMenu();
                }
            }
            finally
            {
                // Restores the slot, the arcade data and the arcade file even when an assert
                // failed; the Backups folder may be absent.
                host.QuitToMainMenu();
                host.Run(g => { g._Saving_DeleteCharacterFile(3); g._Saving_DeleteWorldFile(3); g.xGlobalData.xLocalRoguelikeData = xArcade; return 0; });
                File.WriteAllBytes(Path.Combine(sAppData, "arcademode.sav"), abyArcade);
                if (Directory.Exists(Path.Combine(sAppData, "Backups")))
                    foreach (string sDir in Directory.GetDirectories(Path.Combine(sAppData, "Backups"), "Lumby_*"))
                        Directory.Delete(sDir, true);
            }
            Assert.Equal(StateMaster.GameStates.MainMenu, host.Run(g => g.xStateMaster.enGameState));
        }
    }
}
