using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SoG;
using Xunit;

namespace Game.Tests
{
    [Collection("game")]
    public class TalkTests
    {
        private readonly GameHost host;

        public TalkTests(GameFixture fixture)
        {
            host = fixture.Host;
        }

        /// <summary> From the main menu, an arcade run with a random character, as ArcadeTests starts it; true once the player stands in Arcadia. </summary>
        private bool EnterArcadia()
        {
            host.Run(() =>
            {
                if (host.Game.xGlobalData.xMainMenuData.enMenuLevel == GlobalData.MainMenu.MenuLevel.PreMenu)
                    host.Game.xGlobalData.xMainMenuData.Transition(GlobalData.MainMenu.MenuLevel.TopMenu);
            });
            Action<GlobalData.MainMenu.MenuLevel, Action<Game1>, Action<Game1>> PressOn = (enPage, select, page) =>
            {
                Assert.True(host.FramesUntil(g => g.xGlobalData.xMainMenuData.enMenuLevel == enPage && g.xGlobalData.xMainMenuData.enTargetMenuLevel == GlobalData.MainMenu.MenuLevel.Null, 200));
                host.Run(() =>
                {
                    select(host.Game);
                    host.Game.xInput_Menu.Action.bPressed = true;
                    page(host.Game);
                    host.Game.xInput_Menu.Action.bPressed = false;
                });
            };
            PressOn(GlobalData.MainMenu.MenuLevel.TopMenu, g => g.xGlobalData.xMainMenuData.iTopMenuSelection = 1, g => g._Menu_TopMenu_Interface());
            PressOn(GlobalData.MainMenu.MenuLevel.SelectMultiOrSingle, g => g.xGlobalData.xMainMenuData.iMultiOrSingleplayerSelection = 0, g => g._Menu_SelectMultiOrSingle_Interface());
            PressOn(GlobalData.MainMenu.MenuLevel.SelectCreateOrRandom, g => g.xGlobalData.xMainMenuData.iCreateOrRandomizeRogueSelection = 1, g => g._Menu_SelectCreateOrRandom_Interface());
            PressOn(GlobalData.MainMenu.MenuLevel.EnterName, g =>
            {
                g.xTextInputMaster.lxActiveInputs["EnterName"].sInput = "Talker";
                g.xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection = 1;
            }, g => g._Menu_EnterName_Interface());
            bool bIn = host.FramesUntil(g => g.xStateMaster.enGameState == StateMaster.GameStates.InGame && g.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.RogueLike_NewArcadia && g.xLevelMaster.xZoningHelper.iZoningStateProgress == 0, 3000);
            host.Frames(30);
            // Past any arrival cutscene and the pause after it in which NPCs are not talked to.
            return bIn && host.FramesUntil(g => !g.xCutsceneMaster.bInCutscene && NPC.GlobalNPCInteractionCooldown == 0, 3000);
        }

        private void QuitToMenu()
        {
            host.Run(() => GameHost.lenKeysDown.Clear());
            host.Run(() => host.Game._State_QuitSession());
            host.Frames(2);
        }

        /// <summary> Holds the key until the condition holds (at most 120 frames). </summary>
        private bool Walk(Keys enKey, Func<Game1, bool> until)
        {
            host.Run(() => GameHost.lenKeysDown.Add(enKey));
            bool b = host.FramesUntil(until, 120);
            host.Run(() => GameHost.lenKeysDown.Remove(enKey));
            return b;
        }

        /// <summary> The open dialogue is a named one of one blank line (not the shared empty dialogue), the player does not walk while it is open, and z ends it. </summary>
        private void BlankNamedDialogueEndsOnZ()
        {
            Assert.True(host.Run(g => g.xDialogueSystem.bInDialogue && g.xDialogueSystem.xCurrentDialogue != DialogueSystem.xEmptyDialogue));
            Assert.True(host.Run(g => g.xDialogueSystem.xCurrentDialogue.lxDialogueLines.Count == 1 && g.xDialogueSystem.xCurrentLine.sUnparsedFullLine == ""));
            Vector2 v2Pos = host.Run(g => g.xLocalPlayer.xEntity.xTransform.v2Pos);
            host.Run(() => GameHost.lenKeysDown.Add(Keys.Down));
            host.Frames(20);
            host.Run(() => GameHost.lenKeysDown.Remove(Keys.Down));
            Assert.Equal(v2Pos, host.Run(g => g.xLocalPlayer.xEntity.xTransform.v2Pos));
            host.Press(Keys.Z);
            Assert.True(host.FramesUntil(g => !g.xDialogueSystem.bInDialogue, 60));
        }

