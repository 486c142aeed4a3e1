using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SoG;
using Xunit;

namespace Game.Tests
{
    /// <summary> What a new arcade save carries from run to run: the town's intro, the perk slots, the pets in town, the rounds played. </summary>
    [Collection("game")]
    public class ArcadiaProgressTests
    {
        private readonly GameHost host;

        public ArcadiaProgressTests(GameFixture fixture)
        {
            host = fixture.Host;
        }

        private string SavePath => Path.Combine(host.Run(g => g.sAppData), "arcademode.sav");

        /// <summary>
        /// Set-up: the arcade save is put aside and a new one written, as the start-up writes it where there is none (ten empty
        /// high scores); RestoreSave puts the old one back.
        /// </summary>
        private void PutSaveAside()
        {
            if (File.Exists(SavePath))
                File.Move(SavePath, SavePath + ".aside", true);
            host.Run(g =>
            {
                g.xGlobalData.xLocalRoguelikeData = new GlobalData.RogueLikePersistentData();
                for (int i = 0; i < 10; i++)
                    g.xGlobalData.xLocalRoguelikeData.AddHighScore(new GlobalData.RogueLikePersistentData.HighScoreEntry("Empty", 0, 0));
                g._Saving_SaveRogueToFile();
                return 0;
            });
        }

        private void RestoreSave()
        {
            File.Delete(SavePath);
            if (File.Exists(SavePath + ".aside"))
                File.Move(SavePath + ".aside", SavePath);
        }

        private bool ArrivedInArcadia() => host.FramesUntil(g => GameHost.Fatal(g) != null || g.xStateMaster.enPlayingState == StateMaster.GameplayStates.Playing
            && g.xLevelMaster.xZoningHelper.iZoningStateProgress == 0 && g.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.RogueLike_NewArcadia, 3000) && GameHost.Fatal(host.Game) == null;

        private bool WorldAndLocalFlag(Game1 g, FlagCodex.FlagID enFlag) => g.xGlobalData.WorldRelevantData.henActiveFlags.Contains(enFlag) && g.xGlobalData.xLocalRoguelikeData.henActiveFlags.Contains(enFlag);

        private static bool TrunkInTown(Game1 g) => g.dixNPCList.Values.Any(n => n.enType == NPCCodex.NPCTypes.RogueLike_Trunk);

        /// <summary> Set-up: the player stands at v2Pos; z then talks to what is there. True once the shop is open on its pre-menu. </summary>
        private bool TalkAt(Vector2 v2Pos)
        {
            host.Run(g => { g.xLocalPlayer.xEntity.xTransform.SetBoth(v2Pos); return 0; });
            host.Frames(2);
            host.Press(Keys.Z);
            return host.FramesUntil(g => g.xShopMenu.bInMenu && g.xShopMenu.iOpenCloseCounter == 0, 120);
        }

        private bool ShopOn(ShopMenu.ShopType enMenu) => host.FramesUntil(g => g.xShopMenu.enCurrentMenu == enMenu && g.xShopMenu.iOpenCloseCounter == 0, 120);

