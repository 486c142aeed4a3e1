using System;
using SoG;
using Xunit;

namespace Game.Tests
{
    [Collection("game")]
    public class ArcadeTests
    {
        private readonly GameHost host;

        public ArcadeTests(GameFixture fixture)
        {
            host = fixture.Host;
        }

        private static object Fatal(Game1 g) => typeof(Game1).GetField("exceptionFatalError", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(g);

        /// <summary> Waits for the menu to settle on the page, then presses Action there with the given entry selected. </summary>
        private void PressOn(GlobalData.MainMenu.MenuLevel enPage, Action<Game1> select, Action<Game1> page)
        {
            Assert.True(host.FramesUntil(g => g.xGlobalData.xMainMenuData.enMenuLevel == enPage && g.xGlobalData.xMainMenuData.enTargetMenuLevel == GlobalData.MainMenu.MenuLevel.Null, 200));
            host.Run(() =>
            {
                Game1 g = host.Game;
                select(g);
                g.xInput_Menu.Action.bPressed = true;
                page(g);
                g.xInput_Menu.Action.bPressed = false;
            });
        }

        /// <summary> Starts an arcade run from the main menu with a random character and waits until the player stands in Arcadia. </summary>
        private void EnterArcadia()
        {
            host.Run(() =>
            {
                if (host.Game.xGlobalData.xMainMenuData.enMenuLevel == GlobalData.MainMenu.MenuLevel.PreMenu)
                    host.Game.xGlobalData.xMainMenuData.Transition(GlobalData.MainMenu.MenuLevel.TopMenu);
            });
            PressOn(GlobalData.MainMenu.MenuLevel.TopMenu, g => g.xGlobalData.xMainMenuData.iTopMenuSelection = 1, g => g._Menu_TopMenu_Interface());
            PressOn(GlobalData.MainMenu.MenuLevel.SelectMultiOrSingle, g => g.xGlobalData.xMainMenuData.iMultiOrSingleplayerSelection = 0, g => g._Menu_SelectMultiOrSingle_Interface());
            PressOn(GlobalData.MainMenu.MenuLevel.SelectCreateOrRandom, g => g.xGlobalData.xMainMenuData.iCreateOrRandomizeRogueSelection = 1, g => g._Menu_SelectCreateOrRandom_Interface());
            PressOn(GlobalData.MainMenu.MenuLevel.EnterName, g =>
            {
                g.xTextInputMaster.lxActiveInputs["EnterName"].sInput = "Arcade";
                g.xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection = 1;
            }, g => g._Menu_EnterName_Interface());

            host.FramesUntil(g => Fatal(g) != null || g.xStateMaster.enGameState == StateMaster.GameStates.InGame && g.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.RogueLike_NewArcadia && g.xLevelMaster.xZoningHelper.iZoningStateProgress == 0, 3000);
        }

        [Fact]
        public void ArcadeRunStartsWithThePlayerInArcadia()
        {
            EnterArcadia();
            host.Frames(60);
            Assert.Null(host.Run(g => Fatal(g)));
            Assert.Equal(StateMaster.GameStates.InGame, host.Run(g => g.xStateMaster.enGameState));
            Assert.Equal(StateMaster.GameModes.RogueLike, host.Run(g => g.xStateMaster.enGameMode));
            Assert.Equal(Level.ZoneEnum.RogueLike_NewArcadia, host.Run(g => g.xLevelMaster.xCurrentLevel.enZone));
            Assert.True(host.Run(g => g.dixPlayers.ContainsValue(g.xLocalPlayer) && g.xLocalPlayer.sNetworkNickname == "Arcade"));

            host.Run(() => host.Game._State_QuitSession());
            host.Frames(5);
            Assert.Null(host.Run(g => Fatal(g)));
            Assert.Equal(StateMaster.GameStates.MainMenu, host.Run(g => g.xStateMaster.enGameState));
        }

        [Fact]
        public void ArcadeRunGoesFromArcadiaIntoTheFirstRoomOfFloorOne()
        {
            EnterArcadia();
            host.Frames(60);
            host.Run(g => { g._EntityMaster_GetBagmanOfType<Bagmen.ArcadiaBagman>().InitiateRun(); return 0; });
            // Every room of a floor loads as the roguelike room layout (its loader names that zone).
            Assert.True(host.FramesUntil(g => Fatal(g) != null || g.xLevelMaster.xZoningHelper.iZoningStateProgress == 0 && g.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.RogueLike_TestMoset, 100000));
            host.Frames(60);
            Assert.Null(host.Run(g => Fatal(g)));
            GameSessionData.RogueLikeSession xSession = host.Game.xGameSessionData.xRogueLikeSession;
            Assert.Equal(1, host.Run(g => xSession.iCurrentFloor));
            Assert.True(host.Run(g => xSession.xCurrentRoom == xSession.xCurrentFloor.lxRooms[0] && !xSession.bJustEnteredNewFloor && !xSession.bJustEnteredRun));
            Assert.True(host.Run(g => g.xLevelMaster.xCurrentLevel.lxZoningFields.Count > 0 && g._EntityMaster_GetBagmanOfType<Bagmen.OpenGatesAtEnemyClear>() != null));
            float fY = host.Run(g => g.xLocalPlayer.xEntity.xTransform.v2Pos.Y);
            for (int i = 0; i < 5; i++)
                host.Press(Microsoft.Xna.Framework.Input.Keys.Up);
            Assert.True(host.Run(g => g.xLocalPlayer.xEntity.xTransform.v2Pos.Y) < fY);

            host.Run(() => host.Game._State_QuitSession());
            host.Frames(5);
            Assert.Null(host.Run(g => Fatal(g)));
            Assert.Equal(StateMaster.GameStates.MainMenu, host.Run(g => g.xStateMaster.enGameState));
        }
    }
}
