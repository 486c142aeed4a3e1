using System.IO;
using System.Linq;
using Microsoft.Xna.Framework.Input;
using SoG;
using Xunit;

namespace Game.Tests
{
    [Collection("game")]
    public class ArcadeQuestLoadTests
    {
        private readonly GameHost host;

        public ArcadeQuestLoadTests(GameFixture fixture)
        {
            host = fixture.Host;
        }

        private string SavePath => Path.Combine(host.Run(g => g.sAppData), "arcademode.sav");

        /// <summary>
        /// A quest started in Arcadia (the game's own StartQuest event) and saved by Save and Quit comes back when arcade mode
        /// loads the save from the menu: the quest is in the log and the start goes on to give the transferable items, each once.
        /// </summary>
        [Fact]
        public void AnArcadeSaveWithAnActiveQuestLoadsWithTheQuest()
        {
            if (File.Exists(SavePath))
                File.Copy(SavePath, SavePath + ".quest", true);
            try
            {
                Assert.True(host.EnterArcadia("Questy"));
                Assert.True(host.FramesUntil(g => g._State_PlayerHasControl() && g.xStolenInput == null && !g.xCutsceneMaster.bInCutscene, 3000));
                // Set-up: a transferable item owned, and a quest started by its event in a blank dialogue, as the game's own
                // quest givers outside a dialogue do (GetQuestAndEnterPopup); Z closes its notice once the notice's guard is over. The
                // event run outside a dialogue left the notice and its 90-frame guard, which only a dialogue counts down, to
                // hold up the next test's first dialogue.
                host.Run(g =>
                {
                    g.xGlobalData.xLocalRoguelikeData.lenAquiredTransferrableItems.Add(ItemCodex.ItemTypes._Hat_BoarHat);
                    g._Dialogue_EnterWorldDialogue("", false, "");
                    g._Dialogue_ParseEvent("StartQuest _RogueLikeQuest_FindCarpenterHammer");
                    return 0;
                });
                Assert.True(host.FramesUntil(g => g.xDialogueSystem.iSkipDelayGuard == 0, 300));
                host.Press(Keys.Z);
                Assert.True(host.FramesUntil(g => !g.xDialogueSystem.bInDialogue, 300));
                Assert.Null(host.Run(g => g.xDialogueSystem.xPopUpRenderComponent));

                // Save and Quit.
                host.PressSaveAndQuit();
                Assert.True(host.FramesUntil(g => g.xStateMaster.enGameState == StateMaster.GameStates.MainMenu, 200));

                // A warm load: the start thread's graphics work (its text plates, after it cleared bInPreGameThread) waits
                // 300 frames, before its starter kit and kept items; the level's first spawn must still come after them.
                int iHeld = 0;
                host.HoldGraphicsWork = g => g.xGlobalData.xMainMenuData.bLockInput && !g.xGlobalData.xMainMenuData.bInPreGameThread && g.xGlobalData.xMainMenuData.pWaitForPlayerLoad == null && iHeld++ < 300;
                Assert.True(host.EnterArcadia("Questy"), host.Run(g => "fatal error: " + GameHost.Fatal(g)));
                host.Frames(300);
                Assert.Equal(new[] { Quests.QuestCodex.QuestID._RogueLikeQuest_FindCarpenterHammer }, host.Run(g => g.xLocalPlayer.xJournalInfo.xQuestLog.lxActiveQuests.Select(q => q.enQuestID).ToArray()));
                Assert.Equal(1, host.Run(g => g.xLocalPlayer.xInventory.GetAmount(ItemCodex.ItemTypes._Hat_BoarHat)));
            }
            finally
            {
                host.HoldGraphicsWork = null;
                host.QuitToMainMenu();
                File.Delete(SavePath);
                if (File.Exists(SavePath + ".quest"))
                    File.Move(SavePath + ".quest", SavePath);
            }
            Assert.Equal(StateMaster.GameStates.MainMenu, host.Run(g => g.xStateMaster.enGameState));
        }

