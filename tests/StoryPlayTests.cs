using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SoG;
using Xunit;

namespace Game.Tests
{
    /// <summary> Story play from a new character: walls, hits, pickups, breakables, saves and their backups (a saved character read by a second game: MultiplayerTests). </summary>
    [Collection("game")]
    public class StoryPlayTests
    {
        private readonly GameHost host;

        public StoryPlayTests(GameFixture fixture)
        {
            host = fixture.Host;
        }

        /// <summary> The player takes a sword, and the game waits until its pictures are loaded, as it does before play. </summary>
        private void EquipSword()
        {
            host.Run(g => { g._Item_Equipped(ItemCodex.ItemTypes._OneHanded_WoodenSword, Equipment.EquipSlot.Weapon, g.xLocalPlayer, false); return 0; });
            Assert.True(host.FramesUntil(g => g.xLocalPlayer.xEquipment.HaveWeaponAssetsLoaded(), 600));
        }

        /// <summary> The spot fDistance in front of the player, where its sword strikes. </summary>
        private static Vector2 InFront(Game1 g, float fDistance)
        {
            return g.xLocalPlayer.xEntity.xTransform.v2Pos + Utility.AnimationDirectionToVector2(g.xLocalPlayer.xEntity.byAnimationDirection) * fDistance;
        }

        /// <summary> A new game starts in the start house (House 5), whose right wall begins at x 15503.5. </summary>
        [Fact]
        public void OnTheStartLayerTheSwordHitsAnEnemyOfTheDefaultLayerAndAWallStopsThePlayer()
        {
            Assert.True(host.StartStoryGame());
            try
            {
                host.Frames(30);
                EquipSword();
                host.Hold(Keys.Down, 2);
                Enemy xSlime = host.Run(g => g._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.GreenSlime, InFront(g, 16)));
                int iHP = host.Run(g => xSlime.xBaseStats.iHP);
                host.Hold(Keys.Z, 8);
                Assert.True(host.FramesUntil(g => xSlime.xBaseStats.iHP < iHP, 60));

                host.Hold(Keys.Right, 150);
                Assert.InRange(host.Run(g => g.xLocalPlayer.xEntity.xTransform.v2Pos.X), 15430f, 15500f);
            }
            finally
            {
                host.QuitToMainMenu();
            }
            Assert.Equal(StateMaster.GameStates.MainMenu, host.Run(g => g.xStateMaster.enGameState));
        }

        /// <summary> A zone change made after a delay (ZoneInXFrames) loads the zone with the special value it was given. </summary>
        [Fact]
        public void AZoneChangeAfterADelayKeepsItsSpecialValue()
        {
            Assert.True(host.StartStoryGame());
            try
            {
                host.Frames(30);
                host.Run(g => g._EntityMaster_AddWatcher(new Watchers.ZoneInXFrames(Level.ZoneEnum.FirstVillage_Cave, 0, 0, 10)));
                Assert.True(host.ArrivedIn(Level.ZoneEnum.FirstVillage_Cave, 3000));
                Assert.Equal(0, host.Run(g => g.xLevelMaster.xCurrentLevel.byUsedSpecial));
            }
            finally
            {
                host.QuitToMainMenu();
            }
            Assert.Equal(StateMaster.GameStates.MainMenu, host.Run(g => g.xStateMaster.enGameState));
        }

