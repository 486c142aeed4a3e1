/*
 * Reads and writes two binary save files under sAppData: a global file and the arcade save. The
 * global file holds character and world summaries, saved addresses, the last patch note name and
 * translation data. _Saving_SaveGlobalToFile and _Loading_LoadGlobalFile must match field by
 * field. The loader uses the leading iteration number to decide which later blocks exist. The
 * arcade save is reached through a guarded wrapper and goes through a ".temp" file before
 * replacing the real one. _Saving_BackupRogue copies the existing arcade save into a per-ID backup
 * folder, and the rotation counter it advances is itself stored in the arcade save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.IO;

#region Using Statements
#endregion

namespace SoG
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Saves global data to "main.dtt" in sAppData.
        /// </summary>
        public void _Saving_SaveGlobalToFile()
        {
            _Saving_SaveGlobalToFile("main.dtt");
        }

        /// <summary>
        /// Writes fields in the exact order _Loading_LoadGlobalFile reads them, because the binary
        /// stream has no field names or tags. It returns silently in expo mode or when the space
        /// check for 100000 fails.
        /// </summary>
        public void _Saving_SaveGlobalToFile(string sFileName)
        {
            if (bExpoMode)
                return;

            // sAppData is joined to file names by plain concatenation, so it is expected to end
            // with a path separator.
            if (!Directory.Exists(sAppData))
                Directory.CreateDirectory(sAppData);

            if (!_Saving_HasEnoughSpace(sAppData, 100000))
                return;

            // FileMode.Create truncates any existing file, and writes go straight into it rather
            // than through a temporary file.
            FileStream fs = new FileStream(sAppData + sFileName, FileMode.Create, FileAccess.Write);
            BinaryWriter bw = new BinaryWriter(fs);

            // Iteration number comes first; the loader rejects values below 22 and gates later
            // blocks on it.
            bw.Write(iSaveFileIteration);
            // Each list is prefixed by its count cast to UInt16, so counts stay correct only up to
            // 65535 entries.
            bw.Write((UInt16)xGlobalData.lxCharacterSaves.Count);
            for (int iI = 0; iI < xGlobalData.lxCharacterSaves.Count; iI++)
            {
                bw.Write(xGlobalData.lxCharacterSaves[iI].sCharacterName);
                bw.Write(xGlobalData.lxCharacterSaves[iI].iLevel);
                bw.Write(xGlobalData.lxCharacterSaves[iI].iNumberOfItems);

                // Cosmetic item types are stored as 32-bit ints, while the five colours below are
                // single bytes, so colour enum values must fit in 0–255.
                bw.Write((int)xGlobalData.lxCharacterSaves[iI].enHair);
                bw.Write((int)xGlobalData.lxCharacterSaves[iI].enHat);
                bw.Write((int)xGlobalData.lxCharacterSaves[iI].enFacegear);

                bw.Write(xGlobalData.lxCharacterSaves[iI].bIsMale);
                bw.Write((byte)xGlobalData.lxCharacterSaves[iI].xClothingSet.enHairColor);
                bw.Write((byte)xGlobalData.lxCharacterSaves[iI].xClothingSet.enSkinColor);
                bw.Write((byte)xGlobalData.lxCharacterSaves[iI].xClothingSet.enPonchoColor);
                bw.Write((byte)xGlobalData.lxCharacterSaves[iI].xClothingSet.enShirtColor);
                bw.Write((byte)xGlobalData.lxCharacterSaves[iI].xClothingSet.enPantColor);

                // Play time closes each character entry; the loader reads it back with ReadUInt32.
                bw.Write(xGlobalData.lxCharacterSaves[iI].iTimePlayedInFrames);
            }

            // Each world entry holds its name, its save point ID as an int, and its cleared
            // percentage.
            bw.Write((UInt16)xGlobalData.lxWorldSaves.Count);
            for (int iI = 0; iI < xGlobalData.lxWorldSaves.Count; iI++)
            {
                bw.Write(xGlobalData.lxWorldSaves[iI].sWorldName);
                bw.Write((int)xGlobalData.lxWorldSaves[iI].enSavePointID);
                bw.Write(xGlobalData.lxWorldSaves[iI].iPercentageCleared);
            }

            bw.Write((UInt16)xGlobalData.lxSavedIPs.Count);
            for (int iI = 0; iI < xGlobalData.lxSavedIPs.Count; iI++)
            {
                // Address is written before identifier; the loader passes them to SavedIP in that
                // order.
                bw.Write(xGlobalData.lxSavedIPs[iI].sAdress);
                bw.Write(xGlobalData.lxSavedIPs[iI].sIdentifier);
            }

            // Stores the name of the first patch note, which the loader puts into sLastRead;
            // lxNotes must not be empty or the index throws.
            bw.Write(GlobalData.MainMenu.PatchNoteMenu.lxNotes[0].sPatchName);

            // Translation play time is written as key/value pairs of a string and a uint.
            bw.Write((UInt16)xGlobalData.dsiTimeSpentPlayingWithTranslations.Count);
            foreach (KeyValuePair<string, uint> xPair in xGlobalData.dsiTimeSpentPlayingWithTranslations)
            {
                bw.Write(xPair.Key);
                bw.Write(xPair.Value);
            }

            bw.Write((UInt16)xGlobalData.hsTranslationsVotedFor.Count);
            foreach (string sLanguage in xGlobalData.hsTranslationsVotedFor)
            {
                bw.Write(sLanguage);
            }

            // These two flags sit between the voted and aware-of sets; the loader reads the first
            // only from iteration 60 and the second only from iteration 67.
            bw.Write(xGlobalData.bNeverShowTranslationVotePopup);
            bw.Write(xGlobalData.bHasSeenTheTranslationWelcome);

            bw.Write((UInt16)xGlobalData.hsTranslationsAwareOf.Count);
            foreach (string sLanguage in xGlobalData.hsTranslationsAwareOf)
            {
                bw.Write(sLanguage);
            }

            // Closing the writer also closes the FileStream and flushes the bytes to disk.
            bw.Close();
        }

        /// <summary>
        /// Returns false when the file is missing, its iteration is below 22, or any read throws;
        /// otherwise true. Entries are added to the existing lists and sets rather than replacing
        /// them, so a load onto populated data keeps the old entries. A failed read leaves whatever
        /// was added before the exception.
        /// </summary>
        public bool _Loading_LoadGlobalFile(string sFileName)
        {
            if (!File.Exists(sAppData + sFileName))
                return false;

            FileStream fs = new FileStream(sAppData + sFileName, FileMode.Open, FileAccess.Read);
            BinaryReader bw = new BinaryReader(fs);

            try
            {
                int iSavedIteration = bw.ReadInt32();
                // Files older than iteration 22 are rejected before any data is touched.
                if (iSavedIteration < 22)
                {
                    bw.Close();
                    return false;
                }

                UInt16 iNumberOfCharactersSaved = bw.ReadUInt16();
                for (int iI = 0; iI < iNumberOfCharactersSaved; iI++)
                {
                    // C# evaluates arguments left to right, so name, level and item count are
                    // consumed in the order they were written.
                    SaveFileCharacterInfo xInfo = new SaveFileCharacterInfo(bw.ReadString(), bw.ReadInt32(), bw.ReadInt32());
                    xInfo.enHair = (ItemCodex.ItemTypes)bw.ReadInt32();
                    xInfo.enHat = (ItemCodex.ItemTypes)bw.ReadInt32();
                    xInfo.enFacegear = (ItemCodex.ItemTypes)bw.ReadInt32();

                    xInfo.bIsMale = bw.ReadBoolean();
                    // Byte order matches the writer: hair, skin, poncho, shirt, then pant colour.
                    // Hair colour is cast to PonchoColors on the way back.
                    xInfo.xClothingSet = new PlayerPalette.ClothingSet((PlayerPalette.PonchoColors)bw.ReadByte(), (PlayerPalette.SkinColors)bw.ReadByte(), (PlayerPalette.PonchoColors)bw.ReadByte(), (PlayerPalette.PonchoColors)bw.ReadByte(), (PlayerPalette.PonchoColors)bw.ReadByte());
                    xInfo.iTimePlayedInFrames = bw.ReadUInt32();

                    // From iteration 60 on, character entries are still read to advance the stream
                    // but are discarded.
                    if (iSavedIteration < 60)
                        xGlobalData.lxCharacterSaves.Add(xInfo);
                }

                UInt16 iNumberOfWorldsSaved = bw.ReadUInt16();
                for (int iI = 0; iI < iNumberOfWorldsSaved; iI++)
                {
                    SaveFileWorldInfo xInfo = new SaveFileWorldInfo(bw.ReadString(), (SavePoint.SavePointID)bw.ReadInt32(), bw.ReadInt32());

                    // World entries follow the same rule: they are always read, but kept only for
                    // iterations below 60.
                    if (iSavedIteration < 60)
                        xGlobalData.lxWorldSaves.Add(xInfo);
                }

                if (iSavedIteration >= 18)
                {
                    UInt16 ushNumberOfIPs = bw.ReadUInt16();
                    for (int iI = 0; iI < ushNumberOfIPs; iI++)
                    {
                        // Address then identifier, evaluated left to right, matching the write
                        // order.
                        xGlobalData.lxSavedIPs.Add(new GlobalData.SavedIP(bw.ReadString(), bw.ReadString()));
                    }
                }

                if (iSavedIteration >= 45)
                {
                    GlobalData.MainMenu.PatchNoteMenu.sLastRead = bw.ReadString();
                }
                else
                {
                    // Files before iteration 45 carry no patch name, so sLastRead falls back to
                    // "0.55c".
                    GlobalData.MainMenu.PatchNoteMenu.sLastRead = "0.55c";
                }

                if (iSavedIteration >= 60)
                {
                    ushort ushEntries = bw.ReadUInt16();
                    for (int iI = 0; iI < ushEntries; iI++)
                    {
                        string sLanguage = bw.ReadString();
                        uint uiTime = bw.ReadUInt32();

                        // The indexer assignment means a repeated language key keeps the last time
                        // read instead of throwing.
                        xGlobalData.dsiTimeSpentPlayingWithTranslations[sLanguage] = uiTime;
                    }

                    ushEntries = bw.ReadUInt16();
                    for (int iI = 0; iI < ushEntries; iI++)
                    {
                        // The set ignores duplicate language names.
                        xGlobalData.hsTranslationsVotedFor.Add(bw.ReadString());
                    }

                    xGlobalData.bNeverShowTranslationVotePopup = bw.ReadBoolean();
                }

                if (iSavedIteration >= 67)
                {
                    xGlobalData.bHasSeenTheTranslationWelcome = bw.ReadBoolean();
                }

                if (iSavedIteration >= 68)
                {
                    ushort ushEntries = bw.ReadUInt16();
                    for (int iI = 0; iI < ushEntries; iI++)
                    {
                        xGlobalData.hsTranslationsAwareOf.Add(bw.ReadString());
                    }
                }

                // The reader is closed on success here and on failure in the catch, so the file
                // handle is released either way.
                bw.Close();
            }
            catch
            {
                bw.Close();
                // Any exception while reading is swallowed and reported only as a false result.
                return false;
            }
            return true;
        }

        /// <summary>
        /// Skips saving when locked out by a higher-version save, while a replay plays, or during a
        /// run. Otherwise it runs the furniture step, checks space (posting a chat message on
        /// failure) and the "nosave" debug flag, then writes "arcademode.sav".
        /// </summary>
        public void _Saving_SaveRogueToFile()
        {
            if (RogueLikeMode.LockedOutDueToHigherVersionSaveFile)
                return;

            if (CAS.PlayingReplay != null)
                return;

            if (xGameSessionData.xRogueLikeSession.bInRun == false)
            {
                // Runs before the space and debug checks, so it still runs when the save is then
                // abandoned.
                _RogueLike_PutFurnitureInBox();

                if (!_Saving_HasEnoughSpace(sAppData, 100000))
                {
                    CAS.AddChatMessage("Could not save! Not enough available space!");
                    return;
                }

                if (CAS.IsDebugFlagSet_Release("nosave"))
                    return;

                _Saving_SaveRogueToFile("arcademode.sav");
            }
        }


        /// <summary>
        /// When "arcademode.sav" exists, copies it to
        /// Backups/ArcadeMode_&lt;iUniqueID&gt;/auto&lt;iSaveRotation&gt;.sav, overwriting that
        /// slot. Every tenth round it also copies to a padded round file. The rotation only
        /// advances when a file was backed up.
        /// </summary>
        public void _Saving_BackupRogue()
        {
            if (!_Saving_HasEnoughSpace(sAppData, 100000))
                return;

            string sFileName = "arcademode.sav";
            if (File.Exists(sAppData + sFileName))
            {
                // Backups are grouped per iUniqueID, so different arcade profiles do not overwrite
                // each other's slots.
                string sPath = sAppData + "Backups/ArcadeMode_" + xGlobalData.xLocalRoguelikeData.iUniqueID;
                if (!Directory.Exists(sPath))
                    Directory.CreateDirectory(sPath);
                sPath += "/";
                File.Copy(sAppData + sFileName, sPath + "auto" + xGlobalData.xLocalRoguelikeData.iSaveRotation + ".sav", true);

                // Round counts that are multiples of 10, including 0, get a permanent copy; for
                // example, 30 rounds gives "round00030.sav".
                if (xGlobalData.xLocalRoguelikeData.xStats.iRoundsPlayed % 10 == 0)
                {
                    string sNameSize = xGlobalData.xLocalRoguelikeData.xStats.iRoundsPlayed.ToString();
                    // Left-pads with zeros to five digits; longer numbers such as 123450 stay as
                    // they are.
                    while (sNameSize.Length < 5)
                        sNameSize = "0" + sNameSize;
                    File.Copy(sAppData + sFileName, sPath + "round" + sNameSize + ".sav", true);
                }

                xGlobalData.xLocalRoguelikeData.iSaveRotation++;
                // Cycles 9 → 0, so a rotation starting in range uses at most ten auto files, auto0
                // to auto9.
                if (xGlobalData.xLocalRoguelikeData.iSaveRotation > 9)
                    xGlobalData.xLocalRoguelikeData.iSaveRotation = 0;
            }
        }
        /// <summary>
        /// The "OtherArcadeMode" debug flag overrides the given file name. Everything is written to
        /// sFileName + ".temp" and only then copied over the real file. An exception while writing
        /// therefore leaves the previous save untouched.
        /// </summary>
        public void _Saving_SaveRogueToFile(string sFileName)
        {
            if (CAS.IsDebugFlagSet("OtherArcadeMode"))
            {
                sFileName = "arcademode_other.sav";
            }

            if (!Directory.Exists(sAppData))
                Directory.CreateDirectory(sAppData);

            // Only non-clients refresh the saved quest from the local player's first active quest;
            // a client keeps whatever xSavedQuestInstance already held.
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                if (CAS.LocalPlayer.xJournalInfo.xQuestLog.lxActiveQuests.Count > 0)
                {
                    CAS.LocalRogueLikeData.xSavedQuestInstance = CAS.LocalPlayer.xJournalInfo.xQuestLog.lxActiveQuests[0];
                }
                else
                {
                    CAS.LocalRogueLikeData.xSavedQuestInstance = null;
                }
            }

            FileStream fs = new FileStream(sAppData + sFileName + ".temp", FileMode.Create, FileAccess.Write);
            BinaryWriter bw = new BinaryWriter(fs);

            // The format iteration and version string lead the file, ahead of all roguelike data.
            bw.Write(iSaveFileIteration);
            bw.Write(sVersionNumberOnly);
            bw.Write(xGlobalData.xLocalRoguelikeData.iEssence);
            bw.Write(xGlobalData.xLocalRoguelikeData.iSavedGold);

            bw.Write(xGlobalData.xLocalRoguelikeData.iPerkSlots);
            // Owned perks are written as a UInt16 count followed by one UInt16 per perk. Three
            // perk slots and three curse/treat slots follow.
            bw.Write((UInt16)xGlobalData.xLocalRoguelikeData.lenPerksOwned.Count);
            for (int iI = 0; iI < xGlobalData.xLocalRoguelikeData.lenPerksOwned.Count; iI++)
                bw.Write((UInt16)xGlobalData.xLocalRoguelikeData.lenPerksOwned[iI]);
            bw.Write((UInt16)xGlobalData.xLocalRoguelikeData.enPerkSlot01);
            bw.Write((UInt16)xGlobalData.xLocalRoguelikeData.enPerkSlot02);
            bw.Write((UInt16)xGlobalData.xLocalRoguelikeData.enPerkSlot03);
            bw.Write((UInt16)xGlobalData.xLocalRoguelikeData.enCurseTreatSlot01);
            bw.Write((UInt16)xGlobalData.xLocalRoguelikeData.enCurseTreatSlot02);
            bw.Write((UInt16)xGlobalData.xLocalRoguelikeData.enCurseTreatSlot03);

            bw.Write((UInt16)xGlobalData.xLocalRoguelikeData.henActiveFlags.Count);
            foreach (FlagCodex.FlagID enID in xGlobalData.xLocalRoguelikeData.henActiveFlags)
            {
                bw.Write((UInt16)enID);
            }

            bw.Write(xGlobalData.xLocalRoguelikeData.iAccumulatedScore);
            bw.Write(xGlobalData.xLocalRoguelikeData.iHighestFloor);
            // xStats writes its own block, whose length is decided inside Write.
            xGlobalData.xLocalRoguelikeData.xStats.Write(bw);

            Quests.Quest xQuest = CAS.LocalRogueLikeData.xSavedQuestInstance;
            // With no saved quest, the active quest ID is forced to None so that no quest details
            // follow. With a quest, _enActiveQuest keeps its own value; the detail block is
            // written only when that value is not None.
            if (xQuest == null)
                xGlobalData.xLocalRoguelikeData._enActiveQuest = Quests.QuestCodex.QuestID.None;
            bw.Write((UInt16)xGlobalData.xLocalRoguelikeData._enActiveQuest);
            if (xGlobalData.xLocalRoguelikeData._enActiveQuest != Quests.QuestCodex.QuestID.None)
            {
                bw.Write((UInt16)xQuest.enQuestID);
                // After the objective group, each objective writes its finished flag and then
                // every alterable value. No counts are written, so reading them back depends on
                // the quest's own objective layout.
                bw.Write(xQuest.byCurrentObjectiveGroup);
                {
                    int iICount = xQuest.lxObjectives.Count;
                    for (int iI = 0; iI < iICount; iI++)
                    {
                        bw.Write(xQuest.lxObjectives[iI].bFinished);
                        int iJCount = xQuest.lxObjectives[iI].liAlterableValues.Count;
                        for (int iJ = 0; iJ < iJCount; iJ++)
                        {
                            bw.Write(xQuest.lxObjectives[iI].liAlterableValues[iJ]);
                        }
                    }
                }
            }

            bw.Write((UInt16)xGlobalData.xLocalRoguelikeData.lenCompletedQuests.Count);
            for (int iI = 0; iI < xGlobalData.xLocalRoguelikeData.lenCompletedQuests.Count; iI++)
                bw.Write((UInt16)xGlobalData.xLocalRoguelikeData.lenCompletedQuests[iI]);

            bw.Write((UInt16)xGlobalData.xLocalRoguelikeData.lxHighScoreEntries.Count);
            for (int iI = 0; iI < xGlobalData.xLocalRoguelikeData.lxHighScoreEntries.Count; iI++)
                xGlobalData.xLocalRoguelikeData.lxHighScoreEntries[iI].Save(bw);

            bw.Write((UInt16)xGlobalData.xLocalRoguelikeData.lenAquiredScoreRewards.Count);
            foreach (ItemCodex.ItemTypes enItemType in xGlobalData.xLocalRoguelikeData.lenAquiredScoreRewards)
                bw.Write((int)enItemType);

            bw.Write((UInt16)xGlobalData.xLocalRoguelikeData.lenAquiredTransferrableItems.Count);
            foreach (ItemCodex.ItemTypes enItemType in xGlobalData.xLocalRoguelikeData.lenAquiredTransferrableItems)
                bw.Write((int)enItemType);

            // Exactly ten quickslots are written, so lxQuickSlotLocations needs at least ten
            // entries.
            for (int iI = 0; iI < 10; iI++)
            {
                __Saving_WriteQuickslot(bw, xGlobalData.xLocalRoguelikeData.lxQuickSlotLocations[iI]);
            }

            // Slot-location maps use single-byte counts, which hold only up to 255 entries.
            bw.Write((byte)xGlobalData.xLocalRoguelikeData.deniItemSlotLocations.Count);
            foreach (KeyValuePair<ItemCodex.ItemTypes, byte> pair in xGlobalData.xLocalRoguelikeData.deniItemSlotLocations)
            {
                bw.Write((int)pair.Key);
                bw.Write(pair.Value);
            }

            bw.Write((byte)xGlobalData.xLocalRoguelikeData.deniSpellSlotLocations.Count);
            foreach (KeyValuePair<SpellCodex.SpellTypes, byte> pair in xGlobalData.xLocalRoguelikeData.deniSpellSlotLocations)
            {
                bw.Write((UInt16)pair.Key);
                bw.Write(pair.Value);
            }

            bw.Write((UInt16)xGlobalData.xLocalRoguelikeData.lenRemoteCompletedQuests.Count);
            for (int iI = 0; iI < xGlobalData.xLocalRoguelikeData.lenRemoteCompletedQuests.Count; iI++)
                bw.Write((UInt16)xGlobalData.xLocalRoguelikeData.lenRemoteCompletedQuests[iI]);

            bw.Write((UInt16)xGlobalData.xLocalRoguelikeData.henItemsFromStoryMode.Count);
            foreach (ItemCodex.ItemTypes enItemType in xGlobalData.xLocalRoguelikeData.henItemsFromStoryMode)
                bw.Write((int)enItemType);

            bw.Write((UInt16)xGlobalData.xLocalRoguelikeData.lenRecentSkills.Count);
            for (int iI = 0; iI < xGlobalData.xLocalRoguelikeData.lenRecentSkills.Count; iI++)
                bw.Write((UInt16)xGlobalData.xLocalRoguelikeData.lenRecentSkills[iI]);

            bw.Write((UInt16)xGlobalData.xLocalRoguelikeData.lenRecentTalents.Count);
            for (int iI = 0; iI < xGlobalData.xLocalRoguelikeData.lenRecentTalents.Count; iI++)
                bw.Write((UInt16)xGlobalData.xLocalRoguelikeData.lenRecentTalents[iI]);

            // A boolean marks whether a saved display block follows, so a reader knows whether to
            // expect it.
            if (xGlobalData.xLocalRoguelikeData.xSavedDisplay == null)
                bw.Write(false);
            else
            {
                bw.Write(true);
                bw.Write(xGlobalData.xLocalRoguelikeData.xSavedDisplay.bIsMale);
                xGlobalData.xLocalRoguelikeData.xSavedDisplay.xClothingSet.Write(bw);
                bw.Write((int)xGlobalData.xLocalRoguelikeData.xSavedDisplay.xHairdo.enItemType);

                // Stores the local network nickname inside the display block, so it is written
                // only when a display exists; sSavedName, which the name page offers, follows it.
                bw.Write(xLocalPlayer.sNetworkNickname);
                xGlobalData.xLocalRoguelikeData.sSavedName = xLocalPlayer.sNetworkNickname;
            }

            // Unique ID and save rotation are stored here, so the rotation advanced by
            // _Saving_BackupRogue persists only through a later save.
            bw.Write(xGlobalData.xLocalRoguelikeData.iUniqueID);
            bw.Write(xGlobalData.xLocalRoguelikeData.iSaveRotation);

            // The latest seeds use a byte count, so at most 255 are counted correctly.
            bw.Write((byte)xGlobalData.xLocalRoguelikeData.liLatestSeeds.Count);
            for (int iI = 0; iI < xGlobalData.xLocalRoguelikeData.liLatestSeeds.Count; iI++)
                bw.Write(xGlobalData.xLocalRoguelikeData.liLatestSeeds[iI]);

            bw.Write(xGlobalData.xLocalRoguelikeData.iRoguelike_NextEssence);

            // Each housing configuration is written as its key byte, a uint length, and then raw
            // bytes. GetBuffer can return spare capacity beyond the stream's contents, so only
            // Length bytes are written.
            bw.Write((byte)xGameSessionData.dbyxLocalHousingConfiguration.Count);
            foreach (KeyValuePair<byte, MemoryStream> pair in xGameSessionData.dbyxLocalHousingConfiguration)
            {
                bw.Write(pair.Key);
                bw.Write((uint)pair.Value.Length);
                bw.Write(pair.Value.GetBuffer(), 0, (int)pair.Value.Length);
            }

            bw.Write((UInt16)xGlobalData.xLocalRoguelikeData.deniOwnedFurniture.Count);
            foreach (KeyValuePair<ItemCodex.ItemTypes, int> pair in xGlobalData.xLocalRoguelikeData.deniOwnedFurniture)
            {
                bw.Write((int)pair.Key);
                bw.Write(pair.Value);
            }

            bw.Write(xGlobalData.xLocalRoguelikeData.byReplayPrivacySetting);

            bw.Write((UInt16)xGlobalData.xLocalRoguelikeData.henNPCSeen.Count);
            foreach (NPCCodex.NPCTypes enType in xGlobalData.xLocalRoguelikeData.henNPCSeen)
                bw.Write((int)enType);

            // Equipped potions come from the local player's inventory rather than from roguelike
            // data.
            bw.Write((byte)xLocalPlayer.xInventory.lxEquippedPotions.Count);
            for (int iI = 0; iI < xLocalPlayer.xInventory.lxEquippedPotions.Count; iI++)
            {
                bw.Write((int)xLocalPlayer.xInventory.lxEquippedPotions[iI].enType);
            }

            bw.Write(xGlobalData.xLocalRoguelikeData.bNightInArcadia);
            bw.Write(xGlobalData.xLocalRoguelikeData.iFloorOnLatestDeath);
            bw.Write(xGlobalData.xLocalRoguelikeData.iTimesDiedOnHighestFloor);

            bw.Write((UInt16)xGlobalData.xLocalRoguelikeData.dsiLatestTrunkBanterConcepts.Count);
            foreach (KeyValuePair<string, Utility.CInt> pair in xGlobalData.xLocalRoguelikeData.dsiLatestTrunkBanterConcepts)
            {
                bw.Write(pair.Key);
                // Only the CInt's value field is stored for each banter concept.
                bw.Write(pair.Value.value);
            }

            // Boss snapshots are grouped by encounter: a UInt16 key, a byte count, then each
            // PlayerView written by WritePlayerSnapshot.
            bw.Write((byte)xGlobalData.xLocalRoguelikeData.denlxBossPlayerSnapshots.Count);
            foreach (KeyValuePair<RogueLikeMode.Room.BossEncounters, List<PlayerView>> pair in xGlobalData.xLocalRoguelikeData.denlxBossPlayerSnapshots)
            {
                bw.Write((UInt16)pair.Key);
                bw.Write((byte)pair.Value.Count);
                for (int iI = 0; iI < pair.Value.Count; iI++)
                {
                    PlayerView xView = pair.Value[iI];
                    GameSessionData.RogueLikeSession.ArcadeModeRunSnapshot.FloorSnapshot.WritePlayerSnapshot(xView, bw);
                }
            }

            // Damage and time grades per encounter use a byte count, then a UInt16 key and a byte
            // grade each.
            bw.Write((byte)xGlobalData.xLocalRoguelikeData.denenArenaDamageGrades.Count);
            foreach (KeyValuePair<RogueLikeMode.Room.BossEncounters, GameSessionData.ArcadeGrade> pair in xGlobalData.xLocalRoguelikeData.denenArenaDamageGrades)
            {
                bw.Write((UInt16)pair.Key);
                bw.Write((byte)pair.Value);
            }

            bw.Write((byte)xGlobalData.xLocalRoguelikeData.denenArenaTimeGrades.Count);
            foreach (KeyValuePair<RogueLikeMode.Room.BossEncounters, GameSessionData.ArcadeGrade> pair in xGlobalData.xLocalRoguelikeData.denenArenaTimeGrades)
            {
                bw.Write((UInt16)pair.Key);
                bw.Write((byte)pair.Value);
            }

            bw.Write((byte)xGlobalData.xLocalRoguelikeData.henDojoChallengesCompleted.Count);
            foreach (Bagmen.ArcadiaDojoBagman.DojoChallenge enType in xGlobalData.xLocalRoguelikeData.henDojoChallengesCompleted)
                bw.Write((byte)enType);

            bw.Write((byte)xGlobalData.xLocalRoguelikeData.denbyBishopHighscores.Count);
            foreach (KeyValuePair<GameSessionData.RogueLikeSession.BishopRunChallenges, byte> pair in xGlobalData.xLocalRoguelikeData.denbyBishopHighscores)
            {
                bw.Write((byte)pair.Key);
                bw.Write(pair.Value);
            }

            // Each hatching egg writes its own record after a byte count.
            bw.Write((byte)xGlobalData.xLocalRoguelikeData.lxPersonallyHatchingEggs.Count);
            for (int iI = 0; iI < xGlobalData.xLocalRoguelikeData.lxPersonallyHatchingEggs.Count; iI++)
                xGlobalData.xLocalRoguelikeData.lxPersonallyHatchingEggs[iI].Write(bw);

            bw.Write((byte)xGlobalData.xLocalRoguelikeData.deniPetsInTown.Count);
            // Pets in town and owned pets use an int NPC type and a ushort value per entry.
            foreach (KeyValuePair<NPCCodex.NPCTypes, ushort> xPair in xGlobalData.xLocalRoguelikeData.deniPetsInTown)
            {
                bw.Write((int)xPair.Key);
                bw.Write(xPair.Value);
            }

            bw.Write((byte)xGlobalData.xLocalRoguelikeData.deniPetsOwned.Count);
            foreach (KeyValuePair<NPCCodex.NPCTypes, ushort> xPair in xGlobalData.xLocalRoguelikeData.deniPetsOwned)
            {
                bw.Write((int)xPair.Key);
                bw.Write(xPair.Value);
            }

            bw.Write(xGlobalData.xLocalRoguelikeData.byPetSizeLevel);
            bw.Write((byte)xGlobalData.xLocalRoguelikeData.henFishesCaughtWithAquariumBuilt.Count);
            foreach (ItemCodex.ItemTypes enType in xGlobalData.xLocalRoguelikeData.henFishesCaughtWithAquariumBuilt)
                bw.Write((int)enType);

            bw.Write(xGlobalData.xLocalRoguelikeData.bShowOtherPeoplesFishes);

            // This map uses a byte count even though its values are ushort.
            bw.Write((byte)xGlobalData.xLocalRoguelikeData.denbyFlagRoomCountdown.Count);
            foreach (KeyValuePair<FlagCodex.FlagID, ushort> pair in xGlobalData.xLocalRoguelikeData.denbyFlagRoomCountdown)
            {
                bw.Write((UInt16)pair.Key);
                bw.Write(pair.Value);
            }

            bw.Write(xGlobalData.xLocalRoguelikeData.bOption_TrunkActivated);
            bw.Write(xGlobalData.xLocalRoguelikeData.bOption_SubmitHighscores);

            // The "lmb" value is cast to int, and 0 is written when the key is absent, so the
            // field is always present.
            if (!xLocalPlayer.dsfArbitraryPersistentCharacterValues.ContainsKey("lmb"))
                bw.Write(0);
            else
                bw.Write((int)xLocalPlayer.dsfArbitraryPersistentCharacterValues["lmb"]);

            bw.Write((UInt16)xGlobalData.xLocalRoguelikeData.henSeenPins.Count);
            foreach (PinCodex.PinType pin in xGlobalData.xLocalRoguelikeData.henSeenPins)
                bw.Write((UInt16)pin);

            bw.Write(xGlobalData.xLocalRoguelikeData.byCatalystsEquipped);

            // The writer is closed before the copy so the temp file is complete and no longer held
            // open.
            bw.Close();

            // Copy with overwrite and then delete replaces the existing save, leaving only the
            // final file behind.
            File.Copy(sAppData + sFileName + ".temp", sAppData + sFileName, true);
            File.Delete(sAppData + sFileName + ".temp");
        }
    }
}
