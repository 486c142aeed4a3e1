using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SoG;
using Xunit;

namespace Game.Tests
{
    /// <summary> Arcadia's buildings, the player house, arena practice, pets, and the story arena's challenges. </summary>
    [Collection("game")]
    public class ArcadiaTownTests
    {
        private readonly GameHost host;

        public ArcadiaTownTests(GameFixture fixture)
        {
            host = fixture.Host;
        }

        /// <summary> Set-up: the world flags (buildings that take many runs) and the saved gold, then Arcadia loaded again to show them. </summary>
        private void SetUpTown(int iGold, params FlagCodex.FlagID[] aenFlags)
        {
            host.Run(g =>
            {
                foreach (FlagCodex.FlagID enFlag in aenFlags)
                    g.xGlobalData.WorldRelevantData.henActiveFlags.Add(enFlag);
                g.xGlobalData.xLocalRoguelikeData.iSavedGold = iGold;
                g._EntityMaster_GetBagmanOfType<Bagmen.ArcadiaBagman>().OnInstruction(3);
                return 0;
            });
            Assert.True(host.FramesUntil(g => g.xLevelMaster.xZoningHelper.iZoningStateProgress != 0, 100));
            Assert.True(host.ArrivedIn(Level.ZoneEnum.RogueLike_NewArcadia, 3000));
            EndDialogues();
        }

        /// <summary> Ends what holds the player on arrival (the arrival's dialogue, a new NPC's notice) by Z. </summary>
        private void EndDialogues()
        {
            for (int i = 0; i < 10 && (host.Run(g => g.xDialogueSystem.bInDialogue) || host.Run(g => g.xStolenInput != null)); i++)
            {
                host.Press(Keys.Z);
                host.Frames(30);
            }
        }

        /// <summary>
        /// The town's buildings are the world's, kept in the arcade save: the test's are taken away again, with the saved
        /// gold and the bosses' records, and the save written so.
        /// </summary>
        private void TakeDownTown(params FlagCodex.FlagID[] aenFlags)
        {
            host.Run(g =>
            {
                foreach (FlagCodex.FlagID enFlag in aenFlags)
                    g.xGlobalData.WorldRelevantData.henActiveFlags.Remove(enFlag);
                g.xGlobalData.xLocalRoguelikeData.iSavedGold = 0;
                g.xGlobalData.WorldRelevantData.denlxBossPlayerSnapshots.Clear();
                g._Saving_SaveRogueToFile();
                return 0;
            });
        }

        /// <summary> Set-up: the player put just below a spot, then Up held by keys until the condition holds. </summary>
        private bool WalkUpOnto(Vector2 v2Below, System.Func<Game1, bool> condition)
        {
            host.Run(g => g.xLocalPlayer.xEntity.xTransform.v2Pos = v2Below);
            host.Frames(5);
            return host.HoldUntil(Keys.Up, condition, 120);
        }

        private static bool BuildPopupOpen(Game1 g) => g.xStolenInput is Watchers.BuildInArcadiaPopupWatcher;

        /// <summary> The build popup: Right to its confirm button, Z to build. </summary>
        private void ConfirmBuild()
        {
            Assert.True(host.FramesUntil(g => (g.xStolenInput as Watchers.BuildInArcadiaPopupWatcher).iAppearCounter < 0, 60));
            host.Press(Keys.Right);
            host.Press(Keys.Z);
        }

