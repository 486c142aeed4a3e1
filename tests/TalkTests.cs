/*
 * Drives the running game into Arcadia and checks three ways talk starts: z beside the Bishop,
 * stepping onto a sign that holds a dialogue ID, and stepping onto a build plate whose popup takes
 * over input. Each test enters through EnterArcadia and moves the player by setting its transform.
 * It then presses or holds keys frame by frame, and the two dialogue tests end in
 * BlankNamedDialogueEndsOnZ. Every test returns to the main menu in its finally block.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SoG;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Tests of the game collection share one fixture host and do not run in parallel, so each must
    /// leave the game on the main menu for the next.
    /// </summary>
    [Collection("game")]
    public class TalkTests
    {
        private readonly GameHost host;

        public TalkTests(GameFixture fixture)
        {
            host = fixture.Host;
        }

        /// <summary> From the main menu into Arcadia, past any arrival cutscene and the pause after it in which NPCs are not talked to. </summary>
        private bool EnterArcadia()
        {
            bool bIn = host.EnterArcadia("Talker");
            host.Frames(30);
            // False if the entry fails or the wait runs out; the wait ends only once no cutscene
            // runs and the shared NPC interaction cooldown is back at 0.
            return bIn && host.FramesUntil(g => !g.xCutsceneMaster.bInCutscene && NPC.GlobalNPCInteractionCooldown == 0, 3000);
        }

        /// <summary> The open dialogue is a named one of one blank line (not the shared empty dialogue), the player does not walk while it is open, and z ends it. </summary>
        private void BlankNamedDialogueEndsOnZ()
        {
            // Comparing with DialogueSystem.xEmptyDialogue separates a dialogue found by its name
            // from the shared empty one.
            Assert.True(host.Run(g => g.xDialogueSystem.bInDialogue && g.xDialogueSystem.xCurrentDialogue != DialogueSystem.xEmptyDialogue));
            Assert.True(host.Run(g => g.xDialogueSystem.xCurrentDialogue.lxDialogueLines.Count == 1 && g.xDialogueSystem.xCurrentLine.sUnparsedFullLine == ""));
            Vector2 v2Pos = host.Run(g => g.xLocalPlayer.xEntity.xTransform.v2Pos);
            // Holding Down for 20 frames and finding the position unchanged shows that movement is
            // held while the dialogue is open.
            host.Hold(Keys.Down, 20);
            Assert.Equal(v2Pos, host.Run(g => g.xLocalPlayer.xEntity.xTransform.v2Pos));
            host.Press(Keys.Z);
            Assert.True(host.FramesUntil(g => !g.xDialogueSystem.bInDialogue, 60));
        }

        [Fact]
        public void ZNextToArcadiasBishopOpensHisShopInsteadOfASwingAndItsTalkEntryHisDialogueWhichZEnds()
        {
            try
            {
                Assert.True(EnterArcadia());
                host.Run(g =>
                {
                    // First throws if Arcadia has no Halloween_Bishop, which fails the test.
                    NPC xBishop = g.dixNPCList.Values.First(x => x.enType == NPCCodex.NPCTypes.Halloween_Bishop);
                    g.xLocalPlayer.xEntity.xTransform.SetBoth(xBishop.xTransform.v2Pos + new Vector2(0, 20));
                    return 0;
                });
                // Two frames pass so the game sees the new position before z is pressed.
                host.Frames(2);
                host.Press(Keys.Z);
                // The player's animation must lie outside 100 to 107, the range this test treats
                // as a swing.
                Assert.False(host.Run(g => Utility.IsWithinRange(g.xLocalPlayer.xEntity.xRenderComponent.iActiveAnimation, 100, 107)));
                // He offers his services first (ArcadiaServiceTests); the talk entry, last, opens his dialogue.
                Assert.True(host.FramesUntil(g => g.xShopMenu.bInMenu && g.xShopMenu.iOpenCloseCounter == 0, 120));
                // The talk entry is last, so Up moves the selection to index 3 before z opens the
                // dialogue.
                host.Press(Keys.Up);
                Assert.Equal(3, host.Run(g => g.xShopMenu.iPreMenuSelection));
                host.Press(Keys.Z);
                Assert.True(host.FramesUntil(g => !g.xShopMenu.bInMenu && g.xDialogueSystem.bInDialogue, 120));
                BlankNamedDialogueEndsOnZ();
            }
            finally
            {
                host.QuitToMainMenu();
            }
        }

        [Fact]
        public void SteppingOnArcadiasMuffinSignOpensItsNamedDialogueBlankAndZEndsIt()
        {
            // The default dialogue source must exist before entering, or the sign would have no
            // dialogue to open.
            Assert.True(host.Run(g => g.xDialogueGod_Default != null));
            try
            {
                Assert.True(EnterArcadia());
                // First throws if no sign carries the dialogue ID Muffin_AwayNotice01.
                DialogueInteractionTrigger xSign = host.Run(g => g.xEntityMaster.dixDynamicEnvironment.Values.OfType<DialogueInteractionTrigger>().First(x => x.sDialogueID == "Muffin_AwayNotice01"));
                host.Run(g => { g.xLocalPlayer.xEntity.xTransform.SetBoth(xSign.xTransform.v2Pos + new Vector2(0, 25)); return 0; });
                host.Frames(2);
                // Standing 25 units below the sign does not start it; walking up onto it does,
                // within 120 frames.
                Assert.False(host.Run(g => g.xDialogueSystem.bInDialogue));
                Assert.True(host.HoldUntil(Keys.Up, g => g.xDialogueSystem.bInDialogue, 120));
                BlankNamedDialogueEndsOnZ();
            }
            finally
            {
                host.QuitToMainMenu();
            }
        }

        [Fact]
        public void ABuildSignPlateOffersItsBuildingWhenSteppedOnAndAgainOnlyAfterSteppingOff()
        {
            // Offered means the popup watcher holds the stolen input; built means the FaeTree flag
            // is active in the world data.
            Func<Game1, bool> bOffered = g => g.xStolenInput is Watchers.BuildInArcadiaPopupWatcher;
            Func<Game1, bool> bBuilt = g => g.xGlobalData.WorldRelevantData.henActiveFlags.Contains(FlagCodex.FlagID._Roguelike_Improvement_FaeTree);
            try
            {
                Assert.True(EnterArcadia());
                FlagInteractionTrigger xSign = host.Run(g => g.xEntityMaster.dixDynamicEnvironment.Values.OfType<FlagInteractionTrigger>().First(x => x.enFlagID == FlagCodex.FlagID._Roguelike_Improvement_FaeTree));
                // Starts 20 units above the plate's interaction collider, off it, so only walking
                // down onto it can offer the building.
                Vector2 v2Above = host.Run(g => xSign.colInteractCollider.WorldPosition + new Vector2(0, -20));
                host.Run(g => { g.xLocalPlayer.xEntity.xTransform.SetBoth(v2Above); return 0; });
                host.Frames(2);
                Assert.False(host.Run(bOffered));

                Assert.True(host.HoldUntil(Keys.Down, bOffered, 120));
                Assert.False(host.Run(bBuilt));
                // z on the popup's first choice (decline) closes it; standing on does not offer it again.
                host.Frames(20);
                host.Press(Keys.Z);
                Assert.True(host.FramesUntil(g => g.xStolenInput == null, 60));
                host.Frames(30);
                // After declining, 30 frames standing on the plate must not bring the popup back.
                Assert.False(host.Run(bOffered));
                Assert.False(host.Run(bBuilt));

                // Walks up until within 5 units of the start point, off the plate, then down
                // again; this second step-on must offer it anew.
                Assert.True(host.HoldUntil(Keys.Up, g => g.xLocalPlayer.xEntity.xTransform.v2Pos.Y < v2Above.Y + 5, 120));
                Assert.True(host.HoldUntil(Keys.Down, bOffered, 120));
                host.Frames(20);
                host.Press(Keys.Z);
                // Declines again so no popup holds input when the test quits.
                Assert.True(host.FramesUntil(g => g.xStolenInput == null, 60));
            }
            finally
            {
                host.QuitToMainMenu();
            }
        }
    }
}