        /// <summary>
        /// A new save: the first arrival has the Trunk's first visit, the first run's return ends the intro, so that after Save
        /// and Quit the save loads into the built town (its build signs, no Trunk, the score kept). A replay watched in the cinema
        /// and left leaves the next gate run on floor 1 with the equipped perk; after these two runs Rounds Played reads 2.
        /// </summary>
        [Fact]
        public void TheIntroEndsTheReplayLeavesANewSessionAndRoundsAreCounted()
        {
            try
            {
                PutSaveAside();
                Assert.True(host.EnterArcadia("Newcomer"));
                Assert.True(host.Run(TrunkInTown));
                Assert.True(host.FramesUntil(g => WorldAndLocalFlag(g, FlagCodex.FlagID._RogueLike_EnteredArcadiaFirstTime), 600));
                Assert.True(host.WalkIntoArcadiasGate());
                string sReplay = null;
                host.Run(g => { g._Player_KillPlayer(g.xLocalPlayer); return 0; });
                Assert.True(host.FramesUntil(g => g.xStateMaster.xGameOverControl.iGameOverCounter >= 1000, 3000));
                sReplay = host.Run(g => g.xGameSessionData.xRogueLikeSession.xLastRunReplay.sFullPathIfAny);
                host.Press(Keys.Z);
                Assert.True(ArrivedInArcadia());
                Assert.True(host.FramesUntil(g => WorldAndLocalFlag(g, FlagCodex.FlagID._RogueLike_RoguelikePlayerIntroPending), 600));
                Assert.True(host.FramesUntil(g => g._State_PlayerHasControl() && g.xStolenInput == null, 3000));

                // Save and Quit, then Arcade again.
                host.Run(g => g.xGlobalData.xLocalRoguelikeData.iAccumulatedScore = 123);
                host.PressSaveAndQuit();
                Assert.True(host.FramesUntil(g => g.xStateMaster.enGameState == StateMaster.GameStates.MainMenu, 200));
                Assert.True(host.EnterArcadia("Newcomer"));
                host.Frames(30);
                Assert.False(host.Run(TrunkInTown));
                Assert.Equal(123UL, host.Run(g => g.xGlobalData.xLocalRoguelikeData.iAccumulatedScore));
                Assert.Contains(FlagCodex.FlagID._Roguelike_Improvement_Well, host.Run(g => g.xEntityMaster.dixDynamicEnvironment.Values.OfType<FlagInteractionTrigger>().Select(t => t.enFlagID).ToList()));

                // The cinema's receptionist (placed) plays the run's replay from the Recent page; z on its end leaves it.
                Assert.True(host.FramesUntil(g => !g.xCutsceneMaster.bInCutscene && g.xStolenInput == null && NPC.GlobalNPCInteractionCooldown == 0, 3000));
                host.Run(g => g._EntityMaster_AddNPC(NPCCodex.NPCTypes.TaiMing_ReceptionistB, new Vector2(1000, 280)));
                Assert.True(TalkAt(new Vector2(1000, 300)));
                host.Press(Keys.Z);
                Assert.True(ShopOn(ShopMenu.ShopType.Cinema_Recent));
                Assert.Equal(sReplay, host.Run(g => g.xShopMenu.xCinemaMenu.lxGeneral[0].sFullPathToReplay));
                host.Press(Keys.Z);
                Assert.True(host.FramesUntil(g => g.xStolenInput is Watchers.ReplayMenuWatcher, 6000));
                host.Press(Keys.Z);
                Assert.True(ArrivedInArcadia());
                Assert.True(host.FramesUntil(g => g.xShopMenu.bInMenu && g.xShopMenu.iOpenCloseCounter == 0, 120));
                for (int i = 0; i < 5 && host.Run(g => g.xShopMenu.bInMenu); i++)
                {
                    host.Press(Keys.X);
                    host.Frames(20);
                }

                // Set-up: the perk equipped, the player out of the cinema, right of the arrival point.
                host.Run(g => g.xGlobalData.xLocalRoguelikeData.enPerkSlot01 = RogueLikeMode.Perks.StartAtLvlTwo);
                host.Run(() => host.Game.xLocalPlayer.xEntity.xTransform.SetBoth(new Vector2(980, 231)));
                Assert.True(host.WalkIntoArcadiasGate());
                Assert.Equal(1, host.Run(g => g.xGameSessionData.xRogueLikeSession.iCurrentFloor));
                Assert.Contains(RogueLikeMode.Perks.StartAtLvlTwo, host.Run(g => g.xLocalPlayer.xViewStats.lenActivatedPerks));
                Assert.Contains("Rounds Played: 2\n", host.Run(g => g.xShopMenu.xBulletinBoard.GetAllStatsAsString()));
            }
            finally
            {
                host.Run(g =>
                {
                    if (g.xInput_Game.xPlayingReplay != null || g.xGameSessionData.xRogueLikeSession.bInReplay)
                        g._RogueLike_Replays_RestoreSessionFromReplay();
                    g.xStolenInput = null;
                    if (g.xShopMenu.bInMenu)
                        g.xShopMenu.ExitShop();
                    return 0;
                });
                host.QuitToMainMenu();
                RestoreSave();
            }
        }