        /// <summary>
        /// The Park's sign takes its cost once: after the build Arcadia is loaded again, the Park's NPC (the pin master)
        /// stands there, and its sign is gone, so stepping onto its spot again takes nothing.
        /// </summary>
        [Fact]
        public void TheParkIsPaidOnceAndItsNPCStandsAfterTheBuild()
        {
            try
            {
                Assert.True(host.EnterArcadia("Builder"));
                int iCost = host.Run(g => SpellVariable.GetInt(SpellVariable.Handle.Misc_ArcadiaHouseCost_Park));
                SetUpTown(iCost * 2);
                Vector2 v2Below = new Vector2(275, 600);
                Assert.True(WalkUpOnto(v2Below, BuildPopupOpen));
                ConfirmBuild();

                Assert.True(host.FramesUntil(g => g.xLevelMaster.xZoningHelper.iZoningStateProgress != 0, 200));
                Assert.True(host.ArrivedIn(Level.ZoneEnum.RogueLike_NewArcadia, 3000));
                EndDialogues();
                Assert.Equal(iCost, host.Run(g => g.xGlobalData.xLocalRoguelikeData.iSavedGold));
                Assert.True(host.Run(g => g.xGlobalData.WorldRelevantData.henActiveFlags.Contains(FlagCodex.FlagID._Roguelike_Improvement_Park)));
                Assert.True(host.Run(g => g.dixNPCList.Values.Any(n => n.enType == NPCCodex.NPCTypes.RogueLike_PinMaster)));

                Assert.False(WalkUpOnto(v2Below, BuildPopupOpen));
                Assert.Equal(iCost, host.Run(g => g.xGlobalData.xLocalRoguelikeData.iSavedGold));
            }
            finally
            {
                TakeDownTown(FlagCodex.FlagID._Roguelike_Improvement_Park);
                host.QuitToMainMenu();
            }
        }

        /// <summary>
        /// Behind the cleared right trees the arena's sign builds the arena: its receptionist stands in it, and with the
        /// arena built the cavelings are hired (presented on arrival, or standing in town once seen).
        /// </summary>
        [Fact]
        public void TheArenaCanBeBuiltAndHiresTheCavelings()
        {
            try
            {
                Assert.True(host.EnterArcadia("Builder"));
                int iCost = host.Run(g => SpellVariable.GetInt(SpellVariable.Handle.Misc_ArcadiaHouseCost_Arena));
                SetUpTown(iCost, FlagCodex.FlagID._Roguelike_Improvement_RightTreesCleared);
                Assert.False(host.Run(g => g.xHUD.lenNPCPresentationsPending.Contains(NPCCodex.NPCTypes.TaiMing_Caveling_Blueprint) || g.dixNPCList.Values.Any(n => n.enType == NPCCodex.NPCTypes.TaiMing_Caveling_Blueprint)));
                Assert.True(WalkUpOnto(new Vector2(1391, 355), BuildPopupOpen));
                ConfirmBuild();

                Assert.True(host.FramesUntil(g => g.xLevelMaster.xZoningHelper.iZoningStateProgress != 0, 200));
                Assert.True(host.ArrivedIn(Level.ZoneEnum.RogueLike_NewArcadia, 3000));
                Assert.Equal(0, host.Run(g => g.xGlobalData.xLocalRoguelikeData.iSavedGold));
                Assert.True(host.Run(g => g.dixNPCList.Values.Any(n => n.enType == NPCCodex.NPCTypes.TaiMing_ReceptionistA)));
                Assert.True(host.Run(g => g.xHUD.lenNPCPresentationsPending.Contains(NPCCodex.NPCTypes.TaiMing_Caveling_Blueprint) || g.dixNPCList.Values.Any(n => n.enType == NPCCodex.NPCTypes.TaiMing_Caveling_Blueprint)));
            }
            finally
            {
                TakeDownTown(FlagCodex.FlagID._Roguelike_Improvement_RightTreesCleared, FlagCodex.FlagID._Roguelike_Improvement_Arena);
                host.QuitToMainMenu();
            }
        }