        [Fact]
        public void ZNextToArcadiasBishopOpensItsDialogueInsteadOfASwingAndZEndsIt()
        {
            try
            {
                Assert.True(EnterArcadia());
                host.Run(g =>
                {
                    NPC xBishop = g.dixNPCList.Values.First(x => x.enType == NPCCodex.NPCTypes.Halloween_Bishop);
                    g.xLocalPlayer.xEntity.xTransform.SetBoth(xBishop.xTransform.v2Pos + new Vector2(0, 20));
                    return 0;
                });
                host.Frames(2);
                host.Press(Keys.Z);
                Assert.False(host.Run(g => Utility.IsWithinRange(g.xLocalPlayer.xEntity.xRenderComponent.iActiveAnimation, 100, 107)));
                BlankNamedDialogueEndsOnZ();
            }
            finally
            {
                QuitToMenu();
            }
        }

        [Fact]
        public void SteppingOnArcadiasMuffinSignOpensItsNamedDialogueBlankAndZEndsIt()
        {
            Assert.True(host.Run(g => g.xDialogueGod_Default != null));
            try
            {
                Assert.True(EnterArcadia());
                DialogueInteractionTrigger xSign = host.Run(g => g.xEntityMaster.dixDynamicEnvironment.Values.OfType<DialogueInteractionTrigger>().First(x => x.sDialogueID == "Muffin_AwayNotice01"));
                host.Run(g => { g.xLocalPlayer.xEntity.xTransform.SetBoth(xSign.xTransform.v2Pos + new Vector2(0, 25)); return 0; });
                host.Frames(2);
                Assert.False(host.Run(g => g.xDialogueSystem.bInDialogue));
                Assert.True(Walk(Keys.Up, g => g.xDialogueSystem.bInDialogue));
                BlankNamedDialogueEndsOnZ();
            }
            finally
            {
                QuitToMenu();
            }
        }

        [Fact]
        public void ABuildSignPlateOffersItsBuildingWhenSteppedOnAndAgainOnlyAfterSteppingOff()
        {
            Func<Game1, bool> bOffered = g => g.xStolenInput is Watchers.BuildInArcadiaPopupWatcher;
            Func<Game1, bool> bBuilt = g => g.xGlobalData.WorldRelevantData.henActiveFlags.Contains(FlagCodex.FlagID._Roguelike_Improvement_FaeTree);
            try
            {
                Assert.True(EnterArcadia());
                FlagInteractionTrigger xSign = host.Run(g => g.xEntityMaster.dixDynamicEnvironment.Values.OfType<FlagInteractionTrigger>().First(x => x.enFlagID == FlagCodex.FlagID._Roguelike_Improvement_FaeTree));
                Vector2 v2Above = host.Run(g => xSign.colInteractCollider.WorldPosition + new Vector2(0, -20));
                host.Run(g => { g.xLocalPlayer.xEntity.xTransform.SetBoth(v2Above); return 0; });
                host.Frames(2);
                Assert.False(host.Run(bOffered));

                Assert.True(Walk(Keys.Down, bOffered));
                Assert.False(host.Run(bBuilt));
                // z on the popup's first choice (decline) closes it; standing on does not offer it again.
                host.Frames(20);
                host.Press(Keys.Z);
                Assert.True(host.FramesUntil(g => g.xStolenInput == null, 60));
                host.Frames(30);
                Assert.False(host.Run(bOffered));
                Assert.False(host.Run(bBuilt));

                Assert.True(Walk(Keys.Up, g => g.xLocalPlayer.xEntity.xTransform.v2Pos.Y < v2Above.Y + 5));
                Assert.True(Walk(Keys.Down, bOffered));
                host.Frames(20);
                host.Press(Keys.Z);
                Assert.True(host.FramesUntil(g => g.xStolenInput == null, 60));
            }
            finally
            {
                QuitToMenu();
            }
        }
    }
}