        [Fact]
        public void AfterAZoneChangeAnEnemysAttackStillReachesThePlayer()
        {
            Assert.True(host.StartStoryGame());
            try
            {
                host.Frames(30);
                // The player stands in the village's cave entrance (its zoning field at 1062,332), as walking there leaves it.
                host.Run(g => { g.xLocalPlayer.xEntity.xTransform.v2Pos = new Vector2(1077, 342); return 0; });
                Assert.True(host.FramesUntil(g => g.xLevelMaster.xCurrentLevel?.enZone == Level.ZoneEnum.FirstVillage_Cave && g.xLevelMaster.bLevelLoaded && !g.xLevelMaster.xZoningHelper.IsZoning, 2000));

                BaseStats xStats = host.Run(g => g.xLocalPlayer.xEntity.xBaseStats);
                int iHP = host.Run(g => xStats.iHP);
                Enemy xSlime = host.Run(g => g._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.GreenSlime, g.xLocalPlayer.xEntity.xTransform.v2Pos + new Vector2(0, 20)));
                host.EnemyStrikes(xSlime);
                Assert.True(host.Run(g => xStats.iHP) < iHP);
            }
            finally
            {
                host.QuitToMainMenu();
            }
            Assert.Equal(StateMaster.GameStates.MainMenu, host.Run(g => g.xStateMaster.enGameState));
        }

        /// <summary>
        /// A pet (a bunny made a pet as the game's taming makes it, set-up) comes along into the next zone (the village's
        /// cave, entered where its zoning field is) and stands beside the player there; after Save and Quit (by keys) and a
        /// load of the character it is the active pet again and out beside the player.
        /// </summary>
        [Fact]
        public void APetComesAlongIntoTheNextZoneAndBackAfterALoad()
        {
            Assert.True(host.StartStoryGame());
            try
            {
                host.Frames(30);
                host.Run(g => { g._Enemy_TurnEnemyIntoPet(g.xLocalPlayer, g._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Rabbi, g.xLocalPlayer.xEntity.xTransform.v2Pos + new Vector2(60, 0)), true); return 0; });
                Assert.NotNull(host.Run(g => g._Pet_FindPetInstanceOfOwner(g.xLocalPlayer)));
                host.Run(g => { g.xLocalPlayer.xEntity.xTransform.v2Pos = new Vector2(1077, 342); return 0; });
                Assert.True(host.FramesUntil(g => g.xLevelMaster.xCurrentLevel?.enZone == Level.ZoneEnum.FirstVillage_Cave && g.xLevelMaster.bLevelLoaded && !g.xLevelMaster.xZoningHelper.IsZoning, 2000));
                host.Frames(60);
                Assert.InRange(host.Run(g => Vector2.Distance(g._Pet_FindPetInstanceOfOwner(g.xLocalPlayer)?.xTransform.v2Pos ?? Vector2.Zero, g.xLocalPlayer.xEntity.xTransform.v2Pos)), 0f, 60f);

                // Save and Quit (the menu's cursors are put back after).
                InGameMenu.BaseView enTab = host.Run(g => g.xInGameMenu.xTopView.enSelectedMainView);
                InGameMenu.SystemView.Categories enCategory = host.Run(g => g.xInGameMenu.xSystemView.enSelectedCategory);
                host.PressSaveAndQuit();
                Assert.True(host.FramesUntil(g => g.xStateMaster.enGameState == StateMaster.GameStates.MainMenu, 200));
                host.Run(g => { g.xInGameMenu.xTopView.enSelectedMainView = enTab; g.xInGameMenu.xSystemView.enSelectedCategory = enCategory; return 0; });

                Assert.True(host.StartStoryGame(0, null));
                host.Frames(60);
                Assert.Equal(NPCCodex.NPCTypes.Pet_Rabby, host.Run(g => g.xLocalPlayer.xEquipment.xActivePet?.enNPCType));
                Assert.InRange(host.Run(g => Vector2.Distance(g._Pet_FindPetInstanceOfOwner(g.xLocalPlayer)?.xTransform.v2Pos ?? Vector2.Zero, g.xLocalPlayer.xEntity.xTransform.v2Pos)), 0f, 60f);
                Assert.Null(host.Run(g => GameHost.Fatal(g)));
            }
            finally
            {
                host.QuitToMainMenu();
                host.Run(g => { g._Saving_DeleteCharacterFile(0); g._Saving_DeleteWorldFile(0); return 0; });
            }
            Assert.Equal(StateMaster.GameStates.MainMenu, host.Run(g => g.xStateMaster.enGameState));
        }

        [Fact]
        public void WalkingOverADroppedCoinAndItemTakesThem()
        {
            Assert.True(host.StartStoryGame());
            try
            {
                host.Frames(30);
                int iMoney = host.Run(g => g.xLocalPlayer.xInventory.GetMoney());
                // Dropped to the player's right, where the start house is free up to its wall.
                Item xCoin = host.Run(g => g._EntityMaster_AddItem(ItemCodex.ItemTypes._Coin_BigSilver, g.xLocalPlayer.xEntity.xTransform.v2Pos + new Vector2(20, 0), 0, 1, Vector2.Zero));
                Item xBranch = host.Run(g => g._EntityMaster_AddItem(ItemCodex.ItemTypes._Misc_Branch, g.xLocalPlayer.xEntity.xTransform.v2Pos + new Vector2(45, 0), 0, 1, Vector2.Zero));
                host.Frames(Item.iFlightFrames);

                host.Hold(Keys.Right, 60);
                Assert.Equal(iMoney + SpellVariable.GetInt(SpellVariable.Handle.Misc_CoinValue_BigSilver), host.Run(g => g.xLocalPlayer.xInventory.GetMoney()));
                Assert.Equal(1, host.Run(g => g.xLocalPlayer.xInventory.GetAmount(ItemCodex.ItemTypes._Misc_Branch)));
                Assert.False(host.Run(g => g.dixItemList.ContainsKey(xCoin.iID) || g.dixItemList.ContainsKey(xBranch.iID)));
            }
            finally
            {
                host.QuitToMainMenu();
            }
            Assert.Equal(StateMaster.GameStates.MainMenu, host.Run(g => g.xStateMaster.enGameState));
        }

        [Fact]
        public void ZOnAJarBreaksItAndItDropsItsLoot()
        {
            Assert.True(host.StartStoryGame());
            try
            {
                host.Frames(30);
                EquipSword();
                host.Hold(Keys.Down, 2);
                DynamicEnvironment xJar = host.Run(g => g._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Jar, InFront(g, 18), 0, 1));
                int iItems = host.Run(g => g.dixItemList.Count);
                host.Hold(Keys.Z, 8);
                Assert.True(host.FramesUntil(g => !g.xEntityMaster.dixDynamicEnvironment.ContainsKey(xJar.iID), 60));
                Assert.Equal(iItems + 1, host.Run(g => g.dixItemList.Count));
            }
            finally
            {
                host.QuitToMainMenu();
            }
            Assert.Equal(StateMaster.GameStates.MainMenu, host.Run(g => g.xStateMaster.enGameState));
        }

        /// <summary> The game's own zoning (as a zoning field starts it) takes the player to entry iEntry of the zone; true once play runs there. </summary>
        private bool ZoneTo(Level.ZoneEnum enZone, int iEntry)
        {
            host.Run(g => { g._Level_PrepareSwitchAuto(LevelBlueprint.GetBlueprint(enZone), iEntry); return 0; });
            return host.ArrivedIn(enZone, 3000);
        }

        /// <summary>
        /// A ghost-ship zone preloads its region's enemies on the preloader thread, the Hauntie among them (whose set
        /// copies its first hitbox, which that thread does not add); the zone loads and the player walks up in it.
        /// </summary>
        [Fact]
        public void AGhostShipZoneLoadsAndThePlayerWalksInIt()
        {
            Assert.True(host.StartStoryGame());
            try
            {
                host.Frames(30);
                Assert.True(ZoneTo(Level.ZoneEnum.GhostShip_F1InsideEntrance, 0));
                float fY = host.Run(g => g.xLocalPlayer.xEntity.xTransform.v2Pos.Y);
                host.Hold(Keys.Up, 30);
                Assert.True(host.Run(g => g.xLocalPlayer.xEntity.xTransform.v2Pos.Y) < fY - 20);
            }
            finally
            {
                host.QuitToMainMenu();
            }
            Assert.Equal(StateMaster.GameStates.MainMenu, host.Run(g => g.xStateMaster.enGameState));
        }

        /// <summary> WinterLand_Right gives layers to its phase-shift plates' interaction boxes; the zone loads and the player walks in it. </summary>
        [Fact]
        public void WinterLandRightLoadsAndThePlayerWalksInIt()
        {
            Assert.True(host.StartStoryGame());
            try
            {
                host.Frames(30);
                Assert.True(ZoneTo(Level.ZoneEnum.WinterLand_Right, 1));
                float fY = host.Run(g => g.xLocalPlayer.xEntity.xTransform.v2Pos.Y);
                host.Hold(Keys.Down, 30);
                Assert.True(host.Run(g => g.xLocalPlayer.xEntity.xTransform.v2Pos.Y) > fY + 20);
            }
            finally
            {
                host.QuitToMainMenu();
            }
            Assert.Equal(StateMaster.GameStates.MainMenu, host.Run(g => g.xStateMaster.enGameState));
        }

        /// <summary> The autosave at the end of the first level load backs the character up beside its world. </summary>
        [Fact]
        public void TheAutoSavesBackupHoldsTheCharacterBesideTheWorld()
        {
            string sAppData = host.Run(g => g.sAppData);
            Assert.True(host.StartStoryGame(5, "Backy"));
            try
            {
                string sBackup = Directory.GetDirectories(Path.Combine(sAppData, "Backups"), "Backy_*").Single();
                Assert.True(File.Exists(Path.Combine(sBackup, "latest.wld")));
                Assert.Equal(File.ReadAllBytes(Path.Combine(sAppData, "Characters", "5.cha")), File.ReadAllBytes(Path.Combine(sBackup, "latest.cha")));
            }
            finally
            {
                host.QuitToMainMenu();
                host.Run(g => { g._Saving_DeleteCharacterFile(5); g._Saving_DeleteWorldFile(5); return 0; });
                foreach (string sDir in Directory.GetDirectories(Path.Combine(sAppData, "Backups"), "Backy_*"))
                    Directory.Delete(sDir, true);
            }
            Assert.Equal(StateMaster.GameStates.MainMenu, host.Run(g => g.xStateMaster.enGameState));
        }
    }
}