        /// <summary> Walks onto the player house's door mat, whose question's first answer is the own house, and takes it by Z. </summary>
        private House EnterThePlayerHouse()
        {
            Assert.True(WalkUpOnto(new Vector2(804, 480), g => g.xDialogueSystem.xQuery != null));
            Assert.Equal("house_self", host.Run(g => g.xDialogueSystem.xQuery.lxAnswers[0].sCommand));
            Assert.True(host.FramesUntil(g => g.xDialogueSystem.xQuery.iCounter >= 0, 60));
            House xHouse = host.Run(g => g._EntityMaster_GetBagmanOfIDAndType<Bagmen.HousingBagman>((byte)(100 + g.xLocalPlayer.xEntity.byPlayerNumberOnServer)).xParentHouse);
            Vector2 v2Entrance = host.Run(g => xHouse.GetHouseEntrancePoint());
            // A press in the frame after the question opens is not taken; a player reads it first.
            host.Frames(10);
            host.Press(Keys.Z);

            Assert.True(host.FramesUntil(g => Vector2.Distance(g.xLocalPlayer.xEntity.xTransform.v2Pos, v2Entrance) < 30 && !g.xDialogueSystem.bInDialogue, 600),
                "at " + host.Run(g => g.xLocalPlayer.xEntity.xTransform.v2Pos) + " entrance " + v2Entrance + " dialogue " + host.Run(g => g.xDialogueSystem.bInDialogue) + " query " + host.Run(g => g.xDialogueSystem.xQuery == null ? "none" : "" + g.xDialogueSystem.xQuery.iCounter));
            return xHouse;
        }

        /// <summary> Stepping onto the player house's door mat asks which house; Z on "Mine" takes the player into it. </summary>
        [Fact]
        public void ThePlayerEntersThePlayerHouseFromItsDoorMat()
        {
            try
            {
                Assert.True(host.EnterArcadia("Owner"));
                SetUpTown(0, FlagCodex.FlagID._Roguelike_Improvement_PlayerHouse);
                EnterThePlayerHouse();
                Assert.True(host.Run(g => g.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._Roguelike_EnterHouse)));
            }
            finally
            {
                TakeDownTown(FlagCodex.FlagID._Roguelike_Improvement_PlayerHouse);
                host.QuitToMainMenu();
            }
        }

