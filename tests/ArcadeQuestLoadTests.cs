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

                // Save and Quit (the in-game menu's System tab, left of the first, its entry above the first).
                host.Press(Keys.Escape);
                host.Run(g => g.xInGameMenu.xTopView.enSelectedMainView = InGameMenu.BaseView.Character);
                host.Press(Keys.Left);
                host.Press(Keys.Z);
                host.Run(g => g.xInGameMenu.xSystemView.enSelectedCategory = InGameMenu.SystemView.Categories.OptionsVideo);
                host.Press(Keys.Up);
                host.Press(Keys.Z);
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
    }
}
