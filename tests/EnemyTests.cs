using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SoG;
using Xunit;

namespace Game.Tests
{
    [Collection("game")]
    public class EnemyTests
    {
        private readonly GameHost host;

        public EnemyTests(GameFixture fixture)
        {
            host = fixture.Host;
        }

        private void QuitToMenu()
        {
            host.Run(() => host.Game._State_QuitSession());
            host.Frames(5);
        }

        /// <summary> Waits for the menu to settle on the page, then presses Action there with the given entry selected. </summary>
        private void PressOn(GlobalData.MainMenu.MenuLevel enPage, Action<Game1> select, Action<Game1> page)
        {
            Assert.True(host.FramesUntil(g => g.xGlobalData.xMainMenuData.enMenuLevel == enPage && g.xGlobalData.xMainMenuData.enTargetMenuLevel == GlobalData.MainMenu.MenuLevel.Null, 200));
            host.Run(() =>
            {
                select(host.Game);
                host.Game.xInput_Menu.Action.bPressed = true;
                page(host.Game);
                host.Game.xInput_Menu.Action.bPressed = false;
            });
        }

        [Fact]
        public void AnEnemyOfAnArcadeRoomComesAtThePlayerAndHurtsIt()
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
            try
            {
                Assert.True(host.FramesUntil(g => g.xStateMaster.enGameState == StateMaster.GameStates.InGame && g.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.RogueLike_NewArcadia && g.xLevelMaster.xZoningHelper.iZoningStateProgress == 0, 3000));
                host.Frames(60);
                host.Run(g => { g._EntityMaster_GetBagmanOfType<Bagmen.ArcadiaBagman>().InitiateRun(); return 0; });
                Assert.True(host.FramesUntil(g => g.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.RogueLike_TestMoset && g.xLevelMaster.xZoningHelper.iZoningStateProgress == 0, 100000));
                host.Frames(30);

                // The player steps into the exit of a neighbouring normal room of floor 1; the room's own code sends its enemies.
                host.Run(g =>
                {
                    RogueLikeMode.Room xRoom = g.xGameSessionData.xRogueLikeSession.xCurrentRoom;
                    Level.ZoningField xExit = g.xLevelMaster.xCurrentLevel.lxZoningFields.First(f =>
                        (f.enZoneToLoad == Level.ZoneEnum.RogueLike_ZoneNorth ? xRoom.xNorth : f.enZoneToLoad == Level.ZoneEnum.RogueLike_ZoneEast ? xRoom.xEast
                        : f.enZoneToLoad == Level.ZoneEnum.RogueLike_ZoneSouth ? xRoom.xSouth : xRoom.xWest).enRoomType == RogueLikeMode.Room.RoomTypes.Normal);
                    g.xLocalPlayer.xEntity.xTransform.v2Pos = new Vector2(xExit.recAreaLeaderBounds.Center.X, xExit.recAreaLeaderBounds.Center.Y);
                    return 0;
                });
                Assert.True(host.FramesUntil(g => g.xGameSessionData.xRogueLikeSession.xCurrentRoom.enRoomType == RogueLikeMode.Room.RoomTypes.Normal && g.xLevelMaster.xZoningHelper.iZoningStateProgress == 0 && g.xEntityMaster.lxActiveEnemies.Count > 0, 3000));

                int iHP = host.Run(g => g.xLocalPlayer.xEntity.xBaseStats.iHP);
                Assert.True(host.FramesUntil(g => g.xLocalPlayer.xEntity.xBaseStats.iHP < iHP, 1200));
            }
            finally
            {
                QuitToMenu();
            }
            Assert.Equal(StateMaster.GameStates.MainMenu, host.Run(g => g.xStateMaster.enGameState));
        }

        [Fact]
        public void ABoarKilledByTheSwordEndsItsDeathAndIsRemoved()
        {
            Assert.True(host.StartStoryGame());
            try
            {
                host.Run(g => { g._Item_Equipped(ItemCodex.ItemTypes._OneHanded_WoodenSword, Equipment.EquipSlot.Weapon, g.xLocalPlayer, false); return 0; });
                host.Frames(10);
                host.Press(Keys.Right);
                Enemy xBoar = host.Run(g => g._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Boar, g.xLocalPlayer.xEntity.xTransform.v2Pos + new Vector2(18, 0)));
                host.Run(g => xBoar.xBaseStats.iHP = 1);
                host.Press(Keys.Z);
                Assert.True(host.FramesUntil(g => xBoar.bDefeated, 30));
                Assert.True(host.Run(g => xBoar.xRenderComponent.iActiveAnimation >= 32 && xBoar.xRenderComponent.iActiveAnimation <= 35));
                Assert.True(host.FramesUntil(g => !g.xEntityMaster.lxActiveEnemies.Contains(xBoar), 120));
            }
            finally
            {
                QuitToMenu();
            }
            Assert.Equal(StateMaster.GameStates.MainMenu, host.Run(g => g.xStateMaster.enGameState));
        }
    }
}