        /// <summary>
        /// In the player house Tab opens the editor: the painting (set-up: in the inventory) chosen by keys among the wall
        /// decorations, moved one cell left along the wall and placed by Z hangs there, one fewer in the inventory, while the
        /// editor draws each frame. Then the hand tool takes it and moves it one cell further: its picture moves with it;
        /// and a carpet (also set-up) is chosen among the carpets and placed by Z the same way. The cells that the hand tool
        /// emptied take items again: a second painting hangs at the first one's old cell, and a moved carpet's old cell is free.
        /// </summary>
        [Fact]
        public void APaintingIsPlacedOnTheHouseWallByKeysInTheEditor()
        {
            try
            {
                Assert.True(host.EnterArcadia("Owner"));
                SetUpTown(0, FlagCodex.FlagID._Roguelike_Improvement_PlayerHouse);
                host.Run(g => { g.xLocalPlayer.xInventory.AddItem(ItemCodex.ItemTypes._Furniture_WallDecor_Painting_Flowers, 1); g.xLocalPlayer.xInventory.AddItem(ItemCodex.ItemTypes._Furniture_Carpet_MasterHQBlue, 1); g.xLocalPlayer.xInventory.AddItem(ItemCodex.ItemTypes._Furniture_WallDecor_Painting_Sky, 1); return 0; });
                House xHouse = EnterThePlayerHouse();

                // Tab, Down, Right, Right to the wall decorations, Z on them and Z on the painting, Left along the wall, Z places it.
                foreach (Keys enKey in new[] { Keys.Tab, Keys.Down, Keys.Right, Keys.Right, Keys.Z, Keys.Z, Keys.Left, Keys.Z })
                {
                    host.Press(enKey);
                    host.Frames(10);
                }
                Assert.Equal(0, host.Run(g => g.xLocalPlayer.xInventory.GetAmount(ItemCodex.ItemTypes._Furniture_WallDecor_Painting_Flowers)));
                HousingItem xPainting = host.Run(g => xHouse.dixLoadedHousingItems.Values.Single(h => h.enType == ItemCodex.ItemTypes._Furniture_WallDecor_Painting_Flowers));
                Assert.Equal(new Point(xHouse.byHouseWallWidth / 2 - 1, xHouse.byHouseWallHeight / 2), xPainting.pOwnerCell);

                // X, X to the top menu, Up, Left, Left to the hand tool, Z; Up ten times from the floor onto the wall and up
                // to the painting's row, Left to it, Z takes it, Left, Z puts it down. Then X, Down, Right to the carpets, Z
                // on them and Z on the carpet, Down, Down onto the floor, Z places it.
                foreach (Keys enKey in new[] { Keys.X, Keys.X, Keys.Up, Keys.Left, Keys.Left, Keys.Z }.Concat(Enumerable.Repeat(Keys.Up, 10))
                    .Concat(new[] { Keys.Left, Keys.Z, Keys.Left, Keys.Z, Keys.X, Keys.Down, Keys.Right, Keys.Z, Keys.Z, Keys.Down, Keys.Down, Keys.Z }))
                {
                    host.Press(enKey);
                    host.Frames(10);
                }
                Assert.Equal(new Point(xHouse.byHouseWallWidth / 2 - 2, xHouse.byHouseWallHeight / 2), xPainting.pOwnerCell);
                Assert.Equal(xPainting.xEntity.xTransform.v2Pos, host.Run(g => xPainting.xRenderComponent.xTransform.v2Pos));
                Assert.Equal(0, host.Run(g => g.xLocalPlayer.xInventory.GetAmount(ItemCodex.ItemTypes._Furniture_Carpet_MasterHQBlue)));
                HousingItem xCarpet = host.Run(g => xHouse.dixLoadedHousingItems.Values.Single(h => h.enType == ItemCodex.ItemTypes._Furniture_Carpet_MasterHQBlue));
                Point pCarpet = xCarpet.pOwnerCell;

                // X, X, Right to the wall decorations, Z on them and Z on the second painting, Right to the first one's old cell
                // (the cursor is where the hand left it), Z places it. Then X, X, Up, Left, Left, Z to the hand tool, two cells below
                // the carpet, Tab to carpets, Up, Up, Z takes it, Down, Z puts it down.
                foreach (Keys enKey in new[] { Keys.X, Keys.X, Keys.Right, Keys.Z, Keys.Z, Keys.Right, Keys.Z, Keys.X, Keys.X, Keys.Up, Keys.Left, Keys.Left, Keys.Z, Keys.Tab, Keys.Up, Keys.Up, Keys.Z, Keys.Down, Keys.Z })
                {
                    host.Press(enKey);
                    host.Frames(10);
                }
                Assert.Equal(new[] { new Point(xHouse.byHouseWallWidth / 2 - 1, xHouse.byHouseWallHeight / 2) },
                    host.Run(g => xHouse.dixLoadedHousingItems.Values.Where(h => h.enType == ItemCodex.ItemTypes._Furniture_WallDecor_Painting_Sky).Select(h => h.pOwnerCell).ToArray()));
                Assert.Equal(new Point(pCarpet.X, pCarpet.Y + 1), xCarpet.pOwnerCell);
                Assert.Empty(host.Run(g => xHouse.axCarpetGrid[pCarpet.X, pCarpet.Y].liFurniture.ToList()));
                Assert.Null(host.Run(g => GameHost.Fatal(g)));
            }
            finally
            {
                TakeDownTown(FlagCodex.FlagID._Roguelike_Improvement_PlayerHouse);
                host.QuitToMainMenu();
            }
        }