        /// <summary>
        /// The second arcade start in one process offers on its name page the first start's name, which Save and Quit wrote
        /// into the arcade file (a new file, or one with another name, offered the file's name as loaded before), and Return
        /// takes it straight into Arcadia.
        /// </summary>
        [Fact]
        public void TheSecondArcadeStartOffersTheNameThatTheSaveWrote()
        {
            byte[] abyArcade = File.ReadAllBytes(SavePath);
            try
            {
                Assert.True(host.EnterArcadia("Ada"));
                Assert.True(host.FramesUntil(g => g._State_PlayerHasControl() && g.xStolenInput == null && !g.xCutsceneMaster.bInCutscene, 3000));
                // Save and Quit.
                host.PressSaveAndQuit();
                Assert.True(host.FramesUntil(g => g.xStateMaster.enGameState == StateMaster.GameStates.MainMenu, 200));

                // Arcade again (Single, Random), by keys to the name page.
                host.OpenArcadeNamePage();
                Assert.Equal("Ada", host.Run(g => g.xTextInputMaster.lxActiveInputs["EnterName"].sInput));
                host.Press(Keys.Enter);
                Assert.True(host.ArrivedIn(Level.ZoneEnum.RogueLike_NewArcadia, 3000));
                Assert.Equal("Ada", host.Run(g => g.xLocalPlayer.sNetworkNickname));
            }
            finally
            {
                host.QuitToMainMenu();
                File.WriteAllBytes(SavePath, abyArcade);
            }
            Assert.Equal(StateMaster.GameStates.MainMenu, host.Run(g => g.xStateMaster.enGameState));
        }

        /// <summary>
        /// An arcade file with saved gold (860), the carpenter's lumber count (7) and the 7 lumber in its furniture box, loaded as
        /// the game's start loads it: an arcade start by keys puts the money at the saved gold, keeps the count, and the arrival in
        /// Arcadia takes the lumber out of the box (its bagman's first update, a frame after the player has control).
        /// </summary>
        [Fact]
        public void AnArcadeStartHasTheSavedGoldAsMoneyAndTheFilesLumber()
        {
            byte[] abyArcade = File.ReadAllBytes(SavePath);
            GlobalData.RogueLikePersistentData xArcade = host.Run(g => g.xGlobalData.xLocalRoguelikeData);
            // The start's arcade file load, into a new data and the fresh local player at the menu.
            bool LoadArcadeFile() => host.Run(g => { g.xGlobalData.xLocalRoguelikeData = new GlobalData.RogueLikePersistentData(); return g._Loading_LoadRogueFile("arcademode.sav"); });
            try
            {
                // Set-up: the file written by the game's own save code, with the lumber in the box as a save leaves it.
                Assert.True(LoadArcadeFile());
                host.Run(g =>
                {
                    g.xGlobalData.xLocalRoguelikeData.iSavedGold = 860;
                    g.xGlobalData.xLocalRoguelikeData.bFurnitureInBox = true;
                    g.xGlobalData.xLocalRoguelikeData.deniOwnedFurniture[ItemCodex.ItemTypes._KeyItem_Lumber] = 7;
                    g.xLocalPlayer.dsfArbitraryPersistentCharacterValues["lmb"] = 7;
                    g._Saving_SaveRogueToFile();
                    return g.xLocalPlayer.dsfArbitraryPersistentCharacterValues.Remove("lmb");
                });
                Assert.True(LoadArcadeFile());

                Assert.True(host.EnterArcadia("Lumby"), host.Run(g => "fatal error: " + GameHost.Fatal(g)));
                Assert.True(host.FramesUntil(g => g._State_PlayerHasControl() && g.xStolenInput == null && !g.xCutsceneMaster.bInCutscene && !g.xGlobalData.xLocalRoguelikeData.bFurnitureInBox, 3000));
                Assert.Equal(860, host.Run(g => g.xLocalPlayer.xInventory.GetMoney()));
                Assert.Equal(7f, host.Run(g => g.xLocalPlayer.GetPersistentValue("lmb")));
                Assert.Equal(7, host.Run(g => g.xLocalPlayer.xInventory.GetAmount(ItemCodex.ItemTypes._KeyItem_Lumber)));
            }
            finally
            {
                host.QuitToMainMenu();
                File.WriteAllBytes(SavePath, abyArcade);
                host.Run(g => { g.xGlobalData.xLocalRoguelikeData = xArcade; return g.xLocalPlayer.dsfArbitraryPersistentCharacterValues.Remove("lmb"); });
            }
            Assert.Equal(StateMaster.GameStates.MainMenu, host.Run(g => g.xStateMaster.enGameState));
        }
    }
}
