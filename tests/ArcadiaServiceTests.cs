using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SoG;
using Xunit;

namespace Game.Tests
{
    [Collection("game")]
    public class ArcadiaServiceTests
    {
        private readonly GameHost host;

        public ArcadiaServiceTests(GameFixture fixture)
        {
            host = fixture.Host;
        }

        /// <summary> Into Arcadia by keys, past the arrival cutscene and the pause in which NPCs are not talked to. </summary>
        private void EnterArcadia()
        {
            Assert.True(host.EnterArcadia("Patron"));
            host.Frames(30);
            Assert.True(host.FramesUntil(g => !g.xCutsceneMaster.bInCutscene && NPC.GlobalNPCInteractionCooldown == 0, 3000));
        }

        /// <summary> Arcadia loaded again (set-up: a building's flag was set), as an arrival does. </summary>
        private void ReloadArcadia()
        {
            host.Run(g => { g._Level_PrepareSwitchAuto(LevelBlueprint.GetBlueprint(Level.ZoneEnum.RogueLike_NewArcadia), 0); return 0; });
            Assert.True(host.FramesUntil(g => g.xLevelMaster.xZoningHelper.iZoningStateProgress != 0, 60));
            Assert.True(host.FramesUntil(g => g.xLevelMaster.xZoningHelper.iZoningStateProgress == 0 && g.xStateMaster.enPlayingState == StateMaster.GameplayStates.Playing, 3000));
            host.Frames(30);
        }

        /// <summary> Set-up: the player stands at v2Pos; z then talks to what is there. True once the shop is open on its pre-menu. </summary>
        private bool TalkAt(Vector2 v2Pos)
        {
            host.Run(g => { g.xLocalPlayer.xEntity.xTransform.SetBoth(v2Pos); return 0; });
            host.Frames(2);
            host.Press(Keys.Z);
            return host.FramesUntil(g => g.xShopMenu.bInMenu && g.xShopMenu.iOpenCloseCounter == 0, 120);
        }

        /// <summary> The shop left open by a test is closed before the quit (the quit leaves it as it is). </summary>
        private void CloseShop()
        {
            host.Run(g => { if (g.xShopMenu.bInMenu) g.xShopMenu.ExitShop(); return 0; });
        }

        /// <summary>
        /// The notices of the new NPCs that a build brings hold the input, one after the other, until z closes each once it
        /// has appeared.
        /// </summary>
        private void CloseNewNPCNotices()
        {
            for (int i = 0; i < 5 && host.FramesUntil(g => g.xStolenInput is Watchers.NewNPCInArcadiaPopupWatcher xNotice && xNotice.iAppearCounter < 0, 60); i++)
            {
                host.Press(Keys.Z);
                host.Frames(15);
            }
            Assert.Null(host.Run(g => g.xStolenInput));
        }

        private bool ShopOn(ShopMenu.ShopType enMenu) => host.FramesUntil(g => g.xShopMenu.enCurrentMenu == enMenu && g.xShopMenu.iOpenCloseCounter == 0, 120);

