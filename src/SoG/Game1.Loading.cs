/*
 * Loads the roguelike persistent save from a binary file into xGlobalData.xLocalRoguelikeData, and
 * also handles entering, leaving and network-syncing cutscenes. The load reads a save-file number
 * first. Each later block is read only if that number is high enough, so older files skip fields
 * they never stored. After reading, it clamps and migrates values. The cutscene methods come in
 * pairs: the work done on entry (ghosting frosty-friend NPCs, hiding pets, interrupting spells and
 * environments) is undone on exit. The network helpers report a finished cutscene and broadcast
 * the end once every player is done.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Steamworks;

namespace SoG
{
    public partial class Game1
    {
        #region PART01: RogueLike save loading
        /// <summary>
        /// Returns false when the file is missing or any read throws. Returns true after a full
        /// load, and also when loading is locked out by a newer save, even though nothing is read
        /// in that case. Fields are consumed strictly in stream order, so a new block must sit at
        /// the same position, behind the same save-number gate, as where it is written.
        /// </summary>
        public bool _Loading_LoadRogueFile(String sFileName)
        {
            // Once a newer-version save has been seen, the static lock makes every later call
            // return true at once and leave the roguelike data untouched.
            if (RogueLikeMode.LockedOutDueToHigherVersionSaveFile)
                return true;

            // The debug flag redirects loading to a separate save name in the same folder.
            if (CAS.IsDebugFlagSet("OtherArcadeMode"))
                sFileName = "arcademode_other.sav";

            // A missing file returns false without clearing or resetting any of the data below.
            if (!File.Exists(this.sAppData + sFileName))
                return false;

            FileStream inFile = new FileStream(this.sAppData + sFileName, FileMode.Open, FileAccess.Read);
            // The reader is closed explicitly on each exit path inside the try, including the
            // early version-lockout return. Closing it also closes the underlying FileStream.
            BinaryReader reader = new BinaryReader(inFile);
            // Set to true whenever ShuffleTransferrableItems swaps an obsolete furniture type for
            // its replacement.
            bool bFoundUnlegalShit = false;

            try
            {
                // Saves without a stored version string keep this placeholder, which still takes
                // part in the version comparison below.
                String sSaveFileVersion = "0.00000000000";

                // The first Int32 is the save-file number that gates every optional block in the
                // rest of the read.
                Int32 iSaveFileNumber = reader.ReadInt32();
                // Numbers below 39 throw on purpose, so control lands in the catch and the file is
                // rejected with false.
                if (iSaveFileNumber < 39)    //Hasnt wrote this info yet. //Changed SaveFileNumber to 39 because of change in after 01001_056 with rogue modifier
                    throw new Exception();
                if (iSaveFileNumber >= 96)   //Changed SaveFileNumber to 96 because of change in after 13001_011
                    sSaveFileVersion = reader.ReadString();

                // The versions are compared as strings with String.Compare, so ordering follows
                // character order, not numeric value. A save that sorts after this build's version
                // locks the mode out.
                if (String.Compare(this.sVersionNumberOnly, sSaveFileVersion) < 0)
                {
                    // Setting the static lock makes later calls short-circuit at the top. The
                    // method still returns true, although no data was loaded.
                    RogueLikeMode.LockedOutDueToHigherVersionSaveFile = true;
                    reader.Close();
                    return true;
                }

                //Essence
                xGlobalData.xLocalRoguelikeData.iEssence = reader.ReadInt32();
                // Saved gold is also copied into the GUI display gold, so the Arcadia counter
                // shows it right away.
                if (iSaveFileNumber >= 80)  //Changed SaveFileNumber to 80 because of change in after 12002_014
                {
                    xGlobalData.xLocalRoguelikeData.iSavedGold = reader.ReadInt32();
                    xLocalPlayer.xGUIStuff.iArcadiaDisplayGold = xGlobalData.xLocalRoguelikeData.iSavedGold;
                }
                xGlobalData.xLocalRoguelikeData.iPerkSlots = reader.ReadInt32();

                //Perks
                UInt16 uiCount = reader.ReadUInt16();
                // Each list is cleared before it is refilled, so loading twice does not duplicate
                // entries. The blocks below that only Add without clearing do accumulate.
                xGlobalData.xLocalRoguelikeData.lenPerksOwned.Clear();
                for (int i = 0; i < uiCount; i++)
                    xGlobalData.xLocalRoguelikeData.lenPerksOwned.Add((RogueLikeMode.Perks)reader.ReadUInt16());
                // The three equipped perk slots always follow the owned-perk list, whatever the
                // save number.
                xGlobalData.xLocalRoguelikeData.enPerkSlot01 = (RogueLikeMode.Perks)reader.ReadUInt16();
                xGlobalData.xLocalRoguelikeData.enPerkSlot02 = (RogueLikeMode.Perks)reader.ReadUInt16();
                xGlobalData.xLocalRoguelikeData.enPerkSlot03 = (RogueLikeMode.Perks)reader.ReadUInt16();

                //Curses
                if (iSaveFileNumber >= 79)  //Changed SaveFileNumber to 79 because of change after 11001_003
                {
                    xGlobalData.xLocalRoguelikeData.enCurseTreatSlot01 = (RogueLikeMode.TreatsCurses)reader.ReadUInt16();
                    xGlobalData.xLocalRoguelikeData.enCurseTreatSlot02 = (RogueLikeMode.TreatsCurses)reader.ReadUInt16();
                    xGlobalData.xLocalRoguelikeData.enCurseTreatSlot03 = (RogueLikeMode.TreatsCurses)reader.ReadUInt16();
                }

                //Flags
                if (iSaveFileNumber >= 77)
                {
                    // Each flag goes both into the roguelike flag set and into CAS.Flags. Only the
                    // roguelike set is cleared first, so CAS.Flags keeps any flags it already had.
                    uiCount = reader.ReadUInt16();
                    xGlobalData.xLocalRoguelikeData.henActiveFlags.Clear();
                    for (int i = 0; i < uiCount; i++)
                    {
                        FlagCodex.FlagID temp = (FlagCodex.FlagID)reader.ReadUInt16();
                        xGlobalData.xLocalRoguelikeData.henActiveFlags.Add(temp);
                        CAS.Flags.Add(temp);
                    }
                }

                //Score
                xGlobalData.xLocalRoguelikeData.iAccumulatedScore = reader.ReadUInt64();
                xGlobalData.xLocalRoguelikeData.iHighestFloor = reader.ReadInt32();
                // The stats object gets the save number too, so it can gate its own fields the
                // same way.
                if (iSaveFileNumber >= 37)
                    xGlobalData.xLocalRoguelikeData.xStats.Read(reader, iSaveFileNumber);

                //Quests
                xGlobalData.xLocalRoguelikeData._enActiveQuest = (Quests.QuestCodex.QuestID)reader.ReadUInt16();
                // Saves below 79 store no quest-instance data, so the active quest read just above
                // is reset to None in the else branch.
                if (iSaveFileNumber >= 79)
                {
                    // The instance payload is present only when an active quest was stored. With
                    // None, the stream goes straight on to the completed-quest list.
                    if (xGlobalData.xLocalRoguelikeData._enActiveQuest != Quests.QuestCodex.QuestID.None)
                    {
                        // A second quest id is read, and that one builds the instance. The id read
                        // before only decides whether this payload exists.
                        Quests.Quest xQuest = Quests.QuestCodex.GetQuestInstance((Quests.QuestCodex.QuestID)reader.ReadUInt16());
                        // The stored objective group is a starting value. It is replaced below
                        // when an unfinished objective is found.
                        xQuest.byCurrentObjectiveGroup = reader.ReadByte();

                        bool bFoundOpenObjective = false;
                        // The start of the current group is captured before the loop recomputes
                        // the group. Only objectives at or after this index get
                        // CheckCompletionOnLoad.
                        int iStartOfSearch = xQuest.GetStartOfCurrentGroup();
                        int iCount = xQuest.lxObjectives.Count;
                        // For each objective, the finished flag and its alterable values are read.
                        // The value count comes from the quest definition, not the file, so the
                        // definition must match what was saved.
                        for (int i = 0; i < iCount; i++)
                        {
                            xQuest.lxObjectives[i].bFinished = reader.ReadBoolean();
                            int jCount = xQuest.lxObjectives[i].liAlterableValues.Count;
                            for (int j = 0; j < jCount; j++)
                                xQuest.lxObjectives[i].liAlterableValues[j] = reader.ReadUInt16();

                            // The first unfinished objective picks the group by summing group
                            // sizes until its index falls below the sum. For example, with groups
                            // [2,3] and first unfinished i=3: k=0 gives sum 2 (no), k=1 gives sum
                            // 5, so the group is 1.
                            if (!xQuest.lxObjectives[i].bFinished && !bFoundOpenObjective)
                            {
                                bFoundOpenObjective = true;
                                Int32 iGroupSum = 0;
                                int kCount = xQuest.liObjectiveGroups.Count;
                                for (int k = 0; k < kCount; k++)
                                {
                                    iGroupSum += xQuest.liObjectiveGroups[k];
                                    if (i < (iGroupSum))
                                    {
                                        xQuest.byCurrentObjectiveGroup = (byte)k;
                                        break;
                                    }
                                }
                            }

                            if (iStartOfSearch <= i)
                                xQuest.lxObjectives[i].CheckCompletionOnLoad();
                        }

                        // If the last objective was saved as finished, it is reopened so the quest
                        // stays active, and the group index is clamped to the last group. For
                        // example, a group index of 3 with 3 groups becomes 2.
                        if (xQuest.lxObjectives[xQuest.lxObjectives.Count - 1].bFinished)
                        {
                            xQuest.lxObjectives[xQuest.lxObjectives.Count - 1].bFinished = false;
                            if (xQuest.byCurrentObjectiveGroup >= xQuest.liObjectiveGroups.Count)
                                xQuest.byCurrentObjectiveGroup = (byte)(xQuest.liObjectiveGroups.Count - 1);
                        }

                        // A network client does not add the quest to its log, but the instance is
                        // still kept as the saved quest instance below.
                        if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                            this.xLocalPlayer.xJournalInfo.xQuestLog.lxActiveQuests.Add(xQuest);
                        CAS.LocalRogueLikeData.xSavedQuestInstance = xQuest;
                    }
                }
                else
                    xGlobalData.xLocalRoguelikeData._enActiveQuest = Quests.QuestCodex.QuestID.None;

                uiCount = reader.ReadUInt16();
                xGlobalData.xLocalRoguelikeData.lenCompletedQuests.Clear();
                for (int i = 0; i < uiCount; i++)
                    xGlobalData.xLocalRoguelikeData.lenCompletedQuests.Add((Quests.QuestCodex.QuestID)reader.ReadUInt16());

                // The pre-rendered targets are disposed before the list is cleared, but only for
                // the first three entries that have a display.
                for (int i = 0; i < 3 && i < xGlobalData.xLocalRoguelikeData.lxHighScoreEntries.Count; i++)
                {
                    if (xGlobalData.xLocalRoguelikeData.lxHighScoreEntries[i].xDisplay != null)
                        xGlobalData.xLocalRoguelikeData.lxHighScoreEntries[i].xDisplay.rt2dPreRender.Dispose();
                }
                //WIPE THIS SHIT OUT JESUS CHRSIT
                xGlobalData.xLocalRoguelikeData.lxHighScoreEntries.Clear();
                // Every stored entry is read to keep the stream aligned, but only the first ten
                // are kept. With 12 stored, all 12 are read and 10 are kept.
                uiCount = reader.ReadUInt16();
                for (int i = 0; i < uiCount; i++)
                {
                    GlobalData.RogueLikePersistentData.HighScoreEntry xEntry = GlobalData.RogueLikePersistentData.HighScoreEntry.Read(reader);
                    if (xGlobalData.xLocalRoguelikeData.lxHighScoreEntries.Count < 10)
                        xGlobalData.xLocalRoguelikeData.lxHighScoreEntries.Add(xEntry);
                }
                
                // From save number 38 on, score rewards and transferrable items follow, and
                // obsolete furniture types in the latter are swapped right away.
                if (iSaveFileNumber >= 38)  //Changed SaveFileNumber to 38 because of change in after 01001_064
                {
                    uiCount = reader.ReadUInt16();
                    xGlobalData.xLocalRoguelikeData.lenAquiredScoreRewards.Clear();
                    for (int i = 0; i < uiCount; i++)
                        xGlobalData.xLocalRoguelikeData.lenAquiredScoreRewards.Add((ItemCodex.ItemTypes)reader.ReadInt32());

                    uiCount = reader.ReadUInt16();
                    xGlobalData.xLocalRoguelikeData.lenAquiredTransferrableItems.Clear();
                    for (int i = 0; i < uiCount; i++)
                        xGlobalData.xLocalRoguelikeData.lenAquiredTransferrableItems.Add((ItemCodex.ItemTypes)reader.ReadInt32());


                    // Each call replaces one obsolete furniture type with its current equivalent
                    // in the transferrable list, and ORs whether a swap happened.
                    bFoundUnlegalShit |= this.ShuffleTransferrableItems(ItemCodex.ItemTypes._Furniture_GigaSlimeBeanbag_OBSOLETE,            ItemCodex.ItemTypes._Furniture_Chair_SlimeBeanBag);
                    bFoundUnlegalShit |= this.ShuffleTransferrableItems(ItemCodex.ItemTypes._Furniture_SlimeCarpet_OBSOLETE,                ItemCodex.ItemTypes._Furniture_Carpet_RedGigaSlimeCarpet);
                    bFoundUnlegalShit |= this.ShuffleTransferrableItems(ItemCodex.ItemTypes._Furniture_FishDisplay_OBSOLETE,                ItemCodex.ItemTypes._Furniture_WallDecor_Decor_RedFish);
                    bFoundUnlegalShit |= this.ShuffleTransferrableItems(ItemCodex.ItemTypes._Furniture_BeerBarrel_OBSOLETE,                ItemCodex.ItemTypes._Furniture_BigStuff_BeerBarrel);
                }
                if (iSaveFileNumber >= 40)  //Changed SaveFileNumber to 40 because of change in after 01001_066
                {
                    // Exactly ten quickslots are stored, each decoded by __Loading_LoadQuickslot,
                    // and they overwrite the array slots in place.
                    for (int i = 0; i < 10; i++)
                        xGlobalData.xLocalRoguelikeData.lxQuickSlotLocations[i] = __Loading_LoadQuickslot(reader);
                }
                if (iSaveFileNumber >= 101) //Changed SaveFileNumber to 101 because of change in after 13001_028
                {
                    // These two counts are single bytes. Item ids are Int32 and spell ids are
                    // Int16, and the dictionary indexer overwrites existing keys without clearing
                    // the dictionary.
                    Byte iCount3 = reader.ReadByte();
                    for (int i = 0; i < iCount3; i++)
                    {
                        ItemCodex.ItemTypes enType = (ItemCodex.ItemTypes)reader.ReadInt32();
                        Byte indSlot = reader.ReadByte();
                        xGlobalData.xLocalRoguelikeData.deniItemSlotLocations[enType] = indSlot;
                    }
                    iCount3 = reader.ReadByte();
                    for (int i = 0; i < iCount3; i++)
                    {
                        SpellCodex.SpellTypes enType = (SpellCodex.SpellTypes)reader.ReadInt16();
                        Byte indSlot = reader.ReadByte();
                        xGlobalData.xLocalRoguelikeData.deniSpellSlotLocations[enType] = indSlot;
                    }
                }

                //Achievements
                if (iSaveFileNumber >= 41)
                {
                    uiCount = reader.ReadUInt16();
                    xGlobalData.xLocalRoguelikeData.lenRemoteCompletedQuests.Clear();
                    for (int i = 0; i < uiCount; i++)
                        xGlobalData.xLocalRoguelikeData.lenRemoteCompletedQuests.Add((Quests.QuestCodex.QuestID)reader.ReadUInt16());
                }

                if (iSaveFileNumber >= 52)  //52 for items from story mode
                {
                    // Story-mode items are added to the set without clearing it first.
                    uiCount = reader.ReadUInt16();
                    for (int i = 0; i < uiCount; i++)
                        xGlobalData.xLocalRoguelikeData.henItemsFromStoryMode.Add((ItemCodex.ItemTypes)reader.ReadInt32());
                }

                if (iSaveFileNumber >= 55)
                {
                    uiCount = reader.ReadUInt16();
                    xGlobalData.xLocalRoguelikeData.lenRecentSkills.Clear();
                    for (int i = 0; i < uiCount; i++)
                        xGlobalData.xLocalRoguelikeData.lenRecentSkills.Add((SpellCodex.SpellTypes)reader.ReadUInt16());

                    uiCount = reader.ReadUInt16();
                    xGlobalData.xLocalRoguelikeData.lenRecentTalents.Clear();
                    for (int i = 0; i < uiCount; i++)
                        xGlobalData.xLocalRoguelikeData.lenRecentTalents.Add((SpellCodex.SpellTypes)reader.ReadUInt16());
                }

                //Saved character gender
                if (iSaveFileNumber >= 56)
                {
                    // A leading boolean says whether a character display was stored. If it is
                    // false, none of the display fields follow.
                    if (reader.ReadBoolean())
                    {
                        // A fresh display is created, and ChangeGender is called only when the
                        // stored flag says the character is not male. Clothing and hair then come
                        // from the stream.
                        xGlobalData.xLocalRoguelikeData.xSavedDisplay = GlobalData.MainMenu.CharacterDisplay.CreateEmpty();
                        bool isMale = reader.ReadBoolean();
                        if (!isMale)
                            xGlobalData.xLocalRoguelikeData.xSavedDisplay.ChangeGender();
                        xGlobalData.xLocalRoguelikeData.xSavedDisplay.xClothingSet = new PlayerPalette.ClothingSet(reader);
                        xGlobalData.xLocalRoguelikeData.xSavedDisplay.ChangeHair((ItemCodex.ItemTypes)reader.ReadInt32());
                        // The saved name exists only from save number 94, so older saves leave
                        // sSavedName as it was.
                        if (iSaveFileNumber >= 94)
                            xGlobalData.xLocalRoguelikeData.sSavedName = reader.ReadString();
                    }
                }
                if (iSaveFileNumber >= 62)
                {
                    xGlobalData.xLocalRoguelikeData.iUniqueID = reader.ReadInt32();
                    xGlobalData.xLocalRoguelikeData.iSaveRotation = reader.ReadInt16();
                }
                if (iSaveFileNumber >= 63)
                {
                    // The seed count is a single byte, so at most 255 seeds fit.
                    Byte iSize = reader.ReadByte();
                    xGlobalData.xLocalRoguelikeData.liLatestSeeds.Clear();
                    for (int i = 0; i < iSize; i++)
                        xGlobalData.xLocalRoguelikeData.liLatestSeeds.Add(reader.ReadInt32());
                }
                if (iSaveFileNumber >= 65)
                    xGlobalData.xLocalRoguelikeData.iRoguelike_NextEssence = reader.ReadInt32();

                if (iSaveFileNumber >= 78)
                {
                    // Each house part is stored as a part index, a UInt32 byte length and that
                    // many raw bytes. The bytes are written into a new MemoryStream, whose
                    // position is left at its end when it is handed to SaveHouseConfiguration.
                    Byte iCount = reader.ReadByte();
                    for (int i = 0; i < iCount; i++)
                    {
                        byte byPartIndex = reader.ReadByte();
                        UInt32 uiByteCount = reader.ReadUInt32();
                        MemoryStream xMemorySpace = new MemoryStream((Int32)uiByteCount);
                        BinaryWriter xLocalWriter = new BinaryWriter(xMemorySpace);
                        xLocalWriter.Write(reader.ReadBytes((Int32)uiByteCount));
                        this.xGameSessionData.SaveHouseConfiguration(byPartIndex, xMemorySpace);
                    }
                    xGlobalData.xLocalRoguelikeData.deniOwnedFurniture.Clear();
                    uiCount = reader.ReadUInt16();
                    for(int i = 0; i < uiCount; i++)
                        xGlobalData.xLocalRoguelikeData.deniOwnedFurniture.Add((ItemCodex.ItemTypes)reader.ReadInt32(), reader.ReadInt32());
                }

                if (iSaveFileNumber >= 81)
                {
                    xGlobalData.xLocalRoguelikeData.byReplayPrivacySetting = reader.ReadByte();
                    uiCount = reader.ReadUInt16();
                    for (int i = 0; i < uiCount; i++)
                        xGlobalData.xLocalRoguelikeData.henNPCSeen.Add((NPCCodex.NPCTypes)reader.ReadInt32());

                    // The potion count is a byte, and each index must already exist in
                    // lxEquippedPotions. An out-of-range index throws and fails the whole load.
                    Byte iCount = reader.ReadByte();
                    for (int i = 0; i < iCount; i++)
                        this.xLocalPlayer.xInventory.lxEquippedPotions[i].ChangePotionType((ItemCodex.ItemTypes)reader.ReadInt32());

                    // ToList makes a new list that holds the same potion objects as the equipped
                    // list.
                    xGlobalData.xLocalRoguelikeData.lxTruePotions = xLocalPlayer.xInventory.lxEquippedPotions.ToList();

                    // The potion cap comes from the highest potion-upgrade flag in the session
                    // data, not the roguelike flag set. Without any of these flags, iMaxPotions is
                    // left unchanged.
                    if (this.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID.PotionUpgrade_Level9))
                        xLocalPlayer.xInventory.iMaxPotions = 3;
                    else if (this.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID.PotionUpgrade_Level8))
                        xLocalPlayer.xInventory.iMaxPotions = 2;
                    else if (this.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID.PotionUpgrade_Level5))
                        xLocalPlayer.xInventory.iMaxPotions = 1;

                    xGlobalData.xLocalRoguelikeData.bNightInArcadia = reader.ReadBoolean();
                }

                if (iSaveFileNumber >= 83)
                {
                    xGlobalData.xLocalRoguelikeData.iFloorOnLatestDeath = reader.ReadInt32();
                    xGlobalData.xLocalRoguelikeData.iTimesDiedOnHighestFloor = reader.ReadInt32();

                    // Each banter concept is a string key with an Int32 counter, and existing keys
                    // are overwritten.
                    uiCount = reader.ReadUInt16();
                    for (int i = 0; i < uiCount; i++)
                    {
                        String sClause = reader.ReadString();
                        Utility.CInt cCounter = new Utility.CInt(reader.ReadInt32());
                        xGlobalData.xLocalRoguelikeData.dsiLatestTrunkBanterConcepts[sClause] = cCounter;
                    }
                }

                if (iSaveFileNumber >= 84)
                {
                    // Snapshots are grouped by boss: a byte count of bosses, then a UInt16 boss
                    // id, then a byte count of player snapshots for that boss.
                    xGlobalData.xLocalRoguelikeData.denlxBossPlayerSnapshots.Clear();
                    Byte iCount = reader.ReadByte();
                    for (int i = 0; i < iCount; i++)
                    {
                        RogueLikeMode.Room.BossEncounters enChallengeBoss = (RogueLikeMode.Room.BossEncounters)reader.ReadUInt16();
                        Byte iValid = reader.ReadByte();
                        for (int j = 0; j < iValid; j++)
                        {
                            PlayerView xView = GameSessionData.RogueLikeSession.ArcadeModeRunSnapshot.FloorSnapshot.ReadPlayerSnapshot(reader);
                            xGlobalData.xLocalRoguelikeData.AddSnapshotToBoss(xView, enChallengeBoss, true);
                        }
                    }
                }

                if (iSaveFileNumber >= 85)
                {
                    // Damage grades and time grades are two separate byte-counted lists. These
                    // dictionaries are not cleared, only overwritten by key.
                    Byte iCount = reader.ReadByte();
                    for (int i = 0; i < iCount; i++)
                    {
                        RogueLikeMode.Room.BossEncounters enMap = (RogueLikeMode.Room.BossEncounters)reader.ReadUInt16();
                        xGlobalData.xLocalRoguelikeData.denenArenaDamageGrades[enMap] = (GameSessionData.ArcadeGrade)reader.ReadByte();
                    }
                    iCount = reader.ReadByte();
                    for (int i = 0; i < iCount; i++)
                    {
                        RogueLikeMode.Room.BossEncounters enMap = (RogueLikeMode.Room.BossEncounters)reader.ReadUInt16();
                        xGlobalData.xLocalRoguelikeData.denenArenaTimeGrades[enMap] = (GameSessionData.ArcadeGrade)reader.ReadByte();
                    }
                }

                if (iSaveFileNumber >= 86)
                {
                    Byte iCount = reader.ReadByte();
                    // Dojo challenges are added to the set without clearing it.
                    for (int i = 0; i < iCount; i++)
                        this.xGlobalData.xLocalRoguelikeData.henDojoChallengesCompleted.Add((Bagmen.ArcadiaDojoBagman.DojoChallenge)reader.ReadByte());
                }
                if (iSaveFileNumber >= 87)
                {
                    this.xGlobalData.xLocalRoguelikeData.denbyBishopHighscores.Clear();
                    Byte iCount = reader.ReadByte();
                    // In an indexer assignment C# evaluates the key before the value, so the
                    // challenge byte is read before the highscore byte, matching the stored order.
                    for (int i = 0; i < iCount; i++)
                        this.xGlobalData.xLocalRoguelikeData.denbyBishopHighscores[(GameSessionData.RogueLikeSession.BishopRunChallenges)reader.ReadByte()] = reader.ReadByte();
                }

                if (iSaveFileNumber >= 88)
                {
                    // The eggs and both pet dictionaries are cleared so the stored lists fully
                    // replace them.
                    this.xGlobalData.xLocalRoguelikeData.lxPersonallyHatchingEggs.Clear();
                    this.xGlobalData.xLocalRoguelikeData.deniPetsOwned.Clear();
                    this.xGlobalData.xLocalRoguelikeData.deniPetsInTown.Clear();
                    
                    Byte iCount = reader.ReadByte();
                    for (int i = 0; i < iCount; i++)
                        this.xGlobalData.xLocalRoguelikeData.lxPersonallyHatchingEggs.Add(new PetEgg(reader, 0, iSaveFileNumber));

                    iCount = reader.ReadByte();
                    for (int i = 0; i < iCount; i++)
                        this.xGlobalData.xLocalRoguelikeData.deniPetsInTown[(NPCCodex.NPCTypes)reader.ReadInt32()] = reader.ReadUInt16();

                    iCount = reader.ReadByte();
                    for (int i = 0; i < iCount; i++)
                        this.xGlobalData.xLocalRoguelikeData.deniPetsOwned[(NPCCodex.NPCTypes)reader.ReadInt32()] = reader.ReadUInt16();
                }
                if (iSaveFileNumber >= 89)
                {
                    this.xGlobalData.xLocalRoguelikeData.byPetSizeLevel = reader.ReadByte();
                }

                if (iSaveFileNumber >= 91)
                {
                    // The aquarium fish set is cleared here, so the quest-based token added
                    // further down goes into a freshly loaded set.
                    this.xGlobalData.xLocalRoguelikeData.henFishesCaughtWithAquariumBuilt.Clear();
                    Byte iCount = reader.ReadByte();
                    for (int i = 0; i < iCount; i++)
                        this.xGlobalData.xLocalRoguelikeData.henFishesCaughtWithAquariumBuilt.Add((ItemCodex.ItemTypes)reader.ReadInt32());

                    this.xGlobalData.xLocalRoguelikeData.bShowOtherPeoplesFishes = reader.ReadBoolean();
                }
                if (iSaveFileNumber >= 92)
                {
                    this.xGlobalData.xLocalRoguelikeData.denbyFlagRoomCountdown.Clear();
                    Byte iCount = reader.ReadByte();
                    for (int i = 0; i < iCount; i++)
                    {
                        FlagCodex.FlagID enType = (FlagCodex.FlagID)reader.ReadUInt16();
                        this.xGlobalData.xLocalRoguelikeData.denbyFlagRoomCountdown[enType] = reader.ReadUInt16();
                    }
                    
                }
                if (iSaveFileNumber >= 95)
                {
                    this.xGlobalData.xLocalRoguelikeData.bOption_TrunkActivated = reader.ReadBoolean();
                    this.xGlobalData.xLocalRoguelikeData.bOption_SubmitHighscores = reader.ReadBoolean();
                }
                if (iSaveFileNumber >= 98)
                {
                    // The Int32 is stored under the "lmb" key of the local player's persistent
                    // character values.
                    this.xLocalPlayer.dsfArbitraryPersistentCharacterValues["lmb"] = reader.ReadInt32();
                }
                if (iSaveFileNumber >= 103)
                {
                    uiCount = reader.ReadUInt16();
                    for (int i = 0; i < uiCount; i++)
                        this.xGlobalData.xLocalRoguelikeData.henSeenPins.Add((PinCodex.PinType)reader.ReadUInt16());
                }
                if (iSaveFileNumber >= 104)
                {
                    this.xGlobalData.xLocalRoguelikeData.byCatalystsEquipped = reader.ReadByte();
                }

                // The three catalyst flags are counted (0 to 3), and the equipped count is clamped
                // to that number. For example, 3 equipped with only two flags becomes 2.
                Byte byObtainedCatalysts = 0;
                List<FlagCodex.FlagID> lenCatalystFlags = new List<FlagCodex.FlagID>() { FlagCodex.FlagID.CatalystAcquired_Chesteroid, FlagCodex.FlagID.CatalystAcquired_HyperSpheroid, FlagCodex.FlagID.CatalystAcquired_NoisyHexoctahedron };
                for (int i = 0; i < lenCatalystFlags.Count; i++)
                    byObtainedCatalysts += (Byte)(this.xGlobalData.xLocalRoguelikeData.henActiveFlags.Contains(lenCatalystFlags[i]) ? 1 : 0);
                if (this.xGlobalData.xLocalRoguelikeData.byCatalystsEquipped > byObtainedCatalysts)
                    this.xGlobalData.xLocalRoguelikeData.byCatalystsEquipped = byObtainedCatalysts;
                // A completed fish quest always puts the red fatty token into the aquarium set,
                // even for saves that predate the aquarium block.
                if (xGlobalData.xLocalRoguelikeData.lenCompletedQuests.Contains(Quests.QuestCodex.QuestID._005_Fish))
                    this.xGlobalData.xLocalRoguelikeData.henFishesCaughtWithAquariumBuilt.Add(ItemCodex.ItemTypes._Misc_Fish_RedFatty_Token);

                #region Legalize curse slots if necessary
                // Curse_Hard is cleared to None in whichever of the three slots holds it.
                if (xGlobalData.xLocalRoguelikeData.enCurseTreatSlot01 == RogueLikeMode.TreatsCurses.Curse_Hard)
                    xGlobalData.xLocalRoguelikeData.enCurseTreatSlot01 = RogueLikeMode.TreatsCurses.None;
                if (xGlobalData.xLocalRoguelikeData.enCurseTreatSlot02 == RogueLikeMode.TreatsCurses.Curse_Hard)
                    xGlobalData.xLocalRoguelikeData.enCurseTreatSlot02 = RogueLikeMode.TreatsCurses.None;
                if (xGlobalData.xLocalRoguelikeData.enCurseTreatSlot03 == RogueLikeMode.TreatsCurses.Curse_Hard)
                    xGlobalData.xLocalRoguelikeData.enCurseTreatSlot03 = RogueLikeMode.TreatsCurses.None;
                #endregion

                // The score multiplier is recomputed only after the curse slots are settled, so it
                // reflects the clamped slots.
                this._RogueLike_ChangeScoreMultiplier();
                // Saves below 105 with a highest floor above 9 have it halved by integer division.
                // For example, 15 becomes 7.
                if (iSaveFileNumber < 105 && xGlobalData.xLocalRoguelikeData.iHighestFloor > 9)
                    xGlobalData.xLocalRoguelikeData.iHighestFloor /= 2;
                
                #region COMPATIBILITY: Give back legal reward items from pre-workshop release
                // Saves below 97 get their quest reward items back, except essence. Then every
                // transferrable item and each default furniture piece is ensured in owned
                // furniture with count 1. Reward items go into the list with Add, so one already
                // there can appear twice.
                if (iSaveFileNumber < 97)
                {
                    foreach (var enQuest in CAS.LocalRogueLikeData.lenCompletedQuests)
                    {
                        Quests.QuestDescription xDesc = Quests.QuestCodex.GetQuestDescription(enQuest);
                        if (xDesc.xReward is Quests.TransferrableItemReward)
                        {
                            foreach (ItemDescription xItemDesc in (xDesc.xReward as Quests.TransferrableItemReward).deniRewardItems.Keys)
                            {
                                if (xItemDesc.enType != ItemCodex.ItemTypes._KeyItem_RoguelikeEssence)
                                    CAS.LocalRogueLikeData.lenAquiredTransferrableItems.Add(xItemDesc.enType);
                            }
                        }
                    }

                    foreach (var enItem in CAS.LocalRogueLikeData.lenAquiredTransferrableItems)
                    {
                        if (!xGlobalData.xLocalRoguelikeData.deniOwnedFurniture.ContainsKey(enItem))
                            xGlobalData.xLocalRoguelikeData.deniOwnedFurniture.Add(enItem, 1);
                    }

                    List<ItemCodex.ItemTypes> lenDefaultFurniture = new List<ItemCodex.ItemTypes> {
                            ItemCodex.ItemTypes._Furniture_Table_BasicBigWood,
                            ItemCodex.ItemTypes._Furniture_Table_BasicLongWood,
                            ItemCodex.ItemTypes._Furniture_Chair_BasicWood,
                            ItemCodex.ItemTypes._Furniture_Table_BasicShortWood,
                            ItemCodex.ItemTypes._Furniture_BigStuff_BedWood,
                            ItemCodex.ItemTypes._Furniture_BigStuff_BookCaseWood,
                            ItemCodex.ItemTypes._Furniture_Decoration_BookRed,
                            ItemCodex.ItemTypes._Furniture_Decoration_LampCandles,
                            ItemCodex.ItemTypes._Furniture_Decoration_CandleStick,
                            ItemCodex.ItemTypes._Furniture_WallDecor_Decor_LampCandle,
                            ItemCodex.ItemTypes._Furniture_WallDecor_Window_ShortGreen,
                            ItemCodex.ItemTypes._Furniture_WallType00,
                            ItemCodex.ItemTypes._Furniture_FloorType00
                        };
                    foreach (var enItem in lenDefaultFurniture)
                    {
                        if (!xGlobalData.xLocalRoguelikeData.deniOwnedFurniture.ContainsKey(enItem))
                            xGlobalData.xLocalRoguelikeData.deniOwnedFurniture.Add(enItem, 1);
                    }
                }
                #endregion
            
                // The reader is closed on the success path before returning true.
                reader.Close();
            }
            catch (Exception)
            {
                // Any read or cast failure returns false. Fields assigned before the failure keep
                // their new values, so the data can be partly loaded.
                reader.Close();
                return false;
            }
            return true;
        }
        /// <summary>
        /// If enFrom is present, enTo is appended and one occurrence of enFrom is removed
        /// (List.Remove drops the first match), and the method returns true. Otherwise the list is
        /// untouched and it returns false.
        /// </summary>
        private bool ShuffleTransferrableItems(ItemCodex.ItemTypes enFrom, ItemCodex.ItemTypes enTo)
        {
            if (xGlobalData.xLocalRoguelikeData.lenAquiredTransferrableItems.Contains(enFrom))
            {
                xGlobalData.xLocalRoguelikeData.lenAquiredTransferrableItems.Add(enTo);
                xGlobalData.xLocalRoguelikeData.lenAquiredTransferrableItems.Remove(enFrom);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Prepares the world for a cutscene: it ends dialogue and the in-game menu, ghosts
        /// frosty-friend NPC movement, interrupts environments and spells, hides pets and clears
        /// per-player effects. _Cutscene_Exited undoes the ghosting and hiding.
        /// </summary>
        public void _Cutscene_Entered()
        {
            //Cease ALL dialogue actions
            this.xDialogueSystem.EndDialogue();
            if (this.xInGameMenu.bInGameMenu)
                this.xInGameMenu.Exit();

            //NPC handling
            foreach (NPC xNPC in this.dixNPCList.Values)
            {
                // Frosty-friend NPCs become ghosts in the movement collider group, so they do not
                // block movement during the cutscene. They are switched back to NonGhost on exit.
                if (xNPC.xBehaviour is Behaviours.FrostyFriendBaseAI)
                    xNPC.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);
            }

            //Dynamic environment, end all ongoing events that aren't supposed to faff about during cutscenes
            foreach (DynamicEnvironment xDynEnv in this.xEntityMaster.dixDynamicEnvironment.Values)
                xDynEnv.OnGameStateInterrupt(StateMaster.StateInterruptReason.Cutscene);

            //Various entities
            foreach (var xISpellInstance in this.xEntityMaster.dixActiveSpellInstances.Values)
                xISpellInstance.OnGameStateInterrupt(StateMaster.StateInterruptReason.Cutscene);

            //Player stuff
            foreach (PlayerView xPlayer in this.dixPlayers.Values)
            {
                xPlayer.xEntity.xResurrectAid.Reset();

                // Pets are hidden only for players who have not set bHidePet, which matches the
                // condition used on exit to show them again.
                if (!xPlayer.xEquipment.bHidePet)
                {
                    NPC xPetNPC = _Pet_FindPetInstanceOfOwner(xPlayer);
                    if (xPetNPC != null)
                        ((xPetNPC.xBehaviour as Behaviours.PetAI)).TurnInvisible(false);
                }

				if (xPlayer.xEntity.xFullFocusGroundEffect != null)
				{
					// The full-focus ground effect fades over 20 from the player's current alpha
					// to 0 through a watcher. The reference is cleared right away, so the player
					// no longer owns it.
					this._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(
						xPlayer.xEntity.xFullFocusGroundEffect.xRenderComponent, 20,
						xPlayer.xEntity.xRenderComponent.fAlpha, 0f), true);
					xPlayer.xEntity.xFullFocusGroundEffect = null;
				}
                xPlayer.xEntity.iUtilityFlowCount = 0;
                
                // The listed potion status effects are removed in every mode except roguelike,
                // where they persist through cutscenes.
                if (CAS.GameMode != StateMaster.GameModes.RogueLike)
                {
                    xPlayer.xEntity.xBaseStats.RemoveStatusEffect(BaseStats.StatusEffectSource.SpeedPotionASPD);
                    xPlayer.xEntity.xBaseStats.RemoveStatusEffect(BaseStats.StatusEffectSource.SpeedPotionCSPD);
                    xPlayer.xEntity.xBaseStats.RemoveStatusEffect(BaseStats.StatusEffectSource.LootPotion);
                    xPlayer.xEntity.xBaseStats.RemoveStatusEffect(BaseStats.StatusEffectSource.WealthPotion);
                    xPlayer.xEntity.xBaseStats.RemoveStatusEffect(BaseStats.StatusEffectSource.DamagePotionATK);
                    xPlayer.xEntity.xBaseStats.RemoveStatusEffect(BaseStats.StatusEffectSource.DamagePotionMATK);
                    xPlayer.xEntity.xBaseStats.RemoveStatusEffect(BaseStats.StatusEffectSource.CritPotion);
                }
            }

            //Bad End: Death
            if (this.xStateMaster.enPlayingState == StateMaster.GameplayStates.GameOverScreen && CAS.GameMode == StateMaster.GameModes.Story)
            {
                // If a story-mode cutscene starts on the game-over screen, the song is stopped,
                // play resumes, every player is revived, the game-over control is reset and full
                // saturation is restored.
                this.xSoundSystem.StopSong(30);
                this.xStateMaster.enPlayingState = StateMaster.GameplayStates.Playing;
                foreach (PlayerView xPlayer in this.dixPlayers.Values)
                    _Player_GameoverRevivePlayer(xPlayer);
                this.xStateMaster.xGameOverControl.Reset();

                this.xRenderMaster.fDesaturatePostProcess = 1.0f;
            }
        }
        public void _Cutscene_Exited()
        {
            // The global NPC interaction cooldown is set to 45 when the cutscene ends.
            NPC.GlobalNPCInteractionCooldown = 45;

            //NOTE: THIS HAS TO BE IN RIGHT ORDER AND STAY LIKE THIS BECAUSE GODDAMNIT
            foreach (PlayerView xPlayer in this.dixPlayers.Values)
            {
                // Pets are shown again under the same bHidePet condition used when they were
                // hidden.
                if (!xPlayer.xEquipment.bHidePet)
                {
                    var entry = _Pet_FindPetInstanceOfOwner(xPlayer);
                    if (entry != null)
                        ((entry.xBehaviour as Behaviours.PetAI)).TurnVisible();
                }
            }

            foreach (var xISpellInstance in this.xEntityMaster.dixActiveSpellInstances.Values)
            {
                // Each frosty-friend spell instance is teleported if its pet sits on a different
                // layer than expected, and is revived when it was marked to die.
                if (xISpellInstance is _Spells_FrostyFriendInstance)
                {
                    _Spells_FrostyFriendInstance xFrost = xISpellInstance as _Spells_FrostyFriendInstance;
                    Behaviours.FrostyFriendBaseAI xFrostyAI = xFrost.xPet.xBehaviour as Behaviours.FrostyFriendBaseAI;
                    xFrost.ForceTeleportIfDifferentLayers();
                    if (xFrostyAI.bGonnaDie)
                        xFrostyAI.Revive();
                }
            }

            foreach (NPC xNPC in this.dixNPCList.Values)
            {
                // This restores NonGhost movement collision on the frosty-friend NPCs that were
                // ghosted on entry.
                if (xNPC.xBehaviour is Behaviours.FrostyFriendBaseAI)
                    xNPC.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.NonGhost);
            }
        }

        public void _Cutscene_ClientReportEnd()
        {
            // The client reports that the cutscene finished, sending the active cutscene id, or 0
            // when none is active, on channel 4 with reliable ordered delivery.
            OutMessage oMessage = this._Network_CreateMessage();
            oMessage.Write(NetworkMessage.MessageTypes.CutsceneResponse);
            if (xCutsceneMaster.xActiveCutscene != null)
                oMessage.Write((Int32)xCutsceneMaster.xActiveCutscene.enID);
            else
                oMessage.Write(0);
            this._Network_SendMessage(oMessage, 4, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
        }
        public void _Cutscene_ServerSendEndQuery()
        {
            OutMessage oMsg = this._Network_CreateMessage();
            // Sends the byte 252 followed by the Cutscene interrupt reason on channel 4 with
            // reliable ordered delivery.
            oMsg.Write((Byte)252);
            oMsg.Write((Byte)StateMaster.StateInterruptReason.Cutscene);
            this._Network_SendMessage(oMsg, 4, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
        }
        public void _Cutscene_ServerCheckForEnd()
        {
            // Does nothing unless the cutscene master is waiting for players to sync.
            if (!xCutsceneMaster.bWaitingForSync)
                return;

            //All players are ready
            if (this.dixPlayers.Count == this.xNetworkInfo.xServerHelper.lxPlayersDoneWithCutscene.Count)
                this._Cutscene_ServerBroadcastEnd();
        }
        #endregion
    }
}
