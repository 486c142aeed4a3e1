/*
 * Loads a character save from the slot's ".cha" file under the app data folder into the local
 * player, reading one binary field after another in the file's fixed order. The version number
 * read first decides which later blocks exist, so each read is gated on it. Once the reader is
 * closed, a run of fixups adjusts the loaded state for older files: replacing retired item types,
 * refunding or rebuilding skill points, and granting items tied to trophies or DLC. Any exception,
 * whether from reading or from a fixup, ends in the catch block, which stores the message, resets
 * the character and returns false. ShuffleInventory carries an item's count and pickup number over
 * to its replacement type.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace SoG
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        #region Public stuff

        #region Load character
        /// <summary>
        /// Returns false when the slot's file is missing or loading throws, and true after a full
        /// load or an early appearance-only stop. When bAppearanceOnly is set, the stop comes right
        /// after the nickname. For version 66 and later that is just after the look fields. For
        /// older files it comes much later, after inventory, cards, skills, level, pets and journal
        /// data have already been applied to the local player.
        /// </summary>
        public bool _Loading_LoadCharacterFromFile(Int32 iFileSlot, bool bAppearanceOnly = false)
        {
            // The check happens before any stream is opened, so this early return has nothing to
            // close.
            if (!File.Exists(@sAppData + "Characters/" + iFileSlot + ".cha"))
            {
                return false;
            }

            // Every return inside the try closes xReader by hand, and the catch closes it too.
            // Closing the BinaryReader also closes this FileStream.
            FileStream xStream = new FileStream(@sAppData + "Characters/" + iFileSlot + ".cha", FileMode.Open, FileAccess.Read);
            BinaryReader xReader = new BinaryReader(xStream);
            int i, j;
            ItemCodex.ItemTypes enItemType;
            Int32 iBuffer;
            UInt16 ui2Buffer;
            ItemCodex.ItemTypes enEquipShield = ItemCodex.ItemTypes.Null;
            
            try
            {
                // The file has no field markers, so every later block is present only from the
                // version that compares against this number. A skipped read simply means those
                // bytes are not in older files, and that keeps the stream aligned.
                Int32 iSaveFileVersion = xReader.ReadInt32();

                // C# evaluates arguments left to right, so the first Int32 in the file is passed
                // as the first argument and the second as the second.
                _Item_EquipHatAndFacegear((ItemCodex.ItemTypes)xReader.ReadInt32(), (ItemCodex.ItemTypes)xReader.ReadInt32(), xLocalPlayer);

                xLocalPlayer.xEquipment.chBodyType = xReader.ReadChar();

                // The hairdo value takes four bytes in every version. Only from version 17 is it
                // turned into a hairdo, while older files just consume it into iBuffer.
                iBuffer = xReader.ReadInt32();
                if (iSaveFileVersion < 17)
                { if (iBuffer < 160500) iBuffer = 160000; else iBuffer = 160500; }
                else
                { xLocalPlayer.xEquipment.xHairdo = HairdoCodex.GetHairdoInfo((ItemCodex.ItemTypes)iBuffer); }
                // Each slot is set to null before _Item_Equipped runs with the saved type. This
                // means the slot does not start out holding whatever the local player had before
                // this load. The same pattern repeats for shield, armor, shoes, accessories and
                // styles.
                xLocalPlayer.xEquipment.xBufferWeapon = null;
                _Item_Equipped((ItemCodex.ItemTypes)xReader.ReadInt32(), xLocalPlayer, false);
                xLocalPlayer.xEquipment.xShield = null;
                // The shield type read here is also kept in enEquipShield.
                _Item_Equipped(enEquipShield = (ItemCodex.ItemTypes)xReader.ReadInt32(), xLocalPlayer, false);

                if (iSaveFileVersion >= 20)
                {
                    xLocalPlayer.xEquipment.xArmor = null;
                    _Item_Equipped((ItemCodex.ItemTypes)xReader.ReadInt32(), xLocalPlayer, false);
                    xLocalPlayer.xEquipment.xShoes = null;
                    _Item_Equipped((ItemCodex.ItemTypes)xReader.ReadInt32(), xLocalPlayer, false);
                    xLocalPlayer.xEquipment.xAccessoryA = null;
                    // The accessory calls name their target slot explicitly, Accessory1 then
                    // Accessory2, in file order.
                    _Item_Equipped((ItemCodex.ItemTypes)xReader.ReadInt32(), Equipment.EquipSlot.Accessory1, xLocalPlayer, false);
                    xLocalPlayer.xEquipment.xAccessoryB = null;
                    _Item_Equipped((ItemCodex.ItemTypes)xReader.ReadInt32(), Equipment.EquipSlot.Accessory2, xLocalPlayer, false);
                }

                if (iSaveFileVersion >= 34)
                {
                    xLocalPlayer.xEquipment.xHatStyle = null;
                    _Item_Equipped((ItemCodex.ItemTypes)xReader.ReadInt32(), Equipment.EquipSlot.HatStyle, xLocalPlayer, false);
                    xLocalPlayer.xEquipment.xFacegearStyle = null;
                    enItemType = (ItemCodex.ItemTypes)xReader.ReadInt32();
                    // The facegear style is always read so the stream stays aligned. It is
                    // equipped only when no hat style is set or the hat style's bDoubleSlot is
                    // false; otherwise the value read is discarded.
                    if (xLocalPlayer.xEquipment.xHatStyle == null || !xLocalPlayer.xEquipment.xHatStyle.bDoubleSlot)
                        _Item_Equipped(enItemType, Equipment.EquipSlot.FacegearStyle, xLocalPlayer, false);
                }

                if (iSaveFileVersion >= 58)
                {
                    //When none, we have to leave it at null
                    xLocalPlayer.xEquipment.xWeaponStyle = null;
                    enItemType = (ItemCodex.ItemTypes)xReader.ReadInt32();
                    // A saved Null is not passed to _Item_Equipped, so the slot keeps the null set
                    // just above.
                    if (enItemType != ItemCodex.ItemTypes.Null)
                        _Item_Equipped(enItemType, Equipment.EquipSlot.WeaponStyle, xLocalPlayer, false);

                    xLocalPlayer.xEquipment.xShieldStyle = null;
                    enItemType = (ItemCodex.ItemTypes)xReader.ReadInt32();
                    if (enItemType != ItemCodex.ItemTypes.Null)
                        _Item_Equipped(enItemType, Equipment.EquipSlot.ShieldStyle, xLocalPlayer, false);
                }

                // The hide flags from version 35 sit after the version 58 style block, because
                // reads follow the byte layout rather than version order.
                if (iSaveFileVersion >= 35)
                {
                    xLocalPlayer.xEquipment.bHideHat = xReader.ReadBoolean();
                    xLocalPlayer.xEquipment.bHideFacegear = xReader.ReadBoolean();
                }

                // The last one-hand, two-hand and bow types are read in every version, in that
                // order.
                xLocalPlayer.xEquipment.enLastOneHand = (ItemCodex.ItemTypes)xReader.ReadInt32();
                xLocalPlayer.xEquipment.enLastTwoHand = (ItemCodex.ItemTypes)xReader.ReadInt32();
                xLocalPlayer.xEquipment.enLastBow = (ItemCodex.ItemTypes)xReader.ReadInt32();

                // Each call reads one quickslot record from the same reader, so the ten calls must
                // stay in slot order 1 to 10.
                xLocalPlayer.xEquipment.xQuickSlot1 = __Loading_LoadQuickslot(xReader);
                xLocalPlayer.xEquipment.xQuickSlot2 = __Loading_LoadQuickslot(xReader);
                xLocalPlayer.xEquipment.xQuickSlot3 = __Loading_LoadQuickslot(xReader);
                xLocalPlayer.xEquipment.xQuickSlot4 = __Loading_LoadQuickslot(xReader);
                xLocalPlayer.xEquipment.xQuickSlot5 = __Loading_LoadQuickslot(xReader);
                xLocalPlayer.xEquipment.xQuickSlot6 = __Loading_LoadQuickslot(xReader);
                xLocalPlayer.xEquipment.xQuickSlot7 = __Loading_LoadQuickslot(xReader);
                xLocalPlayer.xEquipment.xQuickSlot8 = __Loading_LoadQuickslot(xReader);
                xLocalPlayer.xEquipment.xQuickSlot9 = __Loading_LoadQuickslot(xReader);
                xLocalPlayer.xEquipment.xQuickSlot10 = __Loading_LoadQuickslot(xReader);

                // The five colors are one byte each, in the order hair, skin, poncho, shirt,
                // pants. Hair, poncho, shirt and pants are all cast to PonchoColors.
                xLocalPlayer.xEquipment.xClothingSet.enHairColor = (PlayerPalette.PonchoColors)xReader.ReadByte();
                xLocalPlayer.xEquipment.xClothingSet.enSkinColor = (PlayerPalette.SkinColors)xReader.ReadByte();
                xLocalPlayer.xEquipment.xClothingSet.enPonchoColor = (PlayerPalette.PonchoColors)xReader.ReadByte();
                xLocalPlayer.xEquipment.xClothingSet.enShirtColor = (PlayerPalette.PonchoColors)xReader.ReadByte();
                xLocalPlayer.xEquipment.xClothingSet.enPantColor = (PlayerPalette.PonchoColors)xReader.ReadByte();

                xLocalPlayer.xViewStats.bIsMale = xReader.ReadBoolean();

                // From version 66 the nickname directly follows the look fields, which lets an
                // appearance-only load stop before any inventory is touched.
                if (iSaveFileVersion >= 66)
                {
                    xLocalPlayer.sNetworkNickname = xReader.ReadString();

                    //Ending here means only updating the appearance - this has the disadvantage that the rest of the stuff below will not be loaded:
                    if (bAppearanceOnly)
                    {
                        // Everything after this point is left as it was before the call.
                        xReader.Close();
                        return true;
                    }
                }

                // Each inventory entry is a type Int32, an amount Int32 and a pickup number
                // UInt32, read in that order through left-to-right argument evaluation. The
                // dictionary is cleared first. A type that appears twice keeps only its last
                // entry, because the indexer overwrites.
                Int32 iItems = xReader.ReadInt32();

                xLocalPlayer.xInventory.denxInventory.Clear();
                for (i = 0; i < iItems; i++)
                {
                    ItemCodex.ItemTypes enTemp = (ItemCodex.ItemTypes)xReader.ReadInt32();
                    xLocalPlayer.xInventory.denxInventory[enTemp] = new Inventory.DisplayItem(xReader.ReadInt32(), xReader.ReadUInt32(), ItemCodex.GetItemDescription(enTemp));
                }
                // The shared pickup number pool is stored once, after all inventory entries.
                Inventory.DisplayItem.PickupNumberPool = xReader.ReadUInt32();

                if (iSaveFileVersion >= 72)
                {
                    // From version 72 each sold-item record is a type Int32 followed by the sold
                    // count Int32. The indexer overwrites a repeated type.
                    iItems = xReader.ReadInt32();
                    for (int l = 0; l < iItems; l++)
                    {
                        ItemCodex.ItemTypes enItem = (ItemCodex.ItemTypes)xReader.ReadInt32();
                        xLocalPlayer.xInventory.deniSoldItems[enItem] = xReader.ReadInt32();
                    }
                }

                // The DLC hat is granted before the views are sorted, so a newly added hat appears
                // in the sorted inventory.
                if (GlobalData.bOwnsPreOrderHatDLC && !xLocalPlayer.xInventory.denxInventory.ContainsKey(ItemCodex.ItemTypes._Hat_ValkyrieHat_Neutral))
                {
                    _Item_PickUp(ItemCodex.ItemTypes._Hat_ValkyrieHat_Neutral, xLocalPlayer, 1);
                }

                _InGameMenu_SortInventoryView();
                _InGameMenu_SortCraftingView();

                if (iSaveFileVersion >= 21)
                {
                    //Saved cards
                    for (i = 0, iBuffer = xReader.ReadInt32(); i < iBuffer; i++)
                    {
                        // Each saved card is an enemy type whose bonus is applied to the player
                        // again rather than stored directly.
                        _Cards_AddCardBonusToPlayer(xLocalPlayer, (EnemyCodex.EnemyTypes)xReader.ReadInt32());
                    }
                }

                if (iSaveFileVersion >= 44)
                {
                    iBuffer = xReader.ReadInt32();
                    for (i = 0; i < iBuffer; i++)
                    {
                        // Treasure map IDs are stored as Int16. Owned maps are resolved to
                        // entries, while found treasures are kept as plain IDs.
                        xLocalPlayer.xJournalInfo.lxTreasureMaps.Add(TreasureMapEntry.GetTreasureMapEntry((TreasureMapEntry.TreasureMapID)xReader.ReadInt16()));
                    }

                    iBuffer = xReader.ReadInt32();
                    for (i = 0; i < iBuffer; i++)
                    {
                        xLocalPlayer.xJournalInfo.lenFoundTreasures.Add((TreasureMapEntry.TreasureMapID)xReader.ReadInt16());
                    }
                }

                // Each skill record is a UInt16 spell type and a byte level. The level is rebuilt
                // by calling _Skill_LevelUp that many times, so a level of 3 makes three calls and
                // 0 makes none.
                for (i = 0, iBuffer = xReader.ReadInt32(); i < iBuffer; i++)
                {
                    SpellCodex.SpellTypes en = (SpellCodex.SpellTypes)xReader.ReadUInt16();
                    byte by = xReader.ReadByte();
                    for (j = 0; j < by; j++)
                        _Skill_LevelUp(xLocalPlayer, en, false);
                }

                // The character level is a UInt16, and the loop starts at 1, so level-up bonuses
                // are applied level minus one times. Level 5 gives 4 calls, and level 0 or 1 gives
                // none. ui2Buffer still holds this level when the version 53 check below runs.
                ui2Buffer = xReader.ReadUInt16();
                for (i = 1; i < ui2Buffer; i++)
                    _Player_ApplyLvUpBonus(xLocalPlayer);

                xLocalPlayer.xViewStats.iEXP = xReader.ReadUInt32();
                xLocalPlayer.xViewStats.iEXPForNext = xReader.ReadUInt32();

                // The value read just above is consumed to keep the stream aligned and is then
                // replaced by 10000.
                xLocalPlayer.xViewStats.iEXPForNext = 10000u;

                if (iSaveFileVersion >= 6)
                {
                    xLocalPlayer.xViewStats.iEXPForPrevious = xReader.ReadUInt32();
                }
                
                xLocalPlayer.xViewStats.iTalentPoints = xReader.ReadUInt16();

                if (iSaveFileVersion >= 19)
                {
                    xLocalPlayer.xViewStats.iSkillPointsSilver = xReader.ReadUInt16();
                    xLocalPlayer.xViewStats.iSkillPointsGold = xReader.ReadUInt16();
                    xLocalPlayer.xInventory.SetMoney(xReader.ReadInt32());

                    // For version 53 and below, extra silver points equal (level − 4) / 3 in
                    // integer division. Level 10 gives 2 and level 5 gives 0. Levels below 4 give
                    // a negative result that is skipped; the ushort level is promoted to int, so
                    // the subtraction does not wrap.
                    if (iSaveFileVersion <= 53)
                    {
                        iBuffer = (ui2Buffer - 4) / 3;
                        if (iBuffer > 0)
                            xLocalPlayer.xViewStats.iSkillPointsSilver += (ushort)iBuffer;
                    }
                }

                // HP and EP are filled to their maximums only after the level-up bonuses and card
                // bonuses have been applied.
                xLocalPlayer.xEntity.xBaseStats.iHP = xLocalPlayer.xEntity.xBaseStats.iMaxHP;
                xLocalPlayer.xEntity.xBaseStats.iEP = xLocalPlayer.xEntity.xBaseStats.iMaxEP;

                if (iSaveFileVersion >= 29)
                {
                    PetInfo xPetInfo;

                    // The pet count is a single byte, even though it is held in a UInt16. Each pet
                    // is an NPC type Int32 followed by data that PetInfo.ReadFrom reads itself
                    // from the same reader.
                    ui2Buffer = xReader.ReadByte();
                    for (i = 0; i < ui2Buffer; i++)
                    {
                        xPetInfo = xLocalPlayer.xJournalInfo.denxOwnedPets[(NPCCodex.NPCTypes)xReader.ReadInt32()] = new PetInfo(xLocalPlayer);
                        xPetInfo.ReadFrom(xReader);
                    }
                    
                    NPCCodex.NPCTypes enPet = (NPCCodex.NPCTypes)xReader.ReadInt32();
                    // Only an equipped-pet value from 10000 to 10018 inclusive is looked up and
                    // equipped. Any other value leaves no pet equipped, though its four bytes are
                    // still consumed.
                    if ((Int32)enPet >= 10000 && (Int32)enPet <= 10018)
                    {
                        _Player_EquipPet(xLocalPlayer, xLocalPlayer.xJournalInfo.denxOwnedPets[enPet], false);
                    }

                    if (iSaveFileVersion >= 53)
                    {
                        xLocalPlayer.xEquipment.bHidePet = xReader.ReadBoolean();
                    }
                }

                if (iSaveFileVersion >= 25)
                {
                    ui2Buffer = xReader.ReadUInt16();
                    for (i = 0; i < ui2Buffer; i++)
                    {
                        // Completed quests are stored as UInt16 IDs.
                        xLocalPlayer.xJournalInfo.xQuestLog.henQuestsCompletedOnThisCharacter.Add((Quests.QuestCodex.QuestID)xReader.ReadUInt16());
                    }
                }

                ui2Buffer = xReader.ReadUInt16();
                for (i = 0; i < ui2Buffer; i++)
                {
                    // Known enemies are read in every version, as Int32 types behind a UInt16
                    // count.
                    xLocalPlayer.xJournalInfo.henKnownEnemies.Add((EnemyCodex.EnemyTypes)xReader.ReadInt32());
                }

                if (iSaveFileVersion >= 23)
                {
                    ui2Buffer = xReader.ReadUInt16();
                    // The arena score is not read from the file; it is reset here and rebuilt from
                    // the grades of the loaded records.
                    xLocalPlayer.xJournalInfo.iArenaScore = 0;
                    for (i = 0; i < ui2Buffer; i++)
                    {
                        ChallengeDataHolder.ChallangeType enChallenge = (ChallengeDataHolder.ChallangeType)xReader.ReadUInt16();
                        xLocalPlayer.xJournalInfo.denxChallengeRecords[enChallenge] = ChallengeRecord.ReadFromBinaryReader(xReader);
                    }

                    // The Challenges entry is removed before summing, so it never adds to the
                    // score.
                    xLocalPlayer.xJournalInfo.denxChallengeRecords.Remove(ChallengeDataHolder.ChallangeType.Challenges);
                    foreach (ChallengeRecord xRecord in xLocalPlayer.xJournalInfo.denxChallengeRecords.Values)
                    {
                        // Each record adds 400 for S, 300 for A, 200 for B, and 100 for any other
                        // grade. For example, one S record and one B record give 600.
                        if (xRecord.enTotalGrade == ChallengeDataHolder.Grade.S)
                            xLocalPlayer.xJournalInfo.iArenaScore += 400;
                        else if (xRecord.enTotalGrade == ChallengeDataHolder.Grade.A)
                            xLocalPlayer.xJournalInfo.iArenaScore += 300;
                        else if (xRecord.enTotalGrade == ChallengeDataHolder.Grade.B)
                            xLocalPlayer.xJournalInfo.iArenaScore += 200;
                        else
                            xLocalPlayer.xJournalInfo.iArenaScore += 100;
                    }
                }

                if (iSaveFileVersion >= 32)
                {
                    // The arrow game highscore is present from version 32.
                    xLocalPlayer.xJournalInfo.iArrowGameHighscore = xReader.ReadInt32();
                }
                
                if (iSaveFileVersion >= 26)
                {
                    ui2Buffer = xReader.ReadUInt16();
                    for (i = 0; i < ui2Buffer; i++)
                    {
                        Trophies.TrophyTypes enTrophyType = (Trophies.TrophyTypes)xReader.ReadUInt16();
                        xLocalPlayer.xJournalInfo.henAwardedTrophies.Add(enTrophyType);
                    }
                }
                
                if (iSaveFileVersion >= 27)
                {
                    // Discovered items come first and crafted items second, each as a UInt16 count
                    // followed by Int32 types.
                    ui2Buffer = xReader.ReadUInt16();
                    for (i = 0; i < ui2Buffer; i++)
                    {
                        ItemCodex.ItemTypes enItem = (ItemCodex.ItemTypes)xReader.ReadInt32();
                        xLocalPlayer.xJournalInfo.henUniqueDiscoveredItems.Add(enItem);
                    }
                    ui2Buffer = xReader.ReadUInt16();
                    for (i = 0; i < ui2Buffer; i++)
                    {
                        ItemCodex.ItemTypes enItem = (ItemCodex.ItemTypes)xReader.ReadInt32();
                        xLocalPlayer.xJournalInfo.henUniqueCraftedItems.Add(enItem);
                    }
                }

                if (iSaveFileVersion >= 28)
                {
                    ui2Buffer = xReader.ReadUInt16();
                    for (i = 0; i < ui2Buffer; i++)
                    {
                        ItemCodex.ItemTypes enItem = (ItemCodex.ItemTypes)xReader.ReadInt32();
                        xLocalPlayer.xJournalInfo.henUniqueFishies.Add(enItem);
                    }
                }

                // Files older than version 66 store the nickname here, after the journal lists, so
                // an appearance-only load of such a file has already applied everything read
                // above.
                if (iSaveFileVersion < 66)
                {
                    xLocalPlayer.sNetworkNickname = xReader.ReadString();

                    //Ending here means only updating the appearance - this has the disadvantage that the rest of the stuff below will not be loaded:
                    if (bAppearanceOnly)
                    {
                        xReader.Close();
                        return true;
                    }
                }

                if (iSaveFileVersion >= 47)
                {
                    ui2Buffer = xReader.ReadUInt16();
                    for (i = 0; i < ui2Buffer; i++)
                    {
                        EnemyCodex.EnemyTypes enType = (EnemyCodex.EnemyTypes)xReader.ReadInt32();
                        // Each kill record is an enemy type Int32 and a count Int32, and the
                        // indexer overwrites a repeated type.
                        xLocalPlayer.xJournalInfo.deniMonstersKilled[enType] = xReader.ReadInt32();
                    }
                }

                //Potion sack
                if (iSaveFileVersion >= 75)
                {
                    // The maximum sack size is one byte, followed by a one-byte count of equipped
                    // potion types. Entry i is written into the existing list at index i, so the
                    // list needs at least that many entries.
                    xLocalPlayer.xInventory.iMaxPotions = xReader.ReadByte();
                    ushort us = xReader.ReadByte();
                    for (i = 0; i < us; i++)
                    {
                        xLocalPlayer.xInventory.lxEquippedPotions[i].ChangePotionType((ItemCodex.ItemTypes)xReader.ReadInt32());
                    }
                }

                if (iSaveFileVersion >= 57)
                {
                    xLocalPlayer.xJournalInfo.iBirthdayMonth = xReader.ReadInt32();
                    xLocalPlayer.xJournalInfo.iBirthdayDay = xReader.ReadInt32();
                }

                if (iSaveFileVersion >= 61)
                {
                    xLocalPlayer.xJournalInfo.iCollectorID = xReader.ReadInt32();
                    // From version 61 the collector ID, last autosave time and save carousel value
                    // are read in that order.
                    xLocalPlayer.iLastAutoSaveAt = xReader.ReadUInt32();
                    xLocalPlayer.iSaveCarousel = xReader.ReadInt32();
                }

                if (iSaveFileVersion >= 59)
                {
                    xLocalPlayer.iTimePlayed = xReader.ReadUInt32();
                }
                else
                {
                    // Before version 59 there is no stored play time, so it is taken from this
                    // slot's entry in the global character save list.
                    xLocalPlayer.iTimePlayed = xGlobalData.lxCharacterSaves[iFileSlot].iTimePlayedInFrames;
                }

                if (iSaveFileVersion >= 69)
                {
                    xLocalPlayer.xEntity.byCurrentPhaseShiftShape = xReader.ReadByte();
                }

                if (iSaveFileVersion >= 71)
                {
                    ui2Buffer = xReader.ReadUInt16();
                    for (i = 0; i < ui2Buffer; i++)
                    {
                        // Each value is a string key then a float, read in that order through
                        // left-to-right argument evaluation. Entries are added with Add rather
                        // than the indexer.
                        xLocalPlayer.dsfArbitraryPersistentCharacterValues.Add(xReader.ReadString(), xReader.ReadSingle());
                    }
                }

                if (iSaveFileVersion >= 73)
                {
                    ui2Buffer = xReader.ReadUInt16();
                    for (i = 0; i < ui2Buffer; i++)
                    {
                        // Personal flags are stored as UInt16 IDs.
                        xLocalPlayer.xJournalInfo.henPersonalFlags.Add((FlagCodex.FlagID)xReader.ReadUInt16());
                    }
                }

                if (iSaveFileVersion >= 70)
                {
                    // Each house is a byte ID, a UInt32 length, and then that many raw bytes. The
                    // bytes are copied into a new MemoryStream and handed to the session data
                    // under that ID.
                    byte ubHouseNumber = xReader.ReadByte();
                    for (i = 0; i < ubHouseNumber; i++)
                    {
                        byte ubHouseID = xReader.ReadByte();
                        uint uiHouseLength = xReader.ReadUInt32();
                        MemoryStream xConfigStream = new MemoryStream((Int32) uiHouseLength);
                        BinaryWriter xConfigWriter = new BinaryWriter(xConfigStream);
                        xConfigWriter.Write(xReader.ReadBytes((Int32) uiHouseLength));

                        xGameSessionData.SaveHouseConfiguration(ubHouseID, xConfigStream);
                    }
                }

                // This is the last read. The remaining steps only adjust state that has already
                // been loaded, and an exception in them still reaches the catch below.
                xReader.Close();
                
                // A blindfold that is held and has never been sold has its amount set to 1.
                if (CAS.LocalPlayer.xInventory.denxInventory.ContainsKey(ItemCodex.ItemTypes._Facegear_Blindfold) && CAS.LocalPlayer.xInventory.GetAmountSold(ItemCodex.ItemTypes._Facegear_Blindfold) == 0)
                {
                    CAS.LocalPlayer.xInventory.SetItemAmount(ItemCodex.ItemTypes._Facegear_Blindfold, 1);
                }
                
                //When Server, always unlock the toaster...
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client && CAS.LocalPlayer.xInventory.denxInventory.ContainsKey(ItemCodex.ItemTypes._KeyItem_DeviousToaster))
                    CAS.Flags.Add(FlagCodex.FlagID._OlympusGladiatormaster_UnlockedElectroMonster);

                // The displayed gold is synced to the money loaded from the version 19 block.
                xLocalPlayer.xGUIStuff.iDisplayGold = xLocalPlayer.xInventory.GetMoney();

                // The fish hat is granted once the fishing trophy is held, unless the hat is
                // already in the inventory.
                if (xLocalPlayer.xJournalInfo.henAwardedTrophies.Contains(Trophies.TrophyTypes.Fishing_Pillars) && !xLocalPlayer.xInventory.denxInventory.ContainsKey(ItemCodex.ItemTypes._Hat_Fish))
                {
                    xLocalPlayer.xInventory.AddItem(ItemCodex.ItemTypes._Hat_Fish, 1);
                }

                if (xLocalPlayer.xJournalInfo.henKnownEnemies.Contains(EnemyCodex.EnemyTypes.SeasonHydra_Autumn))
                {
                    // Knowing the autumn hydra also unlocks its codex entry.
                    xLocalPlayer.xJournalInfo.henKnownEnemies.Add(EnemyCodex.EnemyTypes.SeasonHydra_CodexEntry);
                }

                // A character that finished the ghost hunt but not the collector's exam gains one
                // talent point and gets the exam marked complete. Because the exam then counts as
                // complete, a later load does not grant the point again.
                if (xLocalPlayer.xJournalInfo.xQuestLog.henQuestsCompletedOnThisCharacter.Contains(Quests.QuestCodex.QuestID._MainQuest_PumpkinWoods_GhostHunt) && !xLocalPlayer.xJournalInfo.xQuestLog.henQuestsCompletedOnThisCharacter.Contains(Quests.QuestCodex.QuestID._MainQuest_EvergrindCity_TheCollectorsExam))
                {
                    xLocalPlayer.xViewStats.iTalentPoints++;
                    xLocalPlayer.xJournalInfo.xQuestLog.henQuestsCompletedOnThisCharacter.Add(Quests.QuestCodex.QuestID._MainQuest_EvergrindCity_TheCollectorsExam);
                }

                //Fine Taste is capped at level 3, the rest goes back as talent points
                byte byFineTaste = xLocalPlayer.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_FineTaste);
                // Levels above 3 are refunded one talent point each. For example, level 5 returns
                // 2 points and is set to 3.
                if (byFineTaste > 3)
                {
                    xLocalPlayer.xViewStats.iTalentPoints += (ushort)(byFineTaste - 3);
                    xLocalPlayer.xViewStats.SetSkillLevel(SpellCodex.SpellTypes._Talent_FineTaste, 3);
                }

                //Obsolete furniture is moved over to its replacement
                ShuffleInventory(ItemCodex.ItemTypes._Furniture_FlyingFortressPainting_OBSOLETE, ItemCodex.ItemTypes._Furniture_WallDecor_Painting_FlyingFortress);
                // Each call is a no-op when the retired type is absent from the inventory.
                ShuffleInventory(ItemCodex.ItemTypes._Furniture_LampCrystal_OBSOLETE, ItemCodex.ItemTypes._Furniture_Decoration_LampCrystal);
                ShuffleInventory(ItemCodex.ItemTypes._Furniture_LampLantern_OBSOLETE, ItemCodex.ItemTypes._Furniture_Decoration_LampLantern);
                ShuffleInventory(ItemCodex.ItemTypes._Furniture_LampGreenSlime_OBSOLETE, ItemCodex.ItemTypes._Furniture_Decoration_LampLava);
                ShuffleInventory(ItemCodex.ItemTypes._Furniture_GigaSlimeBeanbag_OBSOLETE, ItemCodex.ItemTypes._Furniture_Chair_SlimeBeanBag);
                ShuffleInventory(ItemCodex.ItemTypes._Furniture_Fireplace_OBSOLETE, ItemCodex.ItemTypes._Furniture_BigStuff_Fireplace);
                ShuffleInventory(ItemCodex.ItemTypes._Furniture_Clock01_OBSOLETE, ItemCodex.ItemTypes._Furniture_WallDecor_Decor_Clock);
                ShuffleInventory(ItemCodex.ItemTypes._Furniture_Plant01_OBSOLETE, ItemCodex.ItemTypes._Furniture_Decoration_PlantGreen);
                ShuffleInventory(ItemCodex.ItemTypes._Furniture_SlimeCarpet_OBSOLETE, ItemCodex.ItemTypes._Furniture_Carpet_RedGigaSlimeCarpet);
                ShuffleInventory(ItemCodex.ItemTypes._Furniture_BeerBarrel_OBSOLETE, ItemCodex.ItemTypes._Furniture_BigStuff_BeerBarrel);
                ShuffleInventory(ItemCodex.ItemTypes._Furniture_FishDisplay_OBSOLETE, ItemCodex.ItemTypes._Furniture_WallDecor_Decor_RedFish);
                ShuffleInventory(ItemCodex.ItemTypes._Furniture_ChristmasTree_OBSOLETE, ItemCodex.ItemTypes._Furniture_BigStuff_ChristmasTree);
                ShuffleInventory(ItemCodex.ItemTypes._Furniture_SeasonTemplePainting_OBSOLETE, ItemCodex.ItemTypes._Furniture_WallDecor_Painting_TempleOfSeasons);
                ShuffleInventory(ItemCodex.ItemTypes._Furniture_Bonsai_OBSOLETE, ItemCodex.ItemTypes._Furniture_Decoration_Bonsai);
                ShuffleInventory(ItemCodex.ItemTypes._Furniture_TaiMingLantern_OBSOLETE, ItemCodex.ItemTypes._Furniture_WallDecor_Decor_TaiMing_Lantern);
                ShuffleInventory(ItemCodex.ItemTypes._Furniture_WallPlanks_OBSOLETE, ItemCodex.ItemTypes._Furniture_WallDecor_Decor_TaiMing_WallDecor);

                //Extra wooden bows become arrows
                if (xLocalPlayer.xInventory.GetAmount(ItemCodex.ItemTypes._Bow_WoodenBow) > 1)
                {
                    // The bow count is added to the arrow count, and one bow is kept. Three bows
                    // give one bow and three more arrows, and any arrows already held are kept.
                    int iArrows = xLocalPlayer.xInventory.GetAmount(ItemCodex.ItemTypes._Bow_WoodenBow) + xLocalPlayer.xInventory.GetAmount(ItemCodex.ItemTypes._Bow_Arrows);
                    // One bow is kept, and the arrow count set on the next line already includes
                    // every bow counted above.
                    xLocalPlayer.xInventory.SetItemAmount(ItemCodex.ItemTypes._Bow_WoodenBow, 1);
                    xLocalPlayer.xInventory.SetItemAmount(ItemCodex.ItemTypes._Bow_Arrows, iArrows);
                }

                //Skills are reset and points handed out again by level
                if (iSaveFileVersion < 48)
                {
                    // Clearing _denbySkills removes every learned skill. Spell quickslots are
                    // emptied next because they would point at skills the character no longer has.
                    PlayerViewStats xStats = xLocalPlayer.xViewStats;
                    xStats._denbySkills.Clear();

                    // A new default QuickSlot is equipped in place of any slot that holds a spell;
                    // other quickslot types are left alone.
                    if (xLocalPlayer.xEquipment.xQuickSlot1.enType == Equipment.QuickSlot.Type.Spell)
                        _Player_EquipNewQuickslot(xLocalPlayer, new Equipment.QuickSlot(), Equipment.EquipSlot.QuickSlot1);
                    if (xLocalPlayer.xEquipment.xQuickSlot2.enType == Equipment.QuickSlot.Type.Spell)
                        _Player_EquipNewQuickslot(xLocalPlayer, new Equipment.QuickSlot(), Equipment.EquipSlot.QuickSlot2);
                    if (xLocalPlayer.xEquipment.xQuickSlot3.enType == Equipment.QuickSlot.Type.Spell)
                        _Player_EquipNewQuickslot(xLocalPlayer, new Equipment.QuickSlot(), Equipment.EquipSlot.QuickSlot3);
                    if (xLocalPlayer.xEquipment.xQuickSlot4.enType == Equipment.QuickSlot.Type.Spell)
                        _Player_EquipNewQuickslot(xLocalPlayer, new Equipment.QuickSlot(), Equipment.EquipSlot.QuickSlot4);
                    if (xLocalPlayer.xEquipment.xQuickSlot5.enType == Equipment.QuickSlot.Type.Spell)
                        _Player_EquipNewQuickslot(xLocalPlayer, new Equipment.QuickSlot(), Equipment.EquipSlot.QuickSlot5);
                    if (xLocalPlayer.xEquipment.xQuickSlot6.enType == Equipment.QuickSlot.Type.Spell)
                        _Player_EquipNewQuickslot(xLocalPlayer, new Equipment.QuickSlot(), Equipment.EquipSlot.QuickSlot6);
                    if (xLocalPlayer.xEquipment.xQuickSlot7.enType == Equipment.QuickSlot.Type.Spell)
                        _Player_EquipNewQuickslot(xLocalPlayer, new Equipment.QuickSlot(), Equipment.EquipSlot.QuickSlot7);
                    if (xLocalPlayer.xEquipment.xQuickSlot8.enType == Equipment.QuickSlot.Type.Spell)
                        _Player_EquipNewQuickslot(xLocalPlayer, new Equipment.QuickSlot(), Equipment.EquipSlot.QuickSlot8);
                    if (xLocalPlayer.xEquipment.xQuickSlot9.enType == Equipment.QuickSlot.Type.Spell)
                        _Player_EquipNewQuickslot(xLocalPlayer, new Equipment.QuickSlot(), Equipment.EquipSlot.QuickSlot9);
                    if (xLocalPlayer.xEquipment.xQuickSlot10.enType == Equipment.QuickSlot.Type.Spell)
                        _Player_EquipNewQuickslot(xLocalPlayer, new Equipment.QuickSlot(), Equipment.EquipSlot.QuickSlot10);

                    xStats.iTalentPoints = 0;
                    xStats.iSkillPointsSilver = 0;
                    xStats.iSkillPointsGold = 0;
                    // Each level past 1 gives a talent point, and gold is given at levels 6, 9, 12
                    // and onward, with silver for the rest. At level 10, i runs from 1 to 9,
                    // giving 9 talent points, 2 gold (i = 6 and 9) and 7 silver.
                    for (i = 1; i < xStats.iLevel; i++)
                    {
                        xStats.iTalentPoints++;
                        if (i < 6 || i % 3 > 0)
                            xStats.iSkillPointsSilver++;
                        else
                            xStats.iSkillPointsGold++;
                    }
                    // The candy quest adds one talent point on top of the level-based total.
                    if (xLocalPlayer.xJournalInfo.xQuestLog.henQuestsCompletedOnThisCharacter.Contains(Quests.QuestCodex.QuestID._SideQuest_CookingWitchCandy))
                        xStats.iTalentPoints++;
                }

                //Haste and Protect were replaced, their points are refunded
                if (iSaveFileVersion < 74)
                {
                    // For each of the two skills, up to 5 levels come back as silver and any
                    // levels above 5 come back as gold. For example, Haste at 7 and Protect at 3
                    // refund 8 silver and 2 gold.
                    int iRefundSilver = 0;
                    int iRefundGold = 0;
                    int iSkillLevel = xLocalPlayer.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Magic_Support_Haste);
                    if (iSkillLevel > 0)
                    {
                        CAS.AddChatMessage("Haste has been replaced - your skillpoints have been refunded!");
                        if (iSkillLevel > 5)
                        {
                            iRefundGold += iSkillLevel - 5;
                            iSkillLevel = 5;
                        }
                        iRefundSilver += iSkillLevel;
                    }

                    iSkillLevel = xLocalPlayer.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Magic_Light_Protect);
                    if (iSkillLevel > 0)
                    {
                        CAS.AddChatMessage("Protect has been replaced - your skillpoints have been refunded!");
                        if (iSkillLevel > 5)
                        {
                            iRefundGold += iSkillLevel - 5;
                            iSkillLevel = 5;
                        }
                        iRefundSilver += iSkillLevel;
                    }

                    // Any level above 0 adds at least one silver point, so this branch runs
                    // whenever either skill had levels. Both skills are then set to 0.
                    if (iRefundSilver > 0)
                    {
                        xLocalPlayer.xViewStats.iSkillPointsSilver += (ushort)iRefundSilver;
                        xLocalPlayer.xViewStats.iSkillPointsGold += (ushort)iRefundGold;
                        xLocalPlayer.xViewStats.SetSkillLevel(SpellCodex.SpellTypes._Magic_Support_Haste, 0);
                        xLocalPlayer.xViewStats.SetSkillLevel(SpellCodex.SpellTypes._Magic_Light_Protect, 0);
                        CAS.AddChatMessage("Skillpoints refunded: " + iRefundSilver + " silver, " + iRefundGold + " gold");
                    }
                }

                if (iSaveFileVersion < 51)
                {
                    // For files before version 51, these four side quests are removed from the
                    // completed set.
                    xLocalPlayer.xJournalInfo.xQuestLog.henQuestsCompletedOnThisCharacter.Remove(Quests.QuestCodex.QuestID._SideQuest_PoorThanksgiving);
                    xLocalPlayer.xJournalInfo.xQuestLog.henQuestsCompletedOnThisCharacter.Remove(Quests.QuestCodex.QuestID._SideQuest_SplitTheBill);
                    xLocalPlayer.xJournalInfo.xQuestLog.henQuestsCompletedOnThisCharacter.Remove(Quests.QuestCodex.QuestID._SideQuest_TheGoblinGrinch);
                    xLocalPlayer.xJournalInfo.xQuestLog.henQuestsCompletedOnThisCharacter.Remove(Quests.QuestCodex.QuestID._SideQuest_FaerlyBrave);
                }

                // The potion icon is flagged for re-rendering only at the end of a full load, not
                // after an appearance-only return.
                ItemDescription.ReRenderPotionIcon = true;
            }
            catch (Exception e)
            {
                // This catches failures from any read, including running past the end of a short
                // file, and from the fixups after the reader is closed.
                OutputError("mossan", e);
                xReader.Close();

                #region Reset character
                
                // The message is kept for display before the reset, which then reverts the partly
                // loaded character.
                sSaveAndLoadErrorMessage = e.Message;

                _ResetCharacterLoadAfterReject();

                return false;
                #endregion
            }
            // Reached only after every read and fixup has finished; the reader was already closed
            // above.
            return true;
        }
        #endregion
        #endregion
        /// <summary>
        /// When enTransferFrom is in the inventory, its amount and pickup number are moved to
        /// enTransferTo with that type's description, and the old entry is removed. The entry under
        /// enTransferTo is assigned rather than added to, so any amount it held before is replaced.
        /// </summary>
        private void ShuffleInventory(ItemCodex.ItemTypes enTransferFrom, ItemCodex.ItemTypes enTransferTo)
        {
            if (xLocalPlayer.xInventory.denxInventory.ContainsKey(enTransferFrom))
            {
                xLocalPlayer.xInventory.denxInventory[enTransferTo] = new Inventory.DisplayItem(xLocalPlayer.xInventory.denxInventory[enTransferFrom].iAmount, xLocalPlayer.xInventory.denxInventory[enTransferFrom].iPickupNumber, ItemCodex.GetItemDescription(enTransferTo));
                xLocalPlayer.xInventory.denxInventory.Remove(enTransferFrom);
            }
        }
    }
}
