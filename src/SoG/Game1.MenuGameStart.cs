/*
 * Starts a play session from the main menu, either as a network client (story or arcade) or
 * offline (story or roguelike). The client paths prepare the local player and then call
 * __Menu_Multiplayer_TheSend, which packs appearance, gear, skills, flags and house data into one
 * reliable message to the server. The offline paths do their loading on a background thread: the
 * entry method raises bInPreGameThread before starting the worker, and the worker lowers it. Every
 * entry method returns at once until xStateMaster.bInitPlayerLoadComplete is set, and each one
 * clears pWaitForPlayerLoad once it has handed off its work.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Threading;
using Lidgren.Network;
using Steamworks;

namespace SoG
{
    /// <summary>
    /// The main class of the game.
    /// </summary>
    public partial class Game1 : Game
    {
        /// <summary>
        /// Client start for story mode. It loads the character from the session's save slot and
        /// starts a new game if that load returns false. Either way it builds the player's view and
        /// sends the join data.
        /// </summary>
        public void __Menu_Multiplayer_SendInfoToServer()
        {
            Console.WriteLine("Arriving in SendInfo!");

            // Until the initial player load has finished there is nothing to send, so the call
            // does nothing. Calling it again later retries.
            if (!xStateMaster.bInitPlayerLoadComplete)
            {
                return;
            }

            bool bResult = this._GameLoading_LoadLocalCharacter(xGameSessionData.iSaveSlot);

            if (!bResult)
            {
                this._Menu_StartNewGame();
            }

            this._Player_InitPlayerView(xLocalPlayer);
            // Unlike the offline story path, the nickname here is taken from the save slot's
            // character name in every case, not only when the load returned false.
            xLocalPlayer.sNetworkNickname = xGlobalData.lxCharacterSaves[xGameSessionData.iSaveSlot].sCharacterName;
            xLocalPlayer.xInputHelper = xInput_Game;
            xRenderMaster.Unload();

            xCamera.Update();

            // TheSend reads the player's equipment, journal and stats directly, so it has to run
            // after the load or new-game step and the view setup above.
            this.__Menu_Multiplayer_TheSend();

            // These menu fields are reset only after the message has been queued.
            xGlobalData.xMainMenuData.iClientConnectLevel = 0;
            xGlobalData.xMainMenuData.pWaitForPlayerLoad = null;
            Console.WriteLine("Now is null!");
            dsiDebugInts["lol"] = 1;
        }

        /// <summary>
        /// Serializes the local player into a single message. Fields are written back to back with
        /// no tags, so a reader must consume them in exactly this order and with these widths. Any
        /// change here needs a matching change on the receiving side.
        /// </summary>
        public void __Menu_Multiplayer_TheSend()
        {
            Console.WriteLine("Arriving in TheSend!");

            // The first byte is the message type, 18, which tells the receiver to decode the rest
            // with this layout.
            byte iMessageType = 18;

            OutMessage xOutMessage = this._Network_CreateMessage();

            xOutMessage.Write(iMessageType);

            // The hairdo goes as an int. Each of the five clothing colors is narrowed to one byte,
            // followed by the gender flag.
            xOutMessage.Write((int)xLocalPlayer.xEquipment.xHairdo.enItemType);
            xOutMessage.Write((byte)xLocalPlayer.xEquipment.xClothingSet.enHairColor);
            xOutMessage.Write((byte)xLocalPlayer.xEquipment.xClothingSet.enSkinColor);
            xOutMessage.Write((byte)xLocalPlayer.xEquipment.xClothingSet.enPonchoColor);
            xOutMessage.Write((byte)xLocalPlayer.xEquipment.xClothingSet.enShirtColor);
            xOutMessage.Write((byte)xLocalPlayer.xEquipment.xClothingSet.enPantColor);
            xOutMessage.Write(xLocalPlayer.xViewStats.bIsMale);

            // Card album entries are prefixed by a UInt16 count, and each entry is written as an
            // int.
            xOutMessage.Write((UInt16)xLocalPlayer.xJournalInfo.henCardAlbum.Count);
            foreach (EnemyCodex.EnemyTypes enCodex in xLocalPlayer.xJournalInfo.henCardAlbum)
            {
                xOutMessage.Write((int)enCodex);
            }
            
            // Twelve equipment slots follow in a fixed order, each as an int item type. An empty
            // slot writes -1, so the field count stays the same whatever is equipped.
            if (xLocalPlayer.xEquipment.xHat != null)
            {
                xOutMessage.Write((int)xLocalPlayer.xEquipment.xHat.enItemType);
            }
            else
            {
                xOutMessage.Write(-1);
            }

            if (xLocalPlayer.xEquipment.xFacegear != null)
            {
                xOutMessage.Write((int)xLocalPlayer.xEquipment.xFacegear.enItemType);
            }
            else
            {
                xOutMessage.Write(-1);
            }

            if (xLocalPlayer.xEquipment.xBufferWeapon != null)
            {
                xOutMessage.Write((int)xLocalPlayer.xEquipment.xBufferWeapon.enItemType);
            }
            else
            {
                xOutMessage.Write(-1);
            }

            if (xLocalPlayer.xEquipment.xShield != null)
            {
                xOutMessage.Write((int)xLocalPlayer.xEquipment.xShield.enItemType);
            }
            else
            {
                xOutMessage.Write(-1);
            }

            if (xLocalPlayer.xEquipment.xArmor != null)
            {
                xOutMessage.Write((int)xLocalPlayer.xEquipment.xArmor.enItemType);
            }
            else
            {
                xOutMessage.Write(-1);
            }

            if (xLocalPlayer.xEquipment.xShoes != null)
            {
                xOutMessage.Write((int)xLocalPlayer.xEquipment.xShoes.enItemType);
            }
            else
            {
                xOutMessage.Write(-1);
            }

            if (xLocalPlayer.xEquipment.xAccessoryA != null)
            {
                xOutMessage.Write((int)xLocalPlayer.xEquipment.xAccessoryA.enItemType);
            }
            else
            {
                xOutMessage.Write(-1);
            }

            if (xLocalPlayer.xEquipment.xAccessoryB != null)
            {
                xOutMessage.Write((int)xLocalPlayer.xEquipment.xAccessoryB.enItemType);
            }
            else
            {
                xOutMessage.Write(-1);
            }

            if (xLocalPlayer.xEquipment.xHatStyle != null)
            {
                xOutMessage.Write((int)xLocalPlayer.xEquipment.xHatStyle.enItemType);
            }
            else
            {
                xOutMessage.Write(-1);
            }


            if (xLocalPlayer.xEquipment.xFacegearStyle != null)
            {
                xOutMessage.Write((int)xLocalPlayer.xEquipment.xFacegearStyle.enItemType);
            }
            else
            {
                xOutMessage.Write(-1);
            }

            if (xLocalPlayer.xEquipment.xWeaponStyle != null)
            {
                xOutMessage.Write((int)xLocalPlayer.xEquipment.xWeaponStyle.enItemType);
            }
            else
            {
                xOutMessage.Write(-1);
            }

            if (xLocalPlayer.xEquipment.xShieldStyle != null)
            {
                xOutMessage.Write((int)xLocalPlayer.xEquipment.xShieldStyle.enItemType);
            }
            else
            {
                xOutMessage.Write(-1);
            }

            xOutMessage.Write(xLocalPlayer.xEquipment.bHideHat);
            xOutMessage.Write(xLocalPlayer.xEquipment.bHideFacegear);

            xOutMessage.Write(xLocalPlayer.xEntity.byCurrentPhaseShiftShape);
            // The ten quickslots are always written in order 1 to 10 through the shared helper,
            // whatever each one holds.
            this.__Network_WriteQuickslot(xOutMessage, xLocalPlayer.xEquipment.xQuickSlot1);
            this.__Network_WriteQuickslot(xOutMessage, xLocalPlayer.xEquipment.xQuickSlot2);
            this.__Network_WriteQuickslot(xOutMessage, xLocalPlayer.xEquipment.xQuickSlot3);
            this.__Network_WriteQuickslot(xOutMessage, xLocalPlayer.xEquipment.xQuickSlot4);
            this.__Network_WriteQuickslot(xOutMessage, xLocalPlayer.xEquipment.xQuickSlot5);
            this.__Network_WriteQuickslot(xOutMessage, xLocalPlayer.xEquipment.xQuickSlot6);
            this.__Network_WriteQuickslot(xOutMessage, xLocalPlayer.xEquipment.xQuickSlot7);
            this.__Network_WriteQuickslot(xOutMessage, xLocalPlayer.xEquipment.xQuickSlot8);
            this.__Network_WriteQuickslot(xOutMessage, xLocalPlayer.xEquipment.xQuickSlot9);
            this.__Network_WriteQuickslot(xOutMessage, xLocalPlayer.xEquipment.xQuickSlot10);

            xOutMessage.Write(xLocalPlayer.sNetworkNickname);

            xOutMessage.Write(xLocalPlayer.xViewStats.iLevel);

            // The skill count goes as one byte. Each entry is then a UInt16 spell type followed by
            // its byte value.
            xOutMessage.Write((byte)xLocalPlayer.xViewStats._denbySkills.Count);

            foreach (KeyValuePair<SpellCodex.SpellTypes, byte> kvpLocalSkill in xLocalPlayer.xViewStats._denbySkills)
            {
                xOutMessage.Write((UInt16)kvpLocalSkill.Key);
                xOutMessage.Write(kvpLocalSkill.Value);
            }

            // An active pet writes its NPC type followed by the pet's own serialization. No pet
            // writes only -1, so the reader must check the type before it reads pet data.
            if (xLocalPlayer.xEquipment.xActivePet != null)
            {
                xOutMessage.Write((int)xLocalPlayer.xEquipment.xActivePet.enNPCType);
                xLocalPlayer.xEquipment.xActivePet.WriteTo(xOutMessage);
            }
            else
            {
                xOutMessage.Write(-1);
            }

            xOutMessage.Write(xLocalPlayer.xEquipment.bHidePet);

            xOutMessage.Write(xLocalPlayer.xViewStats.bRandomizeInRoguelike);
            // The three perk slots come from the global roguelike data rather than from the player
            // object, each as a UInt16.
            xOutMessage.Write((UInt16)this.xGlobalData.xLocalRoguelikeData.enPerkSlot01);
            xOutMessage.Write((UInt16)this.xGlobalData.xLocalRoguelikeData.enPerkSlot02);
            xOutMessage.Write((UInt16)this.xGlobalData.xLocalRoguelikeData.enPerkSlot03);

            // Personal flags use the same scheme as the card album: a UInt16 count, then one
            // UInt16 per flag.
            xOutMessage.Write((UInt16)xLocalPlayer.xJournalInfo.henPersonalFlags.Count);
            foreach (FlagCodex.FlagID enFlagID in xLocalPlayer.xJournalInfo.henPersonalFlags)
            {
                xOutMessage.Write((UInt16)enFlagID);
            }

            // This is true if the player holds at least one home key. In roguelike mode it is true
            // whatever the inventory holds.
            xOutMessage.Write(xLocalPlayer.xInventory.GetAmount(ItemCodex.ItemTypes._KeyItem_PlayerHomeKey) >= 1 || CAS.GameMode == StateMaster.GameModes.RogueLike);

            MemoryStream sHouseConfig = this.xGameSessionData.GetActiveHouseConfig(xLocalPlayer);
            if (sHouseConfig != null)
            {
                // GetBuffer returns the stream's whole backing array, which can be longer than the
                // data. So only Length bytes are sent after the length prefix. Example: capacity
                // 256, Length 100 writes the int 100 and then bytes 0 to 99.
                xOutMessage.Write((int)sHouseConfig.Length);
                xOutMessage.Write(sHouseConfig.GetBuffer(), 0, (int)sHouseConfig.Length);
            }
            else
            {
                // With no house config, a length of 0 is written and no bytes follow.
                xOutMessage.Write(0);
            }

            // Only roguelike mode appends egg and fish data, each with a one-byte count. The
            // reader has to know the game mode to tell whether these fields are there.
            if (CAS.GameMode == StateMaster.GameModes.RogueLike)
            {
                xOutMessage.Write((byte)xGlobalData.xLocalRoguelikeData.lxPersonallyHatchingEggs.Count);
                for (int i = 0; i < xGlobalData.xLocalRoguelikeData.lxPersonallyHatchingEggs.Count; i++)
                {
                    xGlobalData.xLocalRoguelikeData.lxPersonallyHatchingEggs[i].Write(xOutMessage);
                }

                xOutMessage.Write((byte)xGlobalData.xLocalRoguelikeData.henFishesCaughtWithAquariumBuilt.Count);
                foreach (ItemCodex.ItemTypes enFish in xGlobalData.xLocalRoguelikeData.henFishesCaughtWithAquariumBuilt)
                {
                    xOutMessage.Write((Int32)enFish);
                }
            }

            // The failed-connection flag is cleared just before the send.
            xNetworkInfo.bLastConnectionFailed = false;

            System.Console.WriteLine("Before send in TheSend!");
            // The message goes on channel 0 as ReliableOrdered.
            this._Network_SendMessage(xOutMessage, 0, NetDeliveryMethod.ReliableOrdered);
            System.Console.WriteLine("After send!");
        }

        /// <summary>
        /// Client start for arcade mode. It builds a fresh roguelike character from the menu's
        /// creation display and the arcade save instead of a story save slot, then sends the same
        /// join message as the story path.
        /// </summary>
        public void __Menu_Multiplayer_SendInfoToServer_ArcadeMode()
        {
            if (!xStateMaster.bInitPlayerLoadComplete)
            {
                return;
            }

            _Loading_LoadRogueFile("arcademode.sav");

            // Only the top three entries get display work, and never more than exist. With two
            // saved entries the loop runs for i = 0 and 1. An entry with a score of 0 is styled
            // but gets no display.
            for (int i = 0; i < 3 && i < this.xGlobalData.xLocalRoguelikeData.lxHighScoreEntries.Count; i++)
            {
                if (this.xGlobalData.xLocalRoguelikeData.lxHighScoreEntries[i].iScore > 0)
                {
                    this.xGlobalData.xLocalRoguelikeData.lxHighScoreEntries[i].CreateDisplay();
                }
                this.xGlobalData.xLocalRoguelikeData.lxHighScoreEntries[i].StylizeTexts(i);
            }

            xLocalPlayer.sNetworkNickname = this.xGlobalData.xMainMenuData.sRogueName;
            xLocalPlayer.xInputHelper = xInput_Game;

            // The saved display is rebuilt from the creation screen: an empty display, then its
            // clothing set, hair and gender.
            this.xGlobalData.xLocalRoguelikeData.xSavedDisplay = GlobalData.MainMenu.CharacterDisplay.CreateEmpty();
            this.xGlobalData.xLocalRoguelikeData.xSavedDisplay.xClothingSet = this.xGlobalData.xMainMenuData.xCreationDisplay.xClothingSet;
            this.xGlobalData.xLocalRoguelikeData.xSavedDisplay.ChangeHair(this.xGlobalData.xMainMenuData.xCreationDisplay.xHairdo.enItemType);
            this.xGlobalData.xLocalRoguelikeData.xSavedDisplay.bIsMale = this.xGlobalData.xMainMenuData.xCreationDisplay.bIsMale;
            
            // The same appearance is copied onto the player before _Player_InitPlayerView, so the
            // view is built from these values.
            this.xLocalPlayer.xViewStats.bIsMale = this.xGlobalData.xMainMenuData.xCreationDisplay.bIsMale;
            this.xLocalPlayer.xEquipment.xClothingSet = this.xGlobalData.xMainMenuData.xCreationDisplay.xClothingSet;
            this.xLocalPlayer.xEquipment.xHairdo = this.xGlobalData.xMainMenuData.xCreationDisplay.xHairdo;
            this._Player_InitPlayerView(xLocalPlayer);

            RogueLikeUniqueResources.Load();

            xLocalPlayer.xViewStats.bRandomizeInRoguelike = xGameSessionData.xRogueLikeSession.bRandomizeCharacter;

            // Roguelike initialization runs before the starter items are added below.
            this._RogueLike_InitializeRoguelike();

            // Starter kit: wooden shield, wooden sword, stick and toy wand, plus a hat when the
            // pre-order DLC is owned. Only the shield and sword are equipped.
            xLocalPlayer.xInventory.AddItem(ItemCodex.ItemTypes._Shield_WoodenShield, 1);
            xLocalPlayer.xInventory.AddItem(ItemCodex.ItemTypes._OneHanded_WoodenSword, 1);
            xLocalPlayer.xInventory.AddItem(ItemCodex.ItemTypes._TwoHanded_Stick, 1);
            xLocalPlayer.xInventory.AddItem(ItemCodex.ItemTypes._OneHanded_ToyWand, 1);

            if (GlobalData.bOwnsPreOrderHatDLC)
            {
                xLocalPlayer.xInventory.AddItem(ItemCodex.ItemTypes._Hat_ValkyrieHat_Neutral, 1);
            }

            this._Item_Equipped(ItemCodex.ItemTypes._Shield_WoodenShield, xLocalPlayer, false);
            this._Item_Equipped(ItemCodex.ItemTypes._OneHanded_WoodenSword, xLocalPlayer, false);

            // Saved essence becomes an inventory item stack whose amount is iEssence.
            xLocalPlayer.xInventory.AddItem(ItemCodex.ItemTypes._KeyItem_RoguelikeEssence, xGlobalData.xLocalRoguelikeData.iEssence);
            // The money is the client's own saved gold, as the return from a run sets it.
            xLocalPlayer.xInventory.SetMoney(xGlobalData.xLocalRoguelikeData.iSavedGold);

            // Each transferable item adds one copy. A type listed twice adds two.
            foreach (ItemCodex.ItemTypes enItem in xGlobalData.xLocalRoguelikeData.lenAquiredTransferrableItems)
            {
                xLocalPlayer.xInventory.AddItem(enItem, 1);
            }

            // The roguelike session restarts and the base difficulty is set to 1 before the join
            // message goes out.
            xGameSessionData.xRogueLikeSession.NewSession();
            GameSessionData.iBaseDifficulty = 1;

            xLocalPlayer.xInputHelper = xInput_Game;
            xRenderMaster.Unload();
            
            xCamera.Update();
            
            this.__Menu_Multiplayer_TheSend();

            xGlobalData.xMainMenuData.iClientConnectLevel = 0;
            xGlobalData.xMainMenuData.pWaitForPlayerLoad = null;
            return;
        }

        /// <summary>
        /// Offline story start. It runs on the main thread only long enough to stop the music and
        /// queue the load on the thread pool.
        /// </summary>
        public void __Menu_PWSinglePlayerStart()
        {
            if (!xStateMaster.bInitPlayerLoadComplete)
            {
                return;
            }

            this.xSoundSystem.StopSong(true);

            xGlobalData.xMainMenuData.bInPreGameThread = true;
            // An exception in the worker is stored in exceptionFatalError and passed to Crash()
            // rather than lost on the pool thread.
            ThreadPool.QueueUserWorkItem(delegate(object state)
            {
                try
                {
                    this.__Menu_PWSinglePlayerStartThread(null);
                }
                catch (Exception ex)
                {
                    exceptionFatalError = ex;
                    Crash();
                }
            });
            // The wait hook is cleared right after queuing, not when loading ends. Loading
            // progress is signalled only by bInPreGameThread.
            xGlobalData.xMainMenuData.pWaitForPlayerLoad = null;
        }

        public void __Menu_PWSinglePlayerStartThread(Object knark)
        {
            // When this load returns false, the nickname comes from the save slot and a new game
            // is started after the world has loaded.
            bool bLoadedNewVersionOfOldChar = this._GameLoading_LoadLocalCharacter(xGameSessionData.iSaveSlot);

            if (!bLoadedNewVersionOfOldChar)
            {
                xLocalPlayer.sNetworkNickname = xGlobalData.lxCharacterSaves[xGameSessionData.iSaveSlot].sCharacterName;
            }

            xLocalPlayer.xInputHelper = xInput_Game;            
            this._Loading_LoadWorldFromFile(xGameSessionData.iSaveSlot);

            xRenderMaster.Unload();
            this._Network_InitOffline();

            if (!bLoadedNewVersionOfOldChar)
            {
                this._Menu_StartNewGame();
                this._Player_InitPlayerView(xLocalPlayer);
            }
            else
            {
                this._Player_InitPlayerView(xLocalPlayer);
            }

            // The entry point defaults to 0. A spawn chosen in the menu keeps that default. A save
            // point supplies its own target spawn point.
            xLevelMaster.xZoningHelper.iEntryPoint = 0;
            
            // With the spawn menu shown, the zone is looked up from the list by the selected
            // index. Otherwise it comes from the world save's save point.
            if (bShowSpawnInMenu)
            {
                xLevelMaster.xLevelToLoad = LevelBlueprint.GetBlueprint(xGlobalData.xMainMenuData.lenZonesToSpawnIn[xGlobalData.xMainMenuData.iSelectedSpawnPoint]);
            }
            else
            {
                Level.ZoningField xField = SavePoint.GetSpawnPointAsZoningField(xGlobalData.lxWorldSaves[xGameSessionData.iSaveSlot].enSavePointID);
                xLevelMaster.xLevelToLoad = LevelBlueprint.GetBlueprint(xField.enZoneToLoad);

                xLevelMaster.xZoningHelper.iEntryPoint = xField.iTargetSpawnPoint;
            }
                        
            // One ScreenFade object serves as both the render master's current fade and the zoning
            // helper's fade handle. Zoning progress is then set to 1.
            xRenderMaster.xCurrentScreenFade = xLevelMaster.xZoningHelper.xScreenFadeHandle = new ScreenFade(60, true, true);
            xLevelMaster.xZoningHelper.iZoningStateProgress = 1;

            xCamera.Update();
            
            this._Player_LoadAllRequiredAssets(xLocalPlayer);

            this._Progress_SynchProgressWithWorld(xLocalPlayer);

            xGameSessionData.xMainCharacter = xLocalPlayer;
            
            this._State_OnNewSession();

            this.__PreLoadGlobalAssets();


            // Polls bInContentLoad every 10 ms. The post-increment check allows at most 1000
            // sleeps, so the wait ends after about 10 seconds even if loading is still running.
            int iDeath = 0;
            while (xLevelMaster.bInContentLoad && iDeath++ < 1000)
            {
                System.Threading.Thread.Sleep(10);
            }

            // The pre-game flag is cleared only after that wait.
            xGlobalData.xMainMenuData.bInPreGameThread = false;


            Program.game.bLoadedCharDebug = true;
            Program.game.bLoadedWorldDebug = true;
            return;
        }

        /// <summary>
        /// Offline roguelike start. It follows the same pattern as the story start, but uses a
        /// named thread from xThreadManager, which must be started explicitly.
        /// </summary>
        public void __Menu_PWRogueLikeSingleStart()
        {
            if (!xStateMaster.bInitPlayerLoadComplete)
            {
                return;
            }

            this.xSoundSystem.StopSong(true);

            xGlobalData.xMainMenuData.bInPreGameThread = true;
            xThreadManager.CreateNewThread("RogueLikeStart", delegate(object state)
            {
                try
                {
                    this.__Menu_PWRogueLikeSingleStartThread(null);
                }
                catch (Exception ex)
                {
                    exceptionFatalError = ex;
                    Crash();
                }
            }).Start();
            xGlobalData.xMainMenuData.pWaitForPlayerLoad = null;
        }

        /// <summary>
        /// Worker for the offline roguelike start. It builds the character from the creation
        /// display and targets the New Arcadia zone at entry point 0.
        /// </summary>
        public void __Menu_PWRogueLikeSingleStartThread(Object knark)
        {
            xLocalPlayer.sNetworkNickname = this.xGlobalData.xMainMenuData.sRogueName;
            xLocalPlayer.xInputHelper = xInput_Game;
            
            xRenderMaster.Unload();
            this._Network_InitOffline();

            RogueLikeUniqueResources.Load();

            xLocalPlayer.xViewStats.bRandomizeInRoguelike = xGameSessionData.xRogueLikeSession.bRandomizeCharacter;

            this._Menu_StartNewGame();

            // The creation display's appearance is assigned after _Menu_StartNewGame and before
            // the view is built.
            this.xLocalPlayer.xViewStats.bIsMale = this.xGlobalData.xMainMenuData.xCreationDisplay.bIsMale;
            this.xLocalPlayer.xEquipment.xClothingSet = this.xGlobalData.xMainMenuData.xCreationDisplay.xClothingSet;
            this.xLocalPlayer.xEquipment.xHairdo = this.xGlobalData.xMainMenuData.xCreationDisplay.xHairdo;
            this._Player_InitPlayerView(xLocalPlayer);

            xGameSessionData.xRogueLikeSession.NewSession();

            xLevelMaster.xLevelToLoad = LevelBlueprint.GetBlueprint(Level.ZoneEnum.RogueLike_NewArcadia);
            xLevelMaster.xZoningHelper.iEntryPoint = 0;

            xRenderMaster.xCurrentScreenFade = xLevelMaster.xZoningHelper.xScreenFadeHandle = new ScreenFade(60, true, true);
            xLevelMaster.xZoningHelper.iZoningStateProgress = 1;

            xCamera.Update();

            this._Player_LoadAllRequiredAssets(xLocalPlayer);

            xGameSessionData.xMainCharacter = xLocalPlayer;

            this.__PreLoadGlobalAssets();

            // In roguelike start the flag is cleared before the session and roguelike
            // initialization and the starter gear below have run; the menu's zoning also waits
            // for this thread's end ("RogueLikeStart"), so the first spawn comes after them.
            xGlobalData.xMainMenuData.bInPreGameThread = false;

            this._State_OnNewSession();
            // As in arcade mode, roguelike initialization comes before the starter kit, which is
            // the same four items, DLC hat and two equips.
            this._RogueLike_InitializeRoguelike();

            xLocalPlayer.xInventory.AddItem(ItemCodex.ItemTypes._Shield_WoodenShield, 1);
            xLocalPlayer.xInventory.AddItem(ItemCodex.ItemTypes._OneHanded_WoodenSword, 1);
            xLocalPlayer.xInventory.AddItem(ItemCodex.ItemTypes._TwoHanded_Stick, 1);
            xLocalPlayer.xInventory.AddItem(ItemCodex.ItemTypes._OneHanded_ToyWand, 1);

            if (GlobalData.bOwnsPreOrderHatDLC)
            {
                xLocalPlayer.xInventory.AddItem(ItemCodex.ItemTypes._Hat_ValkyrieHat_Neutral, 1);
            }

            this._Item_Equipped(ItemCodex.ItemTypes._Shield_WoodenShield, xLocalPlayer, false);
            this._Item_Equipped(ItemCodex.ItemTypes._OneHanded_WoodenSword, xLocalPlayer, false);

            // Saved essence again becomes an item stack of size iEssence.
            xLocalPlayer.xInventory.AddItem(ItemCodex.ItemTypes._KeyItem_RoguelikeEssence, xGlobalData.xLocalRoguelikeData.iEssence);
            
            // If a saved quest exists and the first active quest is marked to reset in Arcadia,
            // the log is replaced by a fresh instance of the saved quest. The HUD is re-pointed
            // only when it was already tracking a quest.
            if (xGlobalData.xLocalRoguelikeData.enActiveQuest != Quests.QuestCodex.QuestID.None)
            {
                if (xLocalPlayer.xJournalInfo.xQuestLog.lxActiveQuests[0].bResetInArcadia)
                {
                    xLocalPlayer.xJournalInfo.xQuestLog.lxActiveQuests.Clear();
                    xLocalPlayer.xJournalInfo.xQuestLog.lxActiveQuests.Add(Quests.QuestCodex.GetQuestInstance(xGlobalData.xLocalRoguelikeData.enActiveQuest));

                    if (xHUD.xTrackedQuest != null && xLocalPlayer.xJournalInfo.xQuestLog.lxActiveQuests.Count > 0)
                    {
                        xHUD.xTrackedQuest = xLocalPlayer.xJournalInfo.xQuestLog.lxActiveQuests[0];
                    }
                }
            }


            // Transferable items are added one copy per list entry, and difficulty starts at 1.
            foreach (ItemCodex.ItemTypes enItem in xGlobalData.xLocalRoguelikeData.lenAquiredTransferrableItems)
            {
                xLocalPlayer.xInventory.AddItem(enItem, 1);
            }

            GameSessionData.iBaseDifficulty = 1;

            // All three high score entries are styled by rank index, with no score check.
            for (int i = 0; i < 3; i++)
            {
                this.xGlobalData.xLocalRoguelikeData.lxHighScoreEntries[i].StylizeTexts(i);
            }
        }
    }
}