        /// <summary>
        /// A new save: PerkSlot02 bought on the Bishop's perk page gives a perk bought next two equip slots, and Oak's town page
        /// (the farm built, a red slime owned) puts the slime in town.
        /// </summary>
        [Fact]
        public void ANewSaveHasOnePerkSlotAndRoomForAPetInTown()
        {
            try
            {
                PutSaveAside();
                Assert.True(host.EnterArcadia("Newcomer"));
                host.Frames(30);
                Assert.True(host.FramesUntil(g => !g.xCutsceneMaster.bInCutscene && NPC.GlobalNPCInteractionCooldown == 0, 3000));
                Vector2 v2Bishop = host.Run(g => g.dixNPCList.Values.First(x => x.enType == NPCCodex.NPCTypes.Halloween_Bishop).xTransform.v2Pos);
                Assert.True(TalkAt(v2Bishop + new Vector2(0, 20)));
                host.PressDownUntil(() => host.Game.xShopMenu.iPreMenuSelection, 12);
                host.Press(Keys.Z);
                Assert.True(ShopOn(ShopMenu.ShopType.Perks));
                host.Run(g => g.xGlobalData.xLocalRoguelikeData.iEssence = 1000);
                int iSlot02 = host.Run(g => g.xShopMenu.xPerkMenu.lxActiveViewSet.FindIndex(v => v.enPerk == RogueLikeMode.Perks.PerkSlot02));
                host.PressDownUntil(() => host.Game.xShopMenu.xPerkMenu.iMenuSelection, iSlot02);
                host.Press(Keys.Z);
                host.Press(Keys.Z);
                Assert.Equal(2, host.Run(g => g.xGlobalData.xLocalRoguelikeData.iPerkSlots));

                // The perk above it: bought, it offers both slots; the second is taken.
                Assert.True(host.FramesUntil(g => g.xShopMenu.xPerkMenu.xPopup.iPopupVariant < 0, 30));
                host.Press(Keys.Up);
                RogueLikeMode.Perks enPerk = host.Run(g => g.xShopMenu.xPerkMenu.lxActiveViewSet[g.xShopMenu.xPerkMenu.iMenuSelection].enPerk);
                host.Press(Keys.Z);
                host.Press(Keys.Z);
                Assert.Equal(new[] { InGameMenu.PopupA.Options.Perk_Equip01, InGameMenu.PopupA.Options.Perk_Equip02 }, host.Run(g => g.xShopMenu.xPerkMenu.xPopup.lxOptionsToShow.ToArray()));
                host.Press(Keys.Down);
                host.Press(Keys.Z);
                Assert.Equal(enPerk, host.Run(g => g.xGlobalData.xLocalRoguelikeData.enPerkSlot02));
                host.Run(g => { g.xShopMenu.ExitShop(); return 0; });

                // Set-up: the farm built and a red slime owned, Arcadia loaded again; Oak is presented, then talked to.
                host.Run(g =>
                {
                    g.xGlobalData.WorldRelevantData.henActiveFlags.Add(FlagCodex.FlagID._Roguelike_Improvement_BottomTreesCleared);
                    g.xGlobalData.WorldRelevantData.henActiveFlags.Add(FlagCodex.FlagID._Roguelike_Improvement_Farm);
                    g.xGlobalData.xLocalRoguelikeData.deniPetsOwned[NPCCodex.NPCTypes.Pet_Arcadia_RedSlime] = 1;
                    g._Level_PrepareSwitchAuto(LevelBlueprint.GetBlueprint(Level.ZoneEnum.RogueLike_NewArcadia), 0);
                    return 0;
                });
                Assert.True(host.FramesUntil(g => g.xLevelMaster.xZoningHelper.iZoningStateProgress != 0, 60));
                Assert.True(ArrivedInArcadia());
                for (int i = 0; i < 5 && host.FramesUntil(g => g.xStolenInput is Watchers.NewNPCInArcadiaPopupWatcher xNotice && xNotice.iAppearCounter < 0, 60); i++)
                {
                    host.Press(Keys.Z);
                    host.Frames(15);
                }
                Vector2 v2Oak = host.Run(g => g.dixNPCList.Values.First(x => x.enType == NPCCodex.NPCTypes.Fields_FarmerOak).xTransform.v2Pos);
                Assert.True(TalkAt(v2Oak + new Vector2(0, 22)));
                host.PressDownUntil(() => host.Game.xShopMenu.iPreMenuSelection, 32);
                host.Press(Keys.Z);
                Assert.True(ShopOn(ShopMenu.ShopType.ArcadiaPetSwap));
                host.Press(Keys.Z);
                host.Press(Keys.Right);
                host.Press(Keys.Z);
                Assert.Equal(1, host.Run(g => g.xGlobalData.xLocalRoguelikeData.deniPetsInTown.GetValueOrDefault(NPCCodex.NPCTypes.Pet_Arcadia_RedSlime)));
                Assert.True(host.Run(g => g.dixNPCList.Values.Any(n => n.enType == NPCCodex.NPCTypes.Pet_Arcadia_RedSlime)));
            }
            finally
            {
                host.Run(g => { if (g.xShopMenu.bInMenu) g.xShopMenu.ExitShop(); return 0; });
                host.QuitToMainMenu();
                RestoreSave();
            }
        }
    }
}
