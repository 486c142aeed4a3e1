using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Microsoft.Xna.Framework;
using Lidgren.Network;

namespace SoG
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Starts loading every weapon and spell the player may show or switch to (gear and the
        /// ten quick slots), waits until the asset libraries have them all, then puts the shown
        /// weapon into the player's attack animations.
        /// </summary>
        public void _Player_LoadAllRequiredAssets(PlayerView xView)
        {
            Equipment xEq = xView.xEquipment;
            Equipment.QuickSlot[] axSlots = { xEq.xQuickSlot1, xEq.xQuickSlot2, xEq.xQuickSlot3, xEq.xQuickSlot4, xEq.xQuickSlot5, xEq.xQuickSlot6, xEq.xQuickSlot7, xEq.xQuickSlot8, xEq.xQuickSlot9, xEq.xQuickSlot10 };
            foreach (WeaponInfo xWeapon in new WeaponInfo[] { xEq.xBufferWeapon, xEq.xWeapon, xEq.xWeaponStyle })
            {
                if (xWeapon != null)
                    xWeaponAssetLibrary.LoadAssets(xWeapon.enItemType);
            }
            foreach (Equipment.QuickSlot xSlot in axSlots)
            {
                xWeaponAssetLibrary.LoadAssets(xSlot.GetItemTypeIfAny());
                xSpellAssetLibrary.LoadAssets(xSlot.GetSpellTypeIfAny());
            }
            while (!xEq.HaveSpellAssetsLoaded() || (xEq.xBufferWeapon != null && xEq.xWeapon != null && !xEq.HaveWeaponAssetsLoaded()))
            {
                Thread.Sleep(10);
            }
            // The view is built by now; its weapon layer takes the loaded weapon (a character read
            // from its file had no view when its weapon was equipped).
            _Animations_FillWeaponAnimations(xView);
        }

        /// <summary>
        /// Puts the weapon layer of the player's shown weapon into its attack animations: a bow by
        /// its level through _Animations_EquipBowAnimations, other weapons from the weapon asset
        /// library once their assets have loaded (it waits, so an equip runs it on a thread:
        /// _Animations_FillWeaponAnimations_Thread).
        /// </summary>
        public void _Animations_FillWeaponAnimations(PlayerView xPlayerView, PlayerRenderComponent xAnimlol)
        {
            WeaponInfo xWeapon = xPlayerView.xEquipment.DisplayWeapon;
            if (xWeapon == null)
                return;
            if (xWeapon.enWeaponCategory == WeaponInfo.WeaponCategory.Bow)
            {
                int iLevel = xPlayerView.xEntity.BowLevel;
                _Animations_EquipBowAnimations(xAnimlol, iLevel != 1 ? "Level" + iLevel : "WoodenBow");
                return;
            }
            xWeaponAssetLibrary.LoadAssets(xWeapon.enItemType);
            while (!xWeaponAssetLibrary.IsNullOrLoaded(xWeapon.enItemType))
                Thread.Sleep(10);
            xWeaponAssetLibrary.SetPRCWeapon(xAnimlol, xWeapon.enItemType);
        }

        /// <summary>
        /// Brings the world's quest progress in line with the player who enters it: the item
        /// objectives of the current stages count what this player owns (a client sends its counts
        /// to the host, which recounts and tells the others).
        /// </summary>
        public void _Progress_SynchProgressWithWorld(PlayerView xView)
        {
            Quests.QuestLog xLog = xLocalPlayer.xJournalInfo.xQuestLog;
            foreach (Quests.Quest xQuest in xLog.lxActiveQuests.ToList())
            {
                int iStart = xQuest.GetStartOfCurrentGroup();
                int iEnd = Math.Min(iStart + xQuest.liObjectiveGroups[xQuest.byCurrentObjectiveGroup], xQuest.lxObjectives.Count);
                for (int i = iStart; i < iEnd; i++)
                {
                    Quests.Objective_OwnItems xOwn = xQuest.lxObjectives[i] as Quests.Objective_OwnItems;
                    if (xOwn == null)
                        continue;
                    if (xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
                    {
                        xLog.UpdateCheck_ItemCountChanged_Client(xOwn.enTypeToGet, xQuest.enQuestID, (byte)i);
                        continue;
                    }
                    xOwn.diiAmountPerView[xView.iConnectionIdentifier] = (ushort)xView.xInventory.GetAmount(xOwn.enTypeToGet);
                    xLog.UpdateCheck_RecountItemObjectiveAsNonClient(xOwn, xQuest.enQuestID, (byte)i);
                }
            }
        }

        /// <summary>
        /// Loads the spell assets that are kept loaded for everyone
        /// (SpellAssetLibrary.henOverrideLoading).
        /// </summary>
        public void __PreLoadGlobalAssets()
        {
            foreach (SpellCodex.SpellTypes enSpell in SpellAssets.SpellAssetLibrary.henOverrideLoading.ToList())
                xSpellAssetLibrary.LoadAssets(enSpell);
        }

        /// <summary>
        /// Enters the game over screen (updated by _GameOver_Update, drawn by _State_RenderGameover):
        /// every player gets a selection, a tip is picked for the bag, in arcade mode the score
        /// screen gets the next score reward, and the game over theme plays (or the override set
        /// for this game over).
        /// </summary>
        public void _State_GameOver()
        {
            GameOverControl xControl = xStateMaster.xGameOverControl;
            xStateMaster.enPlayingState = StateMaster.GameplayStates.GameOverScreen;
            xControl.iGameOverCounter = 0;
            xControl.iSpecialTipCounter = 0;
            xControl.iSelection = 0;
            xControl.iPostPressDelay = 0;
            xControl.bHasPressed = false;
            xControl.liPlayersHasPressed.Clear();
            xControl.dixPlayerSelections.Clear();
            foreach (PlayerView xView in dixPlayers.Values)
                xControl.dixPlayerSelections[xView.iConnectionIdentifier] = new GameOverControl.RemoteView();

            if (xControl.lsPreferredTips.Count > 0)
                xControl.sCurrentlyDisplayedTipHandle = xControl.lsPreferredTips[CAS.RandomInVisual.Next(xControl.lsPreferredTips.Count)];
            else
                xControl.sCurrentlyDisplayedTipHandle = "GameOverHint" + (CAS.RandomInVisual.Next(GameOverControl.MaxGenericTips) + 1).ToString("00");
            xControl.xBagTalkTextBatch = new TextBatch(FontManager.GetFont(FontManager.FontType.Reg7), CAS.GetLibraryText("NoticesAndTips", xControl.sCurrentlyDisplayedTipHandle), Color.White);

            if (CAS.GameMode == StateMaster.GameModes.RogueLike)
            {
                xControl.lxRewardsOnGameOver.Clear();
                xControl.xRoguelike_NextReward = ItemCodex.GetItemDescription(xGlobalData.xLocalRoguelikeData.GetNextTotalScoreReward().enReward);
                xControl.bBeatHighScoreThisRun = xGameSessionData.xRogueLikeSession.iScore > xGlobalData.xLocalRoguelikeData.GetHighScore();
                // A run that ends here goes into the local high scores before the screen drains its score.
                if (xGameSessionData.xRogueLikeSession.bInRun)
                    xGlobalData.xLocalRoguelikeData.AddHighScore(new GlobalData.RogueLikePersistentData.HighScoreEntry(xLocalPlayer.sNetworkNickname, xGameSessionData.xRogueLikeSession.iScore, xGameSessionData.xRogueLikeSession.iCurrentFloor));
                // The run's replay ends with it.
                if (xGameSessionData.xRogueLikeSession.bInRun && xInput_Game.xRecordingReplay != null)
                    _RogueLike_Replays_EndRecording(xControl.bBeatHighScoreThisRun);
                xLocalPlayer.xGUIStuff.iDisplayGameOverGold = 0;
                // The floor reached, drawn under the arcade game over's title.
                xControl.xFloorTextTexture = new RC_TextAsTexture(RC_TextAsTexture.TextType.Outlined, FontManager.Bold10, xGameSessionData.xRogueLikeSession.iCurrentFloor.ToString());
                xRenderMaster.AddToPrerenderQueue(xControl.xFloorTextTexture);
            }

            string sTheme = xControl.sOverrideGameOverThemeNextGameOver ?? "GameOver";
            xControl.sOverrideGameOverThemeNextGameOver = null;
            if (sTheme == "Stop")
                xSoundSystem.StopSong(true);
            else
                xSoundSystem.PlaySong(sTheme, false);
        }

        /// <summary>
        /// The host's game over when every player is dead: clients are told (GameOverControl
        /// message, command 0) and the host enters the game over screen itself.
        /// </summary>
        public void _State_GameOverMultiplayer()
        {
            foreach (PlayerView xView in dixPlayers.Values)
            {
                if (xView == xLocalPlayer)
                    continue;
                OutMessage xOut = _Network_CreateMessage();
                xOut.Write(NetworkMessage.MessageTypes.GameOverControl);
                xOut.Write((byte)0);
                _Network_SendMessage(xOut, xView, SequenceChannel.StateStuff_4, NetDeliveryMethod.ReliableOrdered);
            }
            _State_GameOver();
        }

        /// <summary>
        /// True while the local player can act: playing (no game over or zoning) and no cutscene
        /// (an item get animation is one) running.
        /// </summary>
        public bool _State_PlayerHasControl()
        {
            return xStateMaster.enPlayingState == StateMaster.GameplayStates.Playing && xLevelMaster.xZoningHelper.iZoningStateProgress == 0 && !xCutsceneMaster.bInCutscene;
        }

        /// <summary>
        /// After a join started from Steam has connected, moves the main menu to where the join
        /// goes on: the password page when the host asks for one, else character choice.
        /// </summary>
        public void _State_DoSteamConnectAutoNavigate(bool bPasswordNeeded)
        {
            GlobalData.MainMenu xMenu = xGlobalData.xMainMenuData;
            xMenu.bLockInput = false;
            if (bPasswordNeeded)
            {
                xMenu.Transition(GlobalData.MainMenu.MenuLevel.ClientEnterIP);
                xMenu.enClientJoinLevel = GlobalData.MainMenu.ClientJoinLevel.ClientEnterPass;
                xMenu.iMultiplayerSetPasswordSelection = 0;
                xMenu.iClientConnectLevel = 0;
                xMenu.sClientConnectMessage = "Server requires password!";
                xTextInputMaster.lxActiveInputs["ClientInput"].Activate();
                return;
            }
            xMenu.enCharSelectReason = GlobalData.MainMenu.CharSelectReason.MultiPlayerJoin;
            if (CAS.GameMode == StateMaster.GameModes.Story)
                xMenu.Transition(GlobalData.MainMenu.MenuLevel.CharacterSelect);
            else
                xMenu.Transition(GlobalData.MainMenu.MenuLevel.SelectCreateOrRandom);
        }

        /// <summary>
        /// Runs each frame while the local player is in twilight. The block on shifting
        /// (iBlockTwilightTransitionsFor) already counts down in PlayerEntity.Update every frame, in
        /// twilight or not, so nothing more is counted here.
        /// </summary>
        public void UpdateTwilightMode()
        {
        }

        /// <summary>
        /// Gives iAmount of an item to the player. A remote player's item goes to that player
        /// through the host (message 10); the local player gets it in the inventory (coins as
        /// money, a treasure map among the journal's maps), the journal and the quest log, and
        /// with bShowNotice a pickup notice. A health orb heals the player instead.
        /// </summary>
        public bool _Item_PickUp(ItemCodex.ItemTypes enItem, PlayerView xPlayer, ushort iAmount, bool bShowNotice)
        {
            ItemDescription xDES = ItemCodex.GetItemDescription(enItem);
            if (xDES.lenCategory.Contains(ItemCodex.ItemCategories.HealthOrb))
            {
                // The share of max HP that the spell variables give an orb (their one base, named for
                // the arcade, whose BetterHealing treat adds to it), raised by the HealthInsurance
                // talent's percentage a level; the host's heal reaches the others (_Player_Heal).
                float fHeal = SpellVariable.Get(SpellVariable.Handle.Misc_HealthOrbHealingBase_Roguelike);
                if (CAS.GameMode == StateMaster.GameModes.RogueLike && CAS.WorldRogueLikeData.IsTreatCurseEquipped(RogueLikeMode.TreatsCurses.Treat_BetterHealing))
                    fHeal += SpellVariable.Get(SpellVariable.Handle.Misc_HealthOrbHealingFlatPCTIncrease_Treat);
                fHeal *= 1 + SpellVariable.Get(SpellVariable.Handle.Talent_HealthInsurance_HealthOrbValueIncreaseInPCT) / 100f * xPlayer.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_General_HealthInsurance);
                _Player_Heal(xPlayer, (ushort)(xPlayer.xEntity.xBaseStats.iMaxHP * fHeal));
                return true;
            }
            if (xPlayer != xLocalPlayer)
            {
                if (xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Server)
                    return false;
                OutMessage xOut = _Network_CreateMessage();
                xOut.Write((byte)10);
                xOut.Write(xPlayer.iConnectionIdentifier);
                xOut.Write((int)enItem);
                xOut.Write(iAmount);
                _Network_SendMessage(xOut, xPlayer, SequenceChannel.EquipmentChangesOrItemUse_3, NetDeliveryMethod.ReliableOrdered);
                return true;
            }
            Journal xJournal = xPlayer.xJournalInfo;
            if (xDES.lenCategory.Contains(ItemCodex.ItemCategories.OnlyGrantIfUndiscovered) && xJournal.henUniqueDiscoveredItems.Contains(enItem))
                return false;
            if (xDES.lenCategory.Contains(ItemCodex.ItemCategories.Coin))
                xPlayer.xInventory.AddMoney(xDES.iValue * iAmount);
            else if (xDES.lenCategory.Contains(ItemCodex.ItemCategories.TreasureMap))
            {
                // A map goes to the journal as the shop's purchase of one does (ShopMenu): an
                // inventory entry of amount 0, and the level's maps reloaded to mark its spot.
                _TreasureMap_CreateMapEntry(enItem, xPlayer);
                xPlayer.xInventory.AddItem(enItem, 0);
                _Level_LoadLocalMaps(xLevelMaster.xCurrentLevel);
            }
            else
                xPlayer.xInventory.AddItem(enItem, iAmount);
            xJournal.henUniqueDiscoveredItems.Add(enItem);
            xJournal.xQuestLog.UpdateCheck_ItemObtained(enItem, iAmount);
            if (bShowNotice)
            {
                xPlayer.xGUIStuff.lxPickedUpItems.Add(new ItemPickupInfoDisplay(xDES.txDisplayImage, xDES.sFullName, iAmount, 1, CAS.TranslationExists("Items", xDES.sNameLibraryHandle)));
                if (xDES.lenCategory.Contains(ItemCodex.ItemCategories.ItemGetWatcher300))
                    _Item_CreateItemGetWatcher(xPlayer, enItem, 300);
                else if (xDES.lenCategory.Contains(ItemCodex.ItemCategories.ItemGetWatcher90))
                    _Item_CreateItemGetWatcher(xPlayer, enItem, 90);
            }
            return true;
        }

        static readonly Dictionary<string, ItemCodex.ItemCategories> dsenMenuCategories = new Dictionary<string, ItemCodex.ItemCategories>
        {
            { "Consumables", ItemCodex.ItemCategories.Usable }, { "Hats", ItemCodex.ItemCategories.Hat }, { "Facegear", ItemCodex.ItemCategories.Facegear },
            { "OneHanded", ItemCodex.ItemCategories.OneHandedWeapon }, { "TwoHanded", ItemCodex.ItemCategories.TwoHandedWeapon }, { "AllWeapons", ItemCodex.ItemCategories.Weapon },
            { "Shields", ItemCodex.ItemCategories.Shield }, { "Armor", ItemCodex.ItemCategories.Armor }, { "Shoes", ItemCodex.ItemCategories.Shoes },
            { "Accessories", ItemCodex.ItemCategories.Accessory }, { "KeyItems", ItemCodex.ItemCategories.KeyItem }, { "Misc", ItemCodex.ItemCategories.Misc },
            { "Furniture", ItemCodex.ItemCategories.Furniture }, { "Furniture_BigStuff", ItemCodex.ItemCategories.Furniture_Bigstuff }, { "Furniture_Carpets", ItemCodex.ItemCategories.Furniture_Carpet },
            { "Furniture_Chairs", ItemCodex.ItemCategories.Furniture_Chair }, { "Furniture_Decoration", ItemCodex.ItemCategories.Furniture_Decoration }, { "Furniture_Floors", ItemCodex.ItemCategories.Furniture_Flooring },
            { "Furniture_Surfaces", ItemCodex.ItemCategories.Furniture_Surface }, { "Furniture_WallPapers", ItemCodex.ItemCategories.Furniture_WallPaper }, { "Furniture_WallDecor", ItemCodex.ItemCategories.Furniture_WallDecoration },
        };

        /// <summary>True if the item belongs to the menu category of that name ("All" takes every item).</summary>
        static bool _InGameMenu_IsInCategory(ItemDescription xDES, string sCategory)
        {
            return sCategory == "All" || (dsenMenuCategories.ContainsKey(sCategory) && xDES.lenCategory.Contains(dsenMenuCategories[sCategory]));
        }

        /// <summary>
        /// Rebuilds the inventory page's list: the owned items of the chosen category, newest
        /// pickups first, most valuable first, or by name.
        /// </summary>
        public void _InGameMenu_SortInventoryView()
        {
            InGameMenu.InventoryView xInv = xInGameMenu.xInventoryView;
            IEnumerable<Inventory.DisplayItem> lxItems = xLocalPlayer.xInventory.denxInventory.Values.Where(x => x.iAmount > 0 && _InGameMenu_IsInCategory(x.xItemDescription, xInv.enSelectedCategory.ToString()));
            if (xInv.enSorting == InGameMenu.InventoryView.ItemSorting.New)
                lxItems = lxItems.OrderByDescending(x => x.iPickupNumber);
            else if (xInv.enSorting == InGameMenu.InventoryView.ItemSorting.Best)
                lxItems = lxItems.OrderByDescending(x => x.xItemDescription.iValue);
            else
                lxItems = lxItems.OrderBy(x => x.xItemDescription.sFullName);
            xInv.lxSortedInventoryView = lxItems.ToList();
        }

        /// <summary>
        /// Rebuilds the crafting page's list: the recipes the player knows an ingredient of, of
        /// the chosen category (without discovered items when those are hidden), by value, by
        /// completion or by name.
        /// </summary>
        public void _InGameMenu_SortCraftingView()
        {
            InGameMenu.CraftingView xCraft = xInGameMenu.xCraftingView;
            List<Crafting.CraftSystem.DisplayRecipe> lxRecipes = new List<Crafting.CraftSystem.DisplayRecipe>();
            foreach (Crafting.CraftSystem.CraftingRecipe xRecipe in Crafting.CraftSystem.RecipeCollection.Values)
            {
                if (!_InGameMenu_IsInCategory(xRecipe.xItemDescription, xCraft.enSelectedCategory.ToString()))
                    continue;
                if (xCraft.bHideDiscovered && xLocalPlayer.xJournalInfo.henUniqueDiscoveredItems.Contains(xRecipe.xItemDescription.enType))
                    continue;
                Crafting.CraftSystem.DisplayRecipe xDisplay = Crafting.CraftSystem.CraftToDisplayRecipe(xRecipe, xLocalPlayer);
                if (xDisplay != null)
                    lxRecipes.Add(xDisplay);
            }
            if (xCraft.enSorting == InGameMenu.CraftingView.ItemSorting.BestOfAll)
                lxRecipes = lxRecipes.OrderByDescending(x => x.xRecipe.xItemDescription.iValue).ToList();
            else if (xCraft.enSorting == InGameMenu.CraftingView.ItemSorting.BestCompleted)
                lxRecipes = lxRecipes.OrderByDescending(x => x.fFinishPercentage).ThenByDescending(x => x.xRecipe.xItemDescription.iValue).ToList();
            else
                lxRecipes = lxRecipes.OrderBy(x => x.xRecipe.xItemDescription.sFullName).ToList();
            xCraft.lxSortedCraftingView = lxRecipes;
        }

        /// <summary>
        /// Rebuilds the journal's list of people met (the enemy lists are EnemyCodex's sorted
        /// ones), by name.
        /// </summary>
        public void _InGameMenu_SortEnemiesAndShit()
        {
            xInGameMenu.xJournalView.lxSortedNPCDescriptions = xLocalPlayer.xJournalInfo.henKnownNPCs
                .Where(en => NPCCodex.denxDescriptionDict.ContainsKey(en))
                .Select(en => NPCCodex.GetNPCDescription(en))
                .OrderBy(x => x.sFullName).ToList();
        }
    }
}