        /// <summary>
        /// A practice fight picked by keys in the arena's practice menu (opened as set-up at the arena's counter, with a
        /// snapshot of the player with another hairdo as the boss's record) is lost and ends back at the arena: the
        /// practice is over (no End Run, no practice room for the next run) and the player has their own look back.
        /// </summary>
        [Fact]
        public void AnArenaPracticeEndsBackInArcadiaWithThePlayersOwnLook()
        {
            try
            {
                Assert.True(host.EnterArcadia("Fighter"));
                SetUpTown(0, FlagCodex.FlagID._Roguelike_Improvement_RightTreesCleared, FlagCodex.FlagID._Roguelike_Improvement_Arena);
                ItemCodex.ItemTypes enHair = host.Run(g => g.xLocalPlayer.xEquipment.xHairdo.enItemType);
                host.Run(g =>
                {
                    // The boss's record of a past run (a snapshot of the player with another hairdo), the player at the
                    // arena's counter, where the receptionist opens the menu.
                    PlayerView xSnapshot = GameSessionData.RogueLikeSession.ArcadeModeRunSnapshot.FloorSnapshot.GetPlayerSnapShot(g.xLocalPlayer);
                    xSnapshot.xEquipment.xHairdo = HairdoCodex.GetHairdoInfo(enHair == ItemCodex.ItemTypes._Hairdo_Gay ? ItemCodex.ItemTypes._Hairdo_Ron : ItemCodex.ItemTypes._Hairdo_Gay);
                    g.xGlobalData.WorldRelevantData.AddSnapshotToBoss(xSnapshot, RogueLikeMode.Room.BossEncounters.WhiteRabbyAndFriends, true);
                    g.xLocalPlayer.xEntity.xTransform.v2Pos = new Vector2(5319, 5190);
                    g._State_EnterNewGenericMenu(new ArcadeModeArenaMenu());
                    return 0;
                });
                host.Frames(60);
                host.Press(Keys.Z);
                Assert.True(host.FramesUntil(g => (g.xGenericMenu as ArcadeModeArenaMenu).bInCharacterSelect, 60));
                host.Frames(60);
                host.Press(Keys.Z);
                Assert.True(host.FramesUntil(g => g.xGameSessionData.xRogueLikeSession.bInArenaPractice, 300));
                Assert.True(host.ArrivedIn(Level.ZoneEnum.RogueLike_TestMoset, 3000));
                Assert.NotEqual(enHair, host.Run(g => g.xLocalPlayer.xEquipment.xHairdo.enItemType));

                // The fight is lost (set-up: the player killed, as the boss would); a practice's game over goes back to
                // the arena by itself.
                host.Run(g => { g._Player_KillPlayer(g.xLocalPlayer); return 0; });
                Assert.True(host.FramesUntil(g => g.xStateMaster.enPlayingState == StateMaster.GameplayStates.GameOverScreen, 300));
                Assert.True(host.ArrivedIn(Level.ZoneEnum.RogueLike_NewArcadia, 3000));
                host.Frames(5);

                Assert.False(host.Run(g => g.xGameSessionData.xRogueLikeSession.bInArenaPractice));
                Assert.False(host.Run(g => g.xGameSessionData.xRogueLikeSession.bInRun));
                Assert.Equal(enHair, host.Run(g => g.xLocalPlayer.xEquipment.xHairdo.enItemType));
                Assert.Empty(host.Run(g => g.xGameSessionData.xRogueLikeSession.dxxSavedAppearances));
            }
            finally
            {
                TakeDownTown(FlagCodex.FlagID._Roguelike_Improvement_RightTreesCleared, FlagCodex.FlagID._Roguelike_Improvement_Arena);
                host.QuitToMainMenu();
            }
        }

        /// <summary> An owned red slime stands in Arcadia and, brought along, hops after the player who walks away. </summary>
        [Fact]
        public void APetHopsAfterThePlayer()
        {
            try
            {
                Assert.True(host.EnterArcadia("Keeper"));
                host.Frames(30);
                NPC xPet = host.Run(g =>
                {
                    g._RogueLike_SetNewPetAmountInTown(NPCCodex.NPCTypes.Pet_Arcadia_RedSlime, 1, g.xLocalPlayer);
                    NPC xAdded = g._EntityMaster_GetBagmanOfType<Bagmen.ArcadiaBagman>().dxlPetsInTown[g.xLocalPlayer][0];
                    (xAdded.xBehaviour as Behaviours.PetAI).BringPet();
                    (xAdded.xBehaviour as Behaviours.PetAI).HardRelocate();
                    return xAdded;
                });
                // A notice or line that holds the input (a new NPC's, a hatched pet's, the arrival's) is closed by z first.
                for (int i = 0; i < 5 && host.FramesUntil(g => g.xStolenInput != null || g.xDialogueSystem.bInDialogue, 60); i++)
                {
                    host.Frames(10);
                    host.Press(Keys.Z);
                    host.Frames(15);
                }
                host.Hold(Keys.Right, 60);
                // The slime hops toward its owner while farther than 60 and stops within it.
                Assert.True(host.Run(g => Vector2.Distance(xPet.xTransform.v2Pos, g.xLocalPlayer.xEntity.xTransform.v2Pos)) > 60);
                Assert.True(host.FramesUntil(g => xPet.xRenderComponent.iActiveAnimation == 1, 60));
                Assert.True(host.FramesUntil(g => Vector2.Distance(xPet.xTransform.v2Pos, g.xLocalPlayer.xEntity.xTransform.v2Pos) <= 60, 300));
            }
            finally
            {
                host.QuitToMainMenu();
            }
        }

