/*
 * Writes the local player's character to a binary slot file and reads a world slot file back into
 * the session, with a version check and an autosave that ties the writers together. The autosave
 * writes the character file, then the world file, then updates the slot summaries in the global
 * data, and saves the global file last. Each collection in a file is stored as a count followed by
 * its entries. Reading relies on the exact order and field widths that the writer used. When the
 * world file is loaded, each target collection is cleared before it is refilled, so values from an
 * earlier session are not mixed in.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace SoG
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>The newest character file layout: the one _Loading_LoadCharacterFromFile reads in full.</summary>
        public const int iCharacterFileIteration = 75;

        /// <summary>
        /// Turns an equipment slot into its item-type id, writing the Null type for an empty slot
        /// so the reader still finds exactly one int for that slot.
        /// </summary>
        static int _Saving_TypeOf(EquipmentInfo xInfo)
        {
            return xInfo == null ? (int)ItemCodex.ItemTypes.Null : (int)xInfo.enItemType;
        }

        /// <summary>
        /// Writes the local player's character to its slot (layout iCharacterFileIteration),
        /// field for field as _Loading_LoadCharacterFromFile reads it back.
        /// </summary>
        public void _Saving_SaveCharacterToFile(int iFileSlot)
        {
            // The Characters folder is created first so the FileStream below has a directory to
            // open the file in.
            if (!Directory.Exists(sAppData + "Characters/"))
                Directory.CreateDirectory(sAppData + "Characters/");
            // When the space check for 100,000 fails, the method returns before anything is
            // opened, so the file already in the slot is left untouched.
            if (!_Saving_HasEnoughSpace(sAppData, 100 * 1000))
                return;
            PlayerView xView = xLocalPlayer;
            Equipment xEq = xView.xEquipment;
            Journal xJournal = xView.xJournalInfo;
            // For slot 2 this gives sAppData + "Characters/2.cha"; the writer works on that name
            // plus ".temp".
            string sPath = sAppData + "Characters/" + iFileSlot + ".cha";
            // All writing goes to the .temp file. It is copied over the real file only after the
            // using block has closed it, so an exception part way through leaves the previous .cha
            // intact.
            using (BinaryWriter bw = new BinaryWriter(new FileStream(sPath + ".temp", FileMode.Create, FileAccess.Write)))
            {
                // The layout number comes first; _Loading_CompareCharacterVersion reads only these
                // four bytes.
                bw.Write(iCharacterFileIteration);
                bw.Write(_Saving_TypeOf(xEq.xHat));
                bw.Write(_Saving_TypeOf(xEq.xFacegear));
                bw.Write(xEq.chBodyType);
                bw.Write((int)xEq.xHairdo.enItemType);
                // The array fixes the order of these ten slots in the file, and the reader has to
                // take them in the same order.
                foreach (EquipmentInfo xInfo in new EquipmentInfo[] { xEq.xWeapon, xEq.xShield, xEq.xArmor, xEq.xShoes, xEq.xAccessoryA, xEq.xAccessoryB, xEq.xHatStyle, xEq.xFacegearStyle, xEq.xWeaponStyle, xEq.xShieldStyle })
                    bw.Write(_Saving_TypeOf(xInfo));
                bw.Write(xEq.bHideHat);
                bw.Write(xEq.bHideFacegear);
                bw.Write((int)xEq.enLastOneHand);
                bw.Write((int)xEq.enLastTwoHand);
                bw.Write((int)xEq.enLastBow);
                // The ten quick slots go out in order 1 to 10, each in the form
                // __Saving_WriteQuickslot gives it.
                foreach (Equipment.QuickSlot xSlot in new Equipment.QuickSlot[] { xEq.xQuickSlot1, xEq.xQuickSlot2, xEq.xQuickSlot3, xEq.xQuickSlot4, xEq.xQuickSlot5, xEq.xQuickSlot6, xEq.xQuickSlot7, xEq.xQuickSlot8, xEq.xQuickSlot9, xEq.xQuickSlot10 })
                    __Saving_WriteQuickslot(bw, xSlot);
                // Each of the five colours is narrowed to a single byte.
                bw.Write((byte)xEq.xClothingSet.enHairColor);
                bw.Write((byte)xEq.xClothingSet.enSkinColor);
                bw.Write((byte)xEq.xClothingSet.enPonchoColor);
                bw.Write((byte)xEq.xClothingSet.enShirtColor);
                bw.Write((byte)xEq.xClothingSet.enPantColor);
                bw.Write(xView.xViewStats.bIsMale);
                bw.Write(xView.sNetworkNickname);

                // From here on every collection is a count followed by its entries. The count is
                // an int, ushort or byte depending on the collection, and the reader must use the
                // same width.
                bw.Write(xView.xInventory.denxInventory.Count);
                foreach (KeyValuePair<ItemCodex.ItemTypes, Inventory.DisplayItem> kvp in xView.xInventory.denxInventory)
                {
                    bw.Write((int)kvp.Key);
                    bw.Write(kvp.Value.iAmount);
                    bw.Write(kvp.Value.iPickupNumber);
                }
                // The static pickup-number counter is stored next to the per-item pickup numbers
                // written above.
                bw.Write(Inventory.DisplayItem.PickupNumberPool);
                bw.Write(xView.xInventory.deniSoldItems.Count);
                foreach (KeyValuePair<ItemCodex.ItemTypes, int> kvp in xView.xInventory.deniSoldItems)
                {
                    bw.Write((int)kvp.Key);
                    bw.Write(kvp.Value);
                }
                bw.Write(xJournal.henCardAlbum.Count);
                foreach (EnemyCodex.EnemyTypes en in xJournal.henCardAlbum)
                    bw.Write((int)en);
                bw.Write(xJournal.lxTreasureMaps.Count);
                // Treasure maps are kept only as their id, narrowed to a short, not as whole
                // entries.
                foreach (TreasureMapEntry xMap in xJournal.lxTreasureMaps)
                    bw.Write((short)xMap.enMapID);
                bw.Write(xJournal.lenFoundTreasures.Count);
                foreach (TreasureMapEntry.TreasureMapID en in xJournal.lenFoundTreasures)
                    bw.Write((short)en);
                bw.Write(xView.xViewStats._denbySkills.Count);
                // Skill keys are narrowed to ushort and their levels are written as one byte each.
                foreach (KeyValuePair<SpellCodex.SpellTypes, byte> kvp in xView.xViewStats._denbySkills)
                {
                    bw.Write((ushort)kvp.Key);
                    bw.Write(kvp.Value);
                }
                bw.Write(xView.xViewStats.iLevel);
                bw.Write(xView.xViewStats.iEXP);
                bw.Write(xView.xViewStats.iEXPForNext);
                bw.Write(xView.xViewStats.iEXPForPrevious);
                bw.Write(xView.xViewStats.iTalentPoints);
                bw.Write(xView.xViewStats.iSkillPointsSilver);
                bw.Write(xView.xViewStats.iSkillPointsGold);
                bw.Write(xView.xInventory.GetMoney());

                // The pet count is a single byte, so it can hold 0 to 255. Each pet's data comes
                // from its own PetInfo.WriteTo.
                bw.Write((byte)xJournal.denxOwnedPets.Count);
                foreach (KeyValuePair<NPCCodex.NPCTypes, PetInfo> kvp in xJournal.denxOwnedPets)
                {
                    bw.Write((int)kvp.Key);
                    kvp.Value.WriteTo(bw);
                }
                // No active pet is stored as 0 instead of an NPC type.
                bw.Write(xEq.xActivePet == null ? 0 : (int)xEq.xActivePet.enNPCType);
                bw.Write(xEq.bHidePet);
                bw.Write((ushort)xJournal.xQuestLog.henQuestsCompletedOnThisCharacter.Count);
                foreach (Quests.QuestCodex.QuestID en in xJournal.xQuestLog.henQuestsCompletedOnThisCharacter)
                    bw.Write((ushort)en);
                bw.Write((ushort)xJournal.henKnownEnemies.Count);
                foreach (EnemyCodex.EnemyTypes en in xJournal.henKnownEnemies)
                    bw.Write((int)en);
                bw.Write((ushort)xJournal.denxChallengeRecords.Count);
                foreach (KeyValuePair<ChallengeDataHolder.ChallangeType, ChallengeRecord> kvp in xJournal.denxChallengeRecords)
                {
                    bw.Write((ushort)kvp.Key);
                    // Each challenge record writes its own body after the ushort key.
                    kvp.Value.WriteToBinary(bw);
                }
                bw.Write(xJournal.iArrowGameHighscore);
                bw.Write((ushort)xJournal.henAwardedTrophies.Count);
                foreach (Trophies.TrophyTypes en in xJournal.henAwardedTrophies)
                    bw.Write((ushort)en);
                // The three item sets are written in a fixed order: discovered, crafted, then
                // fish. Each has a ushort count followed by int ids.
                foreach (HashSet<ItemCodex.ItemTypes> henItems in new HashSet<ItemCodex.ItemTypes>[] { xJournal.henUniqueDiscoveredItems, xJournal.henUniqueCraftedItems, xJournal.henUniqueFishies })
                {
                    bw.Write((ushort)henItems.Count);
                    foreach (ItemCodex.ItemTypes en in henItems)
                        bw.Write((int)en);
                }
                bw.Write((ushort)xJournal.deniMonstersKilled.Count);
                foreach (KeyValuePair<EnemyCodex.EnemyTypes, int> kvp in xJournal.deniMonstersKilled)
                {
                    bw.Write((int)kvp.Key);
                    bw.Write(kvp.Value);
                }
                // The maximum number of potions and the equipped count are each one byte; every
                // equipped potion is stored only by its type.
                bw.Write((byte)xView.xInventory.iMaxPotions);
                bw.Write((byte)xView.xInventory.lxEquippedPotions.Count);
                foreach (Inventory.EquippedPotion xPotion in xView.xInventory.lxEquippedPotions)
                    bw.Write((int)xPotion.enType);
                bw.Write(xJournal.iBirthdayMonth);
                bw.Write(xJournal.iBirthdayDay);
                bw.Write(xJournal.iCollectorID);
                bw.Write(xView.iLastAutoSaveAt);
                bw.Write(xView.iSaveCarousel);
                bw.Write(xView.iTimePlayed);
                bw.Write(xView.xEntity.byCurrentPhaseShiftShape);
                bw.Write((ushort)xView.dsfArbitraryPersistentCharacterValues.Count);
                // Keys go out as length-prefixed strings, which BinaryReader.ReadString can read
                // back, each followed by a float.
                foreach (KeyValuePair<string, float> kvp in xView.dsfArbitraryPersistentCharacterValues)
                {
                    bw.Write(kvp.Key);
                    bw.Write(kvp.Value);
                }
                bw.Write((ushort)xJournal.henPersonalFlags.Count);
                foreach (FlagCodex.FlagID en in xJournal.henPersonalFlags)
                    bw.Write((ushort)en);
                // Each house is written as its byte key, a uint length and then the raw bytes, so
                // a reader knows where one house ends and the next begins.
                bw.Write((byte)xGameSessionData.dbyxLocalHousingConfiguration.Count);
                foreach (KeyValuePair<byte, MemoryStream> kvp in xGameSessionData.dbyxLocalHousingConfiguration)
                {
                    // ToArray copies the whole stream content whatever its current Position is.
                    byte[] abyHouse = kvp.Value.ToArray();
                    bw.Write(kvp.Key);
                    bw.Write((uint)abyHouse.Length);
                    bw.Write(abyHouse);
                }
            }
            // The real file is overwritten only after the complete temporary file exists, and the
            // temporary file is removed afterwards.
            File.Copy(sPath + ".temp", sPath, true);
            File.Delete(sPath + ".temp");
        }

        /// <summary>Loads the local player's character of a save slot, from no stored values (its file holds all of its own); false if there is none or it could not be read.</summary>
        public bool _GameLoading_LoadLocalCharacter(int iSaveSlot)
        {
            // The dictionary is emptied before the load, so values from a character loaded earlier
            // are gone whether or not the load succeeds.
            xLocalPlayer.dsfArbitraryPersistentCharacterValues.Clear();
            return _Loading_LoadCharacterFromFile(iSaveSlot);
        }

        /// <summary>
        /// True unless the slot's character file was written by a newer version than
        /// iCharacterFileIteration + iLeeway (a slot without a file passes).
        /// </summary>
        public bool _Loading_CompareCharacterVersion(int iSaveSlot, int iLeeway)
        {
            // The path is built the same way as in the writer, so slot 2 reads Characters/2.cha.
            string sPath = sAppData + "Characters/" + iSaveSlot + ".cha";
            if (!File.Exists(sPath))
                return true;
            using (BinaryReader br = new BinaryReader(new FileStream(sPath, FileMode.Open, FileAccess.Read)))
            {
                // A file shorter than four bytes cannot hold the layout int, so it is rejected
                // instead of passed.
                if (br.BaseStream.Length < 4)
                    return false;
                // With the layout at 75 and a leeway of 2, files marked 77 or lower pass, and a
                // file marked 78 is refused.
                return br.ReadInt32() <= iCharacterFileIteration + iLeeway;
            }
        }

        /// <summary>A character load failed half way: the local player starts over as a new character.</summary>
        public void _ResetCharacterLoadAfterReject()
        {
            _Menu_StartNewGame();
        }

        /// <summary>
        /// Reads a world file back in the order _Saving_SaveWorldToFile writes it. A slot without
        /// a file leaves the session as it is (a new world) and answers false.
        /// </summary>
        public bool _Loading_LoadWorldFromFile(int iFileSlot)
        {
            // World files live in their own folder with the .wld extension, named by slot number.
            string sPath = sAppData + "Worlds/" + iFileSlot + ".wld";
            if (!File.Exists(sPath))
                return false;
            using (BinaryReader br = new BinaryReader(new FileStream(sPath, FileMode.Open, FileAccess.Read)))
            {
                // The first int is read and discarded, which moves the stream past it so the
                // fields that follow line up.
                br.ReadInt32();
                xGameSessionData.enSavePoint = (SavePoint.SavePointID)br.ReadInt32();
                // The difficulty is a static on GameSessionData, not a field of this session
                // object.
                GameSessionData.iBaseDifficulty = br.ReadInt32();

                // The flags are cleared first, so only the flags from this file are active
                // afterwards.
                xGameSessionData.henActiveFlags.Clear();
                ushort iFlags = br.ReadUInt16();
                for (int i = 0; i < iFlags; i++)
                    xGameSessionData.henActiveFlags.Add((FlagCodex.FlagID)br.ReadUInt16());

                Quests.QuestLog questLog = xLocalPlayer.xJournalInfo.xQuestLog;
                questLog.lxActiveQuests.Clear();
                int iCount = br.ReadInt32();
                for (int i = 0; i < iCount; i++)
                {
                    // Each quest is built fresh from its id. The number of values read per
                    // objective comes from that quest's objective list, not from the file, so the
                    // list must match the one used when the file was written.
                    Quests.Quest xQuest = Quests.QuestCodex.GetQuestInstance((Quests.QuestCodex.QuestID)br.ReadUInt16());
                    xQuest.byCurrentObjectiveGroup = br.ReadByte();
                    foreach (Quests.QuestObjective xObjective in xQuest.lxObjectives)
                    {
                        xObjective.bFinished = br.ReadBoolean();
                        for (int k = 0; k < xObjective.liAlterableValues.Count; k++)
                            xObjective.liAlterableValues[k] = br.ReadUInt16();
                    }
                    questLog.lxActiveQuests.Add(xQuest);
                }
                questLog.lxCompletedQuests.Clear();
                iCount = br.ReadInt32();
                for (int i = 0; i < iCount; i++)
                {
                    Quests.Quest xQuest = Quests.QuestCodex.GetQuestInstance((Quests.QuestCodex.QuestID)br.ReadUInt16());
                    // Completed quests store no objective group and no finished flags, only the
                    // alterable values.
                    foreach (Quests.QuestObjective xObjective in xQuest.lxObjectives)
                        for (int k = 0; k < xObjective.liAlterableValues.Count; k++)
                            xObjective.liAlterableValues[k] = br.ReadUInt16();
                    questLog.lxCompletedQuests.Add(xQuest);
                }

                Quests.QuestCodex.QuestID enTracked = (Quests.QuestCodex.QuestID)br.ReadUInt16();
                // The tracked quest is looked up only among active quests. If none has that id,
                // Find returns null and no quest is tracked.
                xHUD.xTrackedQuest = questLog.lxActiveQuests.Find(xQuest => xQuest.enQuestID == enTracked);

                xLocalPlayer.xJournalInfo.denbyKeys.Clear();
                iCount = br.ReadInt32();
                for (int i = 0; i < iCount; i++)
                {
                    Level.WorldRegion enRegion = (Level.WorldRegion)br.ReadInt32();
                    // Keys are assigned through the indexer, so if a region appears twice the last
                    // value wins instead of throwing.
                    xLocalPlayer.xJournalInfo.denbyKeys[enRegion] = br.ReadByte();
                }

                xGameSessionData.dSeasons.Clear();
                ushort iSeasons = br.ReadUInt16();
                for (int i = 0; i < iSeasons; i++)
                {
                    Level.ZoneEnum enZone = (Level.ZoneEnum)br.ReadInt32();
                    // Each zone's season is stored as a one-byte render pass value.
                    xGameSessionData.dSeasons[enZone] = (RenderMaster.PlayfieldRenderPass)br.ReadByte();
                }

                xGameSessionData.enSavePoint = (SavePoint.SavePointID)br.ReadInt32();

                xGameSessionData.dsfArbitraryPersistentValues.Clear();
                ushort iValues = br.ReadUInt16();
                for (int i = 0; i < iValues; i++)
                {
                    // The keys are length-prefixed strings, read back in the form
                    // BinaryWriter.Write(string) stores them.
                    string sKey = br.ReadString();
                    xGameSessionData.dsfArbitraryPersistentValues[sKey] = br.ReadSingle();
                }
            }
            // True is returned only once the whole file has been read; a read error is not caught
            // here.
            return true;
        }

        /// <summary>
        /// The automatic save after zoning and at story events: in story mode (not in a replay)
        /// the character and world of the current slot are written, and the slot list with its
        /// save point.
        /// </summary>
        public void _Saving_DoTheAutoSaveBoom()
        {
            // Only story mode saves, and never while a replay is playing.
            if (CAS.GameMode != StateMaster.GameModes.Story || CAS.PlayingReplay != null)
                return;
            int iSlot = xGameSessionData.iSaveSlot;
            // The character is written before the world, and both use the session's current slot.
            _Saving_SaveCharacterToFile(iSlot);
            _Saving_SaveWorldToFile(iSlot);
            // The summaries are updated only when the slot falls inside lxWorldSaves. The index is
            // also used on lxCharacterSaves, so that list must be at least as long.
            if (iSlot < xGlobalData.lxWorldSaves.Count)
            {
                xGlobalData.lxWorldSaves[iSlot].enSavePointID = xGameSessionData.enSavePoint;
                xGlobalData.lxCharacterSaves[iSlot].iLevel = xLocalPlayer.xViewStats.iLevel;
                xGlobalData.lxCharacterSaves[iSlot].iTimePlayedInFrames = xLocalPlayer.iTimePlayed;
            }
            // The global file is written last so that it already holds the updated save point,
            // level and play time.
            _Saving_SaveGlobalToFile();
        }
    }
}