        /// <summary>
        /// The Bishop's shop offers the perks and his challenges before the talk: a perk bought and equipped on his perk page
        /// is active in the challenge run that his challenge page starts.
        /// </summary>
        [Fact]
        public void TheBishopsPagesGiveAPerkAndStartAChallengeRunWithIt()
        {
            int iEssence = 0;
            try
            {
                EnterArcadia();
                Vector2 v2Bishop = host.Run(g => g.dixNPCList.Values.First(x => x.enType == NPCCodex.NPCTypes.Halloween_Bishop).xTransform.v2Pos);
                Assert.True(TalkAt(v2Bishop + new Vector2(0, 20)));
                Assert.Equal(new List<int> { 12, 13, 27, 41, 3 }, host.Run(g => g.xShopMenu.liEntries.ToList()));

                host.Press(Keys.Z);
                Assert.True(ShopOn(ShopMenu.ShopType.Perks));
                iEssence = host.Run(g => g.xGlobalData.xLocalRoguelikeData.iEssence);
                host.Run(g => g.xGlobalData.xLocalRoguelikeData.iEssence = 1000);
                RogueLikeMode.Perks enPerk = host.Run(g => g.xShopMenu.xPerkMenu.lxActiveViewSet[0].enPerk);
                host.Press(Keys.Z);
                host.Press(Keys.Z);
                host.Press(Keys.Z);
                Assert.Equal(enPerk, host.Run(g => g.xGlobalData.xLocalRoguelikeData.enPerkSlot01));

                // x leaves the page only once the equip popup has faded out.
                Assert.True(host.FramesUntil(g => g.xShopMenu.xPerkMenu.xPopup.iPopupVariant < 0, 30));
                host.Press(Keys.X);
                Assert.True(ShopOn(ShopMenu.ShopType.PreMenu));
                host.Press(Keys.Down);
                host.Press(Keys.Down);
                host.Press(Keys.Z);
                Assert.True(ShopOn(ShopMenu.ShopType.BishopChallengeMenu));
                GameSessionData.RogueLikeSession.BishopRunChallenges enChallenge = host.Run(g => g.xShopMenu.xBishopChallengeMenu.lenAllChallenges[0]);
                host.Press(Keys.Z);
                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || g.xLevelMaster.xZoningHelper.iZoningStateProgress == 0 && g.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.RogueLike_TestMoset, 6000));
                Assert.Null(host.Run(g => GameHost.Fatal(g)));
                Assert.Equal(enChallenge, host.Run(g => g.xGameSessionData.xRogueLikeSession.enBishopChallengeActive));
                Assert.Contains(enPerk, host.Run(g => g.xLocalPlayer.xViewStats.lenActivatedPerks));
            }
            finally
            {
                host.Run(g =>
                {
                    RogueLikeMode.Perks enPerk = g.xGlobalData.xLocalRoguelikeData.enPerkSlot01;
                    g.xGlobalData.xLocalRoguelikeData.lenPerksOwned.Remove(enPerk);
                    g.xGlobalData.xLocalRoguelikeData.enPerkSlot01 = RogueLikeMode.Perks.None;
                    g.xGlobalData.xLocalRoguelikeData.iEssence = iEssence;
                    g._Saving_SaveRogueToFile();
                    return 0;
                });
                CloseShop();
                host.QuitToMainMenu();
            }
            Assert.Equal(StateMaster.GameStates.MainMenu, host.Run(g => g.xStateMaster.enGameState));
        }

        /// <summary>
        /// The candy witch (placed) offers treats and curses; a treat picked on her page goes into a treat slot, lowers the
        /// score multiplier, and the run started next through the gate scores with that multiplier.
        /// </summary>
        [Fact]
        public void TheCandyWitchsTreatIsActiveInTheNextRunWithTheMultiplierChanged()
        {
            try
            {
                EnterArcadia();
                host.Run(g => g._EntityMaster_AddNPC(NPCCodex.NPCTypes.Halloween_CandyWitch, new Vector2(960, 280)));
                Assert.True(TalkAt(new Vector2(960, 300)));
                Assert.Equal(new List<int> { 24, 25, 3 }, host.Run(g => g.xShopMenu.liEntries.ToList()));
                host.Press(Keys.Z);
                Assert.True(ShopOn(ShopMenu.ShopType.TreatMenu));
                RogueLikeMode.TreatsCurses enTreat = host.Run(g => g.xShopMenu.xTreatCurseMenu.lenTreatCursesAvailable[0]);
                host.Press(Keys.Z);
                host.Press(Keys.Z);
                Assert.Contains(enTreat, host.Run(g => CAS.WorldRogueLikeData.GetTreatsAndCursesAsList()));
                float fMultiplier = host.Run(g => CAS.WorldRogueLikeData.fScoreMultiplier);
                Assert.True(fMultiplier < 1f);

                host.Press(Keys.X);
                Assert.True(ShopOn(ShopMenu.ShopType.PreMenu));
                host.Press(Keys.X);
                Assert.True(host.FramesUntil(g => !g.xShopMenu.bInMenu, 120));
                Assert.True(host.WalkIntoArcadiasGate());
                Assert.True(host.Run(g => CAS.WorldRogueLikeData.IsTreatCurseEquipped(enTreat)));
                Assert.Equal(fMultiplier, host.Run(g => g.xGameSessionData.xRogueLikeSession.fScoreMultiplierInRun));
            }
            finally
            {
                host.Run(g =>
                {
                    CAS.WorldRogueLikeData.enCurseTreatSlot01 = CAS.WorldRogueLikeData.enCurseTreatSlot02 = CAS.WorldRogueLikeData.enCurseTreatSlot03 = RogueLikeMode.TreatsCurses.None;
                    g._RogueLike_ChangeScoreMultiplier();
                    g.xGameSessionData.xRogueLikeSession.fScoreMultiplierInRun = 1f;
                    g._Saving_SaveRogueToFile();
                    return 0;
                });
                CloseShop();
                host.QuitToMainMenu();
            }
        }

        /// <summary> In the built arena (flags set up), z at the receptionist opens the arena practice menu. </summary>
        [Fact]
        public void TheArenaReceptionistOpensThePracticeMenu()
        {
            List<FlagCodex.FlagID> lenFlags = new List<FlagCodex.FlagID> { FlagCodex.FlagID._Roguelike_Improvement_RightTreesCleared, FlagCodex.FlagID._Roguelike_Improvement_Arena };
            try
            {
                EnterArcadia();
                host.Run(g => { lenFlags.ForEach(en => g.xGlobalData.WorldRelevantData.henActiveFlags.Add(en)); return 0; });
                ReloadArcadia();
                CloseNewNPCNotices();
                Vector2 v2Receptionist = host.Run(g => g.dixNPCList.Values.First(x => x.enType == NPCCodex.NPCTypes.TaiMing_ReceptionistA).colInteractCollider.WorldPosition);
                host.Run(g => { g.xLocalPlayer.xEntity.xTransform.SetBoth(v2Receptionist + new Vector2(0, 20)); return 0; });
                host.Frames(2);
                host.Press(Keys.Z);
                Assert.True(host.FramesUntil(g => g.xGenericMenu is ArcadeModeArenaMenu && g.xGenericMenu.bInMenu, 60));
                Assert.False(host.Run(g => g.xShopMenu.bInMenu));
            }
            finally
            {
                host.Run(g => { lenFlags.ForEach(en => g.xGlobalData.WorldRelevantData.henActiveFlags.Remove(en)); if (g.xGenericMenu != null) g.xGenericMenu.OnTrueExit(); return 0; });
                CloseShop();
                host.QuitToMainMenu();
            }
        }

        /// <summary>
        /// In the built dojo (flag set up), walking up to the counter stops the player 42 px from Master Ji; z there opens his
        /// shop with the dojo page.
        /// </summary>
        [Fact]
        public void MasterJiIsTalkedToAcrossTheDojosCounterAndOffersTheDojo()
        {
            try
            {
                EnterArcadia();
                host.Run(g => g.xGlobalData.WorldRelevantData.henActiveFlags.Add(FlagCodex.FlagID._Roguelike_Improvement_Dojo));
                ReloadArcadia();
                host.Run(g => { g.xLocalPlayer.xEntity.xTransform.SetBoth(new Vector2(9320, 9230)); return 0; });
                host.Hold(Keys.Up, 90);
                Assert.True(host.Run(g => g.xLocalPlayer.xEntity.xTransform.v2Pos.Y) > 9170);
                host.Press(Keys.Z);
                Assert.True(host.FramesUntil(g => g.xShopMenu.bInMenu && g.xShopMenu.iOpenCloseCounter == 0, 120));
                Assert.Equal(new List<int> { 26, 3 }, host.Run(g => g.xShopMenu.liEntries.ToList()));
                host.Press(Keys.Z);
                Assert.True(ShopOn(ShopMenu.ShopType.DojoMenu));
            }
            finally
            {
                host.Run(g => g.xGlobalData.WorldRelevantData.henActiveFlags.Remove(FlagCodex.FlagID._Roguelike_Improvement_Dojo));
                CloseShop();
                host.QuitToMainMenu();
            }
        }

        /// <summary>
        /// A shield raised just before the hit guards perfectly: the shield takes nothing and the perfect stance starts,
        /// which the dojo's tutorial asks for (a hit once the shield has been up a while wears it: ShieldTests).
        /// </summary>
        [Fact]
        public void AShieldRaisedJustBeforeTheHitGuardsPerfectly()
        {
            List<Keys> lenKeysDown = GameHost.lenKeysDown;
            try
            {
                Assert.True(host.StartStoryGame());
                host.Run(g => { g._Item_Equipped(ItemCodex.ItemTypes._Shield_WoodenShield, Equipment.EquipSlot.Shield, g.xLocalPlayer, false); return 0; });
                Assert.True(host.FramesUntil(g => g.xLocalPlayer.xEntity.xBaseStats.iShieldHP == g.xLocalPlayer.xEntity.xBaseStats.iShieldMaxHP, 1000));
                host.Press(Keys.Down);
                Enemy xSlime = host.Run(g => g._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.GreenSlime, g.xLocalPlayer.xEntity.xTransform.v2Pos + new Vector2(0, 20)));
                BaseStats xStats = host.Run(g => g.xLocalPlayer.xEntity.xBaseStats);
                int iHP = xStats.iHP, iShieldHP = xStats.iShieldHP;

                host.Run(() => lenKeysDown.Add(Keys.X));
                Assert.True(host.FramesUntil(g => xStats.bPerfectGuard, 30));
                host.EnemyStrikes(xSlime);
                Assert.Equal(iShieldHP, host.Run(g => xStats.iShieldHP));
                Assert.Equal(iHP, host.Run(g => xStats.iHP));
                Assert.True(host.Run(g => xStats.bPerfectStance));
            }
            finally
            {
                CloseShop();
                host.QuitToMainMenu();
            }
            Assert.Equal(StateMaster.GameStates.MainMenu, host.Run(g => g.xStateMaster.enGameState));
        }

        /// <summary>
        /// A run started through Arcadia's gate is recorded; its game over writes it to Replays/Recent, the cinema's
        /// receptionist (placed) lists it on the Recent page, and z plays it back from its first floor.
        /// </summary>
        [Fact]
        public void AFinishedRunsReplayIsListedInTheCinemaAndPlays()
        {
            try
            {
                EnterArcadia();
                Assert.True(host.WalkIntoArcadiasGate());
                host.Hold(Keys.Up, 40);
                host.Run(g => { g._Player_KillPlayer(g.xLocalPlayer); return 0; });
                Assert.True(host.FramesUntil(g => g.xStateMaster.xGameOverControl.iGameOverCounter >= 1000, 3000));
                string sPath = host.Run(g => g.xGameSessionData.xRogueLikeSession.xLastRunReplay.sFullPathIfAny);
                Assert.True(System.IO.File.Exists(sPath));
                host.Press(Keys.Z);
                Assert.True(host.FramesUntil(g => g.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.RogueLike_NewArcadia && g.xLevelMaster.xZoningHelper.iZoningStateProgress == 0, 3000));
                host.CloseNewNPCNotices();
                Assert.True(host.FramesUntil(g => g._State_PlayerHasControl() && g.xStolenInput == null && NPC.GlobalNPCInteractionCooldown == 0, 3000));

                host.Run(g => CAS.WorldRogueLikeData.enCurseTreatSlot01 = RogueLikeMode.TreatsCurses.Curse_IceyFloors);
                host.Run(g => g._EntityMaster_AddNPC(NPCCodex.NPCTypes.TaiMing_ReceptionistB, new Vector2(1000, 280)));
                Assert.True(TalkAt(new Vector2(1000, 300)));
                Assert.Equal(new List<int> { 34, 35, 36, 37, 38, 39, 3 }, host.Run(g => g.xShopMenu.liEntries.ToList()));
                host.Press(Keys.Z);
                Assert.True(ShopOn(ShopMenu.ShopType.Cinema_Recent));
                Assert.Equal(sPath, host.Run(g => g.xShopMenu.xCinemaMenu.lxGeneral[0].sFullPathToReplay));
                host.Press(Keys.Z);
                Assert.True(host.FramesUntil(g => g.xInput_Game.xPlayingReplay != null && g.xGameSessionData.xRogueLikeSession.bInReplay, 60));
                Assert.True(host.FramesUntil(g => g.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.RogueLike_TestMoset && g.xLevelMaster.xZoningHelper.iZoningStateProgress == 0, 3000));
                Assert.True(host.FramesUntil(g => g.xStolenInput is Watchers.ReplayMenuWatcher, 6000));
                Assert.Equal(RogueLikeMode.TreatsCurses.None, host.Run(g => CAS.WorldRogueLikeData.enCurseTreatSlot01));

                // z on the replay's end leaves it: back in Arcadia with the player's own session and curse slot.
                host.Press(Keys.Z);
                Assert.True(host.FramesUntil(g => g.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.RogueLike_NewArcadia && g.xLevelMaster.xZoningHelper.iZoningStateProgress == 0, 3000));
                host.Frames(5);
                Assert.True(host.Run(g => g._EntityMaster_GetBagmanOfType<Bagmen.ArcadiaBagman>().bReturnFromReplay));
                Assert.False(host.Run(g => g.xGameSessionData.xRogueLikeSession.bInReplay));
                Assert.Null(host.Run(g => g.xInput_Game.xPlayingReplay));
                Assert.Equal(NetworkHelperInterface.NetworkRole.LocalOnly, host.Run(g => g.xNetworkInfo.enCurrentRole));
                Assert.True(host.Run(g => g.dixPlayers.Count == 1 && g.dixPlayers.Values.First() == g.xLocalPlayer));
                Assert.Equal(RogueLikeMode.TreatsCurses.Curse_IceyFloors, host.Run(g => CAS.WorldRogueLikeData.enCurseTreatSlot01));
                Assert.Null(host.Run(g => GameHost.Fatal(g)));
            }
            finally
            {
                host.Run(g =>
                {
                    if (g.xInput_Game.xPlayingReplay != null || g.xGameSessionData.xRogueLikeSession.bInReplay)
                        g._RogueLike_Replays_RestoreSessionFromReplay();
                    g.xStolenInput = null;
                    CAS.WorldRogueLikeData.enCurseTreatSlot01 = RogueLikeMode.TreatsCurses.None;
                    g._Saving_SaveRogueToFile();
                    return 0;
                });
                CloseShop();
                host.QuitToMainMenu();
            }
        }

        /// <summary>
        /// In the built bank (flags set up), the rich mayor's shop offers the bank's pages: buying essence takes its price from the
        /// saved gold, selling essence gives its price back.
        /// </summary>
        [Fact]
        public void TheRichMayorsBankTakesAndGivesGold()
        {
            List<FlagCodex.FlagID> lenFlags = new List<FlagCodex.FlagID> { FlagCodex.FlagID._Roguelike_Improvement_BottomTreesCleared, FlagCodex.FlagID._Roguelike_Improvement_Bank };
            int iBuy = ShopMenu.BankMenu.BuyPrice, iSell = ShopMenu.BankMenu.SellPrice;
            (int iGold, int iEssence) xBefore = (0, 0);
            try
            {
                EnterArcadia();
                xBefore = host.Run(g => (CAS.LocalRogueLikeData.iSavedGold, CAS.LocalRogueLikeData.iEssence));
                host.Run(g => { lenFlags.ForEach(en => g.xGlobalData.WorldRelevantData.henActiveFlags.Add(en)); CAS.LocalRogueLikeData.iSavedGold = 5000; CAS.LocalRogueLikeData.iEssence = 0; g.xLocalPlayer.xInventory.SetMoney(5000); return 0; });
                ReloadArcadia();
                CloseNewNPCNotices();
                Vector2 v2Mayor = host.Run(g => g.dixNPCList.Values.First(x => x.enType == NPCCodex.NPCTypes.RogueLike_MayorRich).colInteractCollider.WorldPosition);
                // The player is first set in the bank a while before the talk (the view follows him there).
                host.Run(g => { g.xLocalPlayer.xEntity.xTransform.SetBoth(v2Mayor + new Vector2(0, 15)); return 0; });
                host.Frames(60);
                Assert.True(TalkAt(v2Mayor + new Vector2(0, 15)));
                Assert.Equal(new List<int> { 28, 29, 3 }, host.Run(g => g.xShopMenu.liEntries.ToList()));
                // Buy two essence: the bank takes 2 x BuyPrice.
                host.Press(Keys.Z);
                Assert.True(ShopOn(ShopMenu.ShopType.BankMenu));
                host.Press(Keys.Right);
                host.Press(Keys.Z);
                Assert.True(ShopOn(ShopMenu.ShopType.PreMenu));
                Assert.Equal((5000 - 2 * iBuy, 2, 5000 - 2 * iBuy), host.Run(g => (CAS.LocalRogueLikeData.iSavedGold, CAS.LocalRogueLikeData.iEssence, g.xLocalPlayer.xInventory.GetMoney())));
                // Sell one back: the bank gives SellPrice.
                host.Press(Keys.Down);
                host.Press(Keys.Z);
                Assert.True(ShopOn(ShopMenu.ShopType.BankMenu));
                host.Press(Keys.Z);
                Assert.True(ShopOn(ShopMenu.ShopType.PreMenu));
                Assert.Equal((5000 - 2 * iBuy + iSell, 1, 5000 - 2 * iBuy + iSell), host.Run(g => (CAS.LocalRogueLikeData.iSavedGold, CAS.LocalRogueLikeData.iEssence, g.xLocalPlayer.xInventory.GetMoney())));
            }
            finally
            {
                host.Run(g => { lenFlags.ForEach(en => g.xGlobalData.WorldRelevantData.henActiveFlags.Remove(en)); CAS.LocalRogueLikeData.iSavedGold = xBefore.iGold; CAS.LocalRogueLikeData.iEssence = xBefore.iEssence; g.xLocalPlayer.xInventory.SetMoney(xBefore.iGold); return 0; });
                CloseShop();
                host.QuitToMainMenu();
            }
        }

        /// <summary>
        /// By keys, in Arcadia with the farm built (flags set up): Oak's lure page gives its iLure-th lure, which is used from
        /// the inventory page with the enemy placed 150 px right of the player; the enemy comes, the catch mini-game opens with
        /// the player in its lure pose and takes the keys: each arrow's key pressed at its mark wins it, z on the prompt tames
        /// the enemy. Returns the enemy.
        /// </summary>
        private Enemy TameWithOaksLure(int iLure, EnemyCodex.EnemyTypes enEnemy)
        {
            Dictionary<CatchMode.Game.Arrow.ArrowType, Keys> denKeys = new Dictionary<CatchMode.Game.Arrow.ArrowType, Keys> {
                { CatchMode.Game.Arrow.ArrowType.Up, Keys.Up }, { CatchMode.Game.Arrow.ArrowType.Right, Keys.Right }, { CatchMode.Game.Arrow.ArrowType.Down, Keys.Down },
                { CatchMode.Game.Arrow.ArrowType.Left, Keys.Left }, { CatchMode.Game.Arrow.ArrowType.Sword, Keys.Z }, { CatchMode.Game.Arrow.ArrowType.Shield, Keys.X } };
            Vector2 v2Oak = host.Run(g => g.dixNPCList.Values.First(x => x.enType == NPCCodex.NPCTypes.Fields_FarmerOak).xTransform.v2Pos);
            Assert.True(TalkAt(v2Oak + new Vector2(0, 22)));
            host.PressDownUntil(() => host.Game.xShopMenu.iPreMenuSelection, 31);
            host.Press(Keys.Z);
            Assert.True(ShopOn(ShopMenu.ShopType.SwapPetLure));
            ItemCodex.ItemTypes enLure = host.Run(g => g.xShopMenu.xArcadiaPetLureBuyAndSwitchMenu.lenAllTamingItems[iLure]);
            for (int i = 0; i < iLure; i++)
                host.Press(Keys.Down);
            host.Press(Keys.Z);
            Assert.True(host.FramesUntil(g => !g.xShopMenu.bInMenu && g.xLocalPlayer.xInventory.GetAmount(enLure) == 1, 120));

            Enemy xEnemy = host.Run(g => g._EntityMaster_AddEnemy(enEnemy, g.xLocalPlayer.xEntity.xTransform.v2Pos + new Vector2(150, 0)));
            host.Frames(30);
            foreach (Keys enKey in new[] { Keys.Escape, Keys.Right, Keys.Right, Keys.Z, Keys.Z })
                host.Press(enKey);
            int iPos = host.Run(g => g.xInGameMenu.xInventoryView.lxSortedInventoryView.FindIndex(x => x.xItemDescription.enType == enLure));
            for (int i = 0; i < iPos; i++)
                host.Press(Keys.Right);
            host.Press(Keys.Z);
            host.Press(Keys.Z);
            CatchMode xCatch = host.Run(g => g.xLocalPlayer.xEntity.xCatchMode);
            Assert.True(host.FramesUntil(g => xCatch.enPhase == CatchMode.Phase.Minigame, 600));
            Assert.True(host.Run(g => g.xStolenInput == xCatch && g.xLocalPlayer.xEntity.xRenderComponent.iActiveAnimation is >= 2100 and <= 2103));

            while (host.FramesUntil(g => xCatch.enPhase != CatchMode.Phase.Minigame || xCatch.xGame.lxActiveArrows.Count > 0 && xCatch.xGame.lxActiveArrows[0].fProgress >= 98, 2000)
                && host.Run(g => xCatch.enPhase) == CatchMode.Phase.Minigame)
                host.Press(denKeys[host.Run(g => xCatch.xGame.lxActiveArrows[0].enType)]);
            Assert.True(host.FramesUntil(g => xCatch.enPhase == CatchMode.Phase.VictoryPrompt, 60));
            host.Press(Keys.Z);
            Assert.True(host.FramesUntil(g => xCatch.enPhase == CatchMode.Phase.None && g.xLocalPlayer.xEntity.xRenderComponent.iActiveAnimation < 4, 120));
            return xEnemy;
        }

        private string ArcadeSavePath => System.IO.Path.Combine(host.Run(g => g.sAppData), "arcademode.sav");

        /// <summary>
        /// The farm built (flags set up): the golden carrot from Oak's lure page tames a bunny in the catch mini-game (by
        /// keys), which becomes the player's pet; the arcade keeps it: after Save and Quit and a new arcade game it is owned
        /// and Oak's pet page lists it.
        /// </summary>
        [Fact]
        public void AGoldenCarrotFromOaksLurePageTamesABunnyInTheCatchMiniGame()
        {
            List<FlagCodex.FlagID> lenFlags = new List<FlagCodex.FlagID> { FlagCodex.FlagID._Roguelike_Improvement_BottomTreesCleared, FlagCodex.FlagID._Roguelike_Improvement_Farm, FlagCodex.FlagID.Tamed_Pet_Rabby };
            InGameMenu.BaseView enTab = host.Run(g => g.xInGameMenu.xTopView.enSelectedMainView);
            if (System.IO.File.Exists(ArcadeSavePath))
                System.IO.File.Copy(ArcadeSavePath, ArcadeSavePath + ".pets", true);
            try
            {
                EnterArcadia();
                host.Run(g => { lenFlags.Take(2).ToList().ForEach(en => g.xGlobalData.WorldRelevantData.henActiveFlags.Add(en)); g.xInGameMenu.xTopView.enSelectedMainView = InGameMenu.BaseView.Character; return 0; });
                ReloadArcadia();
                CloseNewNPCNotices();
                Enemy xBunny = TameWithOaksLure(0, EnemyCodex.EnemyTypes.Rabbi);
                Assert.Equal(NPCCodex.NPCTypes.Pet_Rabby, host.Run(g => g.xLocalPlayer.xEquipment.xActivePet?.enNPCType));
                Assert.DoesNotContain(xBunny, host.Run(g => g.xEntityMaster.lxActiveEnemies.ToList()));
                Assert.Null(host.Run(g => GameHost.Fatal(g)));

                // Save and Quit, then Arcade again.
                host.PressSaveAndQuit();
                Assert.True(host.FramesUntil(g => g.xStateMaster.enGameState == StateMaster.GameStates.MainMenu, 200));
                host.Run(g => { g.xGlobalData.xLocalRoguelikeData.deniPetsOwned.Clear(); return 0; });
                EnterArcadia();
                CloseNewNPCNotices();
                Assert.Equal((ushort)1, host.Run(g => g.xGlobalData.xLocalRoguelikeData.deniPetsOwned.GetValueOrDefault(NPCCodex.NPCTypes.Pet_Rabby)));
                Vector2 v2Oak = host.Run(g => g.dixNPCList.Values.First(x => x.enType == NPCCodex.NPCTypes.Fields_FarmerOak).xTransform.v2Pos);
                Assert.True(TalkAt(v2Oak + new Vector2(0, 22)));
                host.PressDownUntil(() => host.Game.xShopMenu.iPreMenuSelection, 32);
                host.Press(Keys.Z);
                Assert.True(ShopOn(ShopMenu.ShopType.ArcadiaPetSwap));
                Assert.Equal(new[] { NPCCodex.NPCTypes.Pet_Rabby }, host.Run(g => g.xShopMenu.xArcadiaPetIncreaseDecreaseMenu.lenOwnedPetsAsList.ToArray()));
                Assert.Null(host.Run(g => GameHost.Fatal(g)));
            }
            finally
            {
                host.Run(g => { lenFlags.ForEach(en => g.xGlobalData.WorldRelevantData.henActiveFlags.Remove(en)); g.xGlobalData.xLocalRoguelikeData.deniPetsOwned.Clear(); g.xInGameMenu.xTopView.enSelectedMainView = enTab; return 0; });
                CloseShop();
                host.QuitToMainMenu();
                System.IO.File.Delete(ArcadeSavePath);
                if (System.IO.File.Exists(ArcadeSavePath + ".pets"))
                    System.IO.File.Move(ArcadeSavePath + ".pets", ArcadeSavePath);
            }
        }

        /// <summary>
        /// The farm built (flags set up): the Juicy Apple from Oak's lure page, used on a green slime (placed), brings the
        /// slime, and the catch mini-game won by keys tames it (Pet_Slime), as the bunny's lure does.
        /// </summary>
        [Fact]
        public void AJuicyAppleFromOaksLurePageBringsAGreenSlimeThatTheMiniGameTames()
        {
            List<FlagCodex.FlagID> lenFlags = new List<FlagCodex.FlagID> { FlagCodex.FlagID._Roguelike_Improvement_BottomTreesCleared, FlagCodex.FlagID._Roguelike_Improvement_Farm };
            InGameMenu.BaseView enTab = host.Run(g => g.xInGameMenu.xTopView.enSelectedMainView);
            try
            {
                EnterArcadia();
                host.Run(g => { lenFlags.ForEach(en => g.xGlobalData.WorldRelevantData.henActiveFlags.Add(en)); g.xInGameMenu.xTopView.enSelectedMainView = InGameMenu.BaseView.Character; return 0; });
                ReloadArcadia();
                CloseNewNPCNotices();
                Enemy xSlime = TameWithOaksLure(1, EnemyCodex.EnemyTypes.GreenSlime);
                Assert.Equal(NPCCodex.NPCTypes.Pet_Slime, host.Run(g => g.xLocalPlayer.xEquipment.xActivePet?.enNPCType));
                Assert.DoesNotContain(xSlime, host.Run(g => g.xEntityMaster.lxActiveEnemies.ToList()));
                Assert.Null(host.Run(g => GameHost.Fatal(g)));
            }
            finally
            {
                host.Run(g => { lenFlags.ForEach(en => g.xGlobalData.WorldRelevantData.henActiveFlags.Remove(en)); g.xGlobalData.xLocalRoguelikeData.deniPetsOwned.Clear(); g.xInGameMenu.xTopView.enSelectedMainView = enTab; return 0; });
                CloseShop();
                host.QuitToMainMenu();
            }
        }

        /// <summary>
        /// The farm built (flags set up): a lure taken on Oak's lure page is shown in the item-get pose, which holds the
        /// player for its 60 frames (it ended on the next frame without the pose), then the player lowers it and walks again.
        /// </summary>
        [Fact]
        public void ALuresItemGetPoseHoldsThePlayerForItsDuration()
        {
            List<FlagCodex.FlagID> lenFlags = new List<FlagCodex.FlagID> { FlagCodex.FlagID._Roguelike_Improvement_BottomTreesCleared, FlagCodex.FlagID._Roguelike_Improvement_Farm };
            try
            {
                EnterArcadia();
                host.Run(g => { lenFlags.ForEach(en => g.xGlobalData.WorldRelevantData.henActiveFlags.Add(en)); return 0; });
                ReloadArcadia();
                CloseNewNPCNotices();
                Vector2 v2Oak = host.Run(g => g.dixNPCList.Values.First(x => x.enType == NPCCodex.NPCTypes.Fields_FarmerOak).xTransform.v2Pos);
                Assert.True(TalkAt(v2Oak + new Vector2(0, 22)));
                host.PressDownUntil(() => host.Game.xShopMenu.iPreMenuSelection, 31);
                host.Press(Keys.Z);
                Assert.True(ShopOn(ShopMenu.ShopType.SwapPetLure));
                host.Press(Keys.Z);
                Assert.True(host.FramesUntil(g => g.xLocalPlayer.xEntity.xRenderComponent.iActiveAnimation == 81 && g.xLocalPlayer.xEntity.bInLockedState, 10));
                int iHeld = 0;
                Assert.True(host.FramesUntil(g => g.xLocalPlayer.xEntity.xRenderComponent.iActiveAnimation != 81 || !g.xLocalPlayer.xEntity.bInLockedState || iHeld++ < 0, 120));
                Assert.InRange(iHeld, 57, 61);
                Assert.True(host.Run(g => g.xLocalPlayer.xEntity.xRenderComponent.iActiveAnimation == 82 && !g.xLocalPlayer.xEntity.bInLockedState));
                Assert.True(host.FramesUntil(g => g.xLocalPlayer.xEntity.xRenderComponent.iActiveAnimation < 4 && !g.xShopMenu.bInMenu, 60));
                float fX = host.Run(g => g.xLocalPlayer.xEntity.xTransform.v2Pos.X);
                Assert.True(host.HoldUntil(Keys.Left, g => g.xLocalPlayer.xEntity.xTransform.v2Pos.X < fX - 10, 60));
                Assert.Null(host.Run(g => GameHost.Fatal(g)));
            }
            finally
            {
                host.Run(g => { lenFlags.ForEach(en => g.xGlobalData.WorldRelevantData.henActiveFlags.Remove(en)); return 0; });
                CloseShop();
                host.QuitToMainMenu();
            }
        }
    }
}