        /// <summary> The first gauntlet picked by keys in the story arena's challenge menu (opened as set-up) loads the arena, where its enemies come in. </summary>
        [Fact]
        public void AStoryArenaChallengeSpawnsItsEnemies()
        {
            try
            {
                Assert.True(host.StartStoryGame());
                host.Run(g =>
                {
                    g._State_EnterNewGenericMenu(new ChallengeMenu());
                    return 0;
                });
                host.Frames(30);
                host.Press(Keys.Z);
                host.Frames(10);
                host.Press(Keys.Z);
                Assert.True(host.ArrivedIn(Level.ZoneEnum.EvergrindArena01, 3000));
                Assert.NotNull(host.Run(g => g._EntityMaster_GetBagmanOfType<Bagmen.ArenaChallengeBagman_Gauntlet1>()));
                int iWaiting = host.Run(g => g.xEntityMaster.lxActiveEnemies.Count);
                Assert.True(host.FramesUntil(g => g.xEntityMaster.lxActiveEnemies.Count > iWaiting, 3000));
                Assert.Null(host.Run(g => GameHost.Fatal(g)));
            }
            finally
            {
                host.QuitToMainMenu();
            }
        }

        /// <summary>
        /// In the player house's editor the Wallpaper tool lists the owned wall types (set-up: in the inventory) and the Floor
        /// tool the floor types: the Halloween wall and floor, chosen by keys and confirmed by Z, are the house's when the
        /// editor is closed.
        /// </summary>
        [Fact]
        public void AWallpaperAndAFloorAreChosenByKeysInTheEditor()
        {
            try
            {
                Assert.True(host.EnterArcadia("Owner"));
                SetUpTown(0, FlagCodex.FlagID._Roguelike_Improvement_PlayerHouse);
                host.Run(g =>
                {
                    foreach (ItemCodex.ItemTypes enType in new[] { ItemCodex.ItemTypes._Furniture_WallType00, ItemCodex.ItemTypes._Furniture_WallType03_Halloween, ItemCodex.ItemTypes._Furniture_FloorType00, ItemCodex.ItemTypes._Furniture_FloorType03_Halloween })
                        g.xLocalPlayer.xInventory.AddItem(enType, 1);
                    return 0;
                });
                House xHouse = EnterThePlayerHouse();

                // Tab, Right to the wallpapers, Z on them, Right to the second, Z; Right to the floors, the same; X closes the editor.
                foreach (Keys enKey in new[] { Keys.Tab, Keys.Right, Keys.Z, Keys.Right, Keys.Z, Keys.Right, Keys.Z, Keys.Right, Keys.Z, Keys.X })
                {
                    host.Press(enKey);
                    host.Frames(10);
                }
                Assert.Equal(ItemCodex.ItemTypes._Furniture_WallType03_Halloween, host.Run(g => xHouse.enWallType));
                Assert.Equal(ItemCodex.ItemTypes._Furniture_FloorType03_Halloween, host.Run(g => xHouse.enFloorType));
                Assert.Null(host.Run(g => g.xStolenInput));
            }
            finally
            {
                TakeDownTown(FlagCodex.FlagID._Roguelike_Improvement_PlayerHouse);
                host.QuitToMainMenu();
            }
        }
    }
}
