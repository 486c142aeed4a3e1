using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SoG;
using Xunit;

namespace Game.Tests
{
    [Collection("game")]
    public class ArcadeSecondRunTests
    {
        private readonly GameHost host;

        public ArcadeSecondRunTests(GameFixture fixture)
        {
            host = fixture.Host;
        }

        private bool ArrivedIn(Level.ZoneEnum enZone, int iMax) => host.FramesUntil(g => g.xStateMaster.enGameState == StateMaster.GameStates.InGame
            && g.xStateMaster.enPlayingState == StateMaster.GameplayStates.Playing && g.xLevelMaster.xZoningHelper.iZoningStateProgress == 0 && g.xLevelMaster.xCurrentLevel.enZone == enZone, iMax);

        /// <summary> Arcade, single player, a random hero, by keys into Arcadia, then, with the perk chosen, down through its gate into floor 1. </summary>
        private void StartARun(RogueLikeMode.Perks enPerk = RogueLikeMode.Perks.None)
        {
            Assert.True(host.EnterArcadia("Again"));
            host.Run(g => g.xGlobalData.xLocalRoguelikeData.enPerkSlot01 = enPerk);
            Assert.True(host.WalkIntoArcadiasGate());
        }

        /// <summary> The game-over screen's Z, once it takes keys, back to Arcadia. </summary>
        private void BackToArcadia()
        {
            Assert.True(host.FramesUntil(g => g.xStateMaster.xGameOverControl.iGameOverCounter >= 1000, 3000));
            host.Press(Keys.Z);
            Assert.True(ArrivedIn(Level.ZoneEnum.RogueLike_NewArcadia, 3000));
            host.CloseNewNPCNotices();
        }

        /// <summary> After a death in a run, walking down into Arcadia's gate starts the next run on floor 1 with the chosen perks. </summary>
        [Fact]
        public void AfterADeathTheGateStartsTheNextRunOnFloorOne()
        {
            try
            {
                StartARun(RogueLikeMode.Perks.StartAtLvlTwo);
                host.Run(g => { g._Player_KillPlayer(g.xLocalPlayer); return 0; });
                BackToArcadia();
                Assert.True(host.FramesUntil(g => g._State_PlayerHasControl() && g.xStolenInput == null, 3000));
                // Right of the arrival point, past the Well's build sign that stands on the road after a run.
                host.Run(() => host.Game.xLocalPlayer.xEntity.xTransform.SetBoth(new Vector2(980, 231)));
                Assert.True(host.WalkIntoArcadiasGate());
                Assert.Equal(1, host.Run(g => g.xGameSessionData.xRogueLikeSession.iCurrentFloor));
                Assert.Contains(RogueLikeMode.Perks.StartAtLvlTwo, host.Run(g => g.xLocalPlayer.xViewStats.lenActivatedPerks));
            }
            finally
            {
                // The run's start saved the perk; the arcade save goes back to none for later tests.
                host.Run(g => { g.xGlobalData.xLocalRoguelikeData.enPerkSlot01 = RogueLikeMode.Perks.None; g._Saving_SaveRogueToFile(); return 0; });
                host.QuitToMainMenu();
            }
            Assert.Equal(StateMaster.GameStates.MainMenu, host.Run(g => g.xStateMaster.enGameState));
        }

        /// <summary>
        /// End Run (the in-game menu's System tab, Up from its first entry) ends the run: game over, then Arcadia with the
        /// run over, where the menu's cursor is back on Save and Quit, which quits.
        /// </summary>
        [Fact]
        public void EndRunInTheMenuEndsTheRun()
        {
            try
            {
                StartARun();
                // End Run (the System tab's entry above the first).
                host.PressSaveAndQuit();
                BackToArcadia();
                Assert.False(host.Run(g => g.xGameSessionData.xRogueLikeSession.bInRun));
                Assert.True(host.Run(g => g._EntityMaster_GetBagmanOfType<Bagmen.ArcadiaBagman>().bReturnedViaEndRun));

                host.Press(Keys.Escape);
                host.Press(Keys.Z);
                Assert.Equal(InGameMenu.SystemView.Categories.SaveAndQuit, host.Run(g => g.xInGameMenu.xSystemView.enSelectedCategory));
                host.Press(Keys.Z);
                Assert.True(host.FramesUntil(g => g.xStateMaster.enGameState == StateMaster.GameStates.MainMenu, 200));
            }
            finally
            {
                host.QuitToMainMenu();
            }
            Assert.Equal(StateMaster.GameStates.MainMenu, host.Run(g => g.xStateMaster.enGameState));
        }
    }
}
