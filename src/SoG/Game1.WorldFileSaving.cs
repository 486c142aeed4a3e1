using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.IO;

namespace SoG
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        #region Saving

        #region Loading

        public Equipment.QuickSlot __Loading_LoadQuickslot(BinaryReader br)
        {
            // The first byte is a tag that picks how the rest of the entry is read: 0 has no
            // payload, 1 is followed by an Int32 item type, and any other value is followed by a
            // UInt16 spell type. A reader that skips this tag misaligns every later field.
            switch (br.ReadByte())
            {
                case 0:
                    // An empty slot is a plain QuickSlot rather than null, so callers always get
                    // an object back.
                    return new Equipment.QuickSlot(); //You must not have had anything in this slot.
                case 1:

                    ItemCodex.ItemTypes itemType = (ItemCodex.ItemTypes)br.ReadInt32();
                    return new Equipment.ItemSlot(itemType);

                // Any tag other than 0 or 1, including unexpected values, is read as a spell
                // entry.
                default:
                    SpellCodex.SpellTypes type = (SpellCodex.SpellTypes)br.ReadUInt16();

                    return new Equipment.SpellSlot(type);
            }
        }
        #endregion

        #region Check If Exists
        /// <summary>
        /// Returns true only if the .cha file existed and was removed. A .bak file is deleted only
        /// alongside an existing .cha, so a lone .bak stays on disk.
        /// </summary>
        public bool _Saving_DeleteCharacterFile(int iFileSlot)
        {
            if (File.Exists(sAppData + "Characters/" + iFileSlot + ".cha"))
            {
                File.Delete(sAppData + "Characters/" + iFileSlot + ".cha");

                if (File.Exists(sAppData + "Characters/" + iFileSlot + ".bak"))
                    File.Delete(sAppData + "Characters/" + iFileSlot + ".bak");

                return true;
            }
            return false;
        }
        public bool _Saving_DeleteWorldFile(int iFileSlot)
        {
            if (File.Exists(sAppData + "Worlds/" + iFileSlot + ".wld"))
            {
                File.Delete(sAppData + "Worlds/" + iFileSlot + ".wld");
                return true;
            }
            return false;
        }

        public bool _Saving_CheckForWorldFile(int iFileSlot)
        {
            return File.Exists(sAppData + "Worlds/" + iFileSlot + ".wld");
        }
        #endregion

        #region World Save/Load

        /// <summary>
        /// Saves the world out to a file.
        /// </summary>
        /// <param name="iFileSlot">The save slot to write the world file for</param>
        public void _Saving_SaveWorldToFile(int iFileSlot)
        {
            if (!Directory.Exists(sAppData + "Worlds/"))
                Directory.CreateDirectory(sAppData + "Worlds/");

            // Needs about 100,000 bytes free under sAppData. If there is less, the save is
            // silently skipped and the existing .wld stays as it was.
            if (!_Saving_HasEnoughSpace(sAppData, /**/100 * 1000))
                return;


            string sBackupPath = "";
            // A per-character backup folder is prepared only when the matching character file
            // exists. Otherwise sBackupPath stays empty and no backup copy is made.
            if (File.Exists(sAppData + "Characters/" + iFileSlot + ".cha"))
            {
                // The saveable name is taken from the network nickname once and stored back on the
                // player, so later saves reuse the same folder name.
                if (xLocalPlayer.sSaveableName == "")
                {
                    xLocalPlayer.sSaveableName = xLocalPlayer.sNetworkNickname;
                    //Remove invalid path characters (like / or \) from the name.
                    string invalid = new string(Path.GetInvalidFileNameChars());
                    foreach (char character in invalid)
                    {
                        xLocalPlayer.sSaveableName = xLocalPlayer.sSaveableName.Replace(character.ToString(), "");
                    }
                }

                // Collector ID and slot are joined with no separator, e.g. ID 12 and slot 3 give
                // "Name_123", the same as ID 1 and slot 23.
                string backupPath = sAppData + "Backups/" + xLocalPlayer.sSaveableName + "_" + xLocalPlayer.xJournalInfo.iCollectorID + iFileSlot;
                if (!Directory.Exists(backupPath))
                    Directory.CreateDirectory(backupPath);
                backupPath += "/";
                sBackupPath = backupPath;
            }

            //Set up the FileStream, and the BinaryWriter.
            FileStream fs = new FileStream(sAppData + "Worlds/" + iFileSlot + ".wld.temp", FileMode.Create, FileAccess.Write);
            BinaryWriter bw = new BinaryWriter(fs);


            #region Write Our Data


            //First, store the current iteration. This is how we'll tell if our file is of the proper type.
            bw.Write(iSaveFileIteration);
             
            //Gather some basic game session data.
            bw.Write((int)this.xGameSessionData.enSavePoint);
            // The field order from here to the end is the file format, and the loader must read it
            // back in the same order and with the same widths.
            bw.Write(GameSessionData.iBaseDifficulty);

            //Then store our flag collection, later restoring it.
            bw.Write((UInt16)this.xGameSessionData.henActiveFlags.Count);
            foreach (FlagCodex.FlagID fi in this.xGameSessionData.henActiveFlags)
            {
                bw.Write((UInt16)fi);
            }

            //Collections of quests may now be saved. Save the Active Quests.
            Quests.QuestLog questLog = xLocalPlayer.xJournalInfo.xQuestLog;
            int iCount = questLog.lxActiveQuests.Count;

            bw.Write(iCount);
            for (int i = 0; i < iCount; i++)
            {
                //Write out our QuestID, so our loader can do the heavy matching.
                bw.Write((UInt16)questLog.lxActiveQuests[i].enQuestID);

                //Write out the current objective group.
                bw.Write(questLog.lxActiveQuests[i].byCurrentObjectiveGroup);

                //Iterate through all the objectives to store the active ones
                for (int j = 0, jCount = questLog.lxActiveQuests[i].lxObjectives.Count; j < jCount; j++)
                {
                    // The number of objectives and alterable values is not written, so the loader
                    // has to know these counts from the quest definition for each ID.
                    bw.Write(questLog.lxActiveQuests[i].lxObjectives[j].bFinished);

                    //We'll assume all quest objective collections don't change.
                    for (int k = 0, kCount = questLog.lxActiveQuests[i].lxObjectives[j].liAlterableValues.Count; k < kCount; k++)
                    {
                        bw.Write(questLog.lxActiveQuests[i].lxObjectives[j].liAlterableValues[k]);
                    }
                }
            }

            //Save the completed quests
            int iCompletedQuests = questLog.lxCompletedQuests.Count;
            bw.Write(iCompletedQuests);
            for (int i = 0; i < iCompletedQuests; i++)
            {
                //Write out our QuestID, so our loader can do the heavy matching.
                bw.Write((UInt16)questLog.lxCompletedQuests[i].enQuestID);

                // Completed quests store no objective group and no finished flags, only the
                // alterable values.
                for (int j = 0, jCount = questLog.lxCompletedQuests[i].lxObjectives.Count; j < jCount; j++)
                {
                    //We'll assume all quest objective collections don't change.
                    for (int k = 0, kCount = questLog.lxCompletedQuests[i].lxObjectives[j].liAlterableValues.Count; k < kCount; k++)
                    {
                        bw.Write(questLog.lxCompletedQuests[i].lxObjectives[j].liAlterableValues[k]);
                    }
                }
            }

            // A missing tracked quest is written as QuestID.Invalid, so this field is always
            // present.
            if (xHUD.xTrackedQuest != null)
                bw.Write((UInt16)this.xHUD.xTrackedQuest.enQuestID);
            else
                bw.Write((UInt16)Quests.QuestCodex.QuestID.None);
           
            //Time to save our keys. First, the count. Then, that many entries.
            int iNumKeys = xLocalPlayer.xJournalInfo.denbyKeys.Count;
            bw.Write(iNumKeys);

            //Save each key, the WorldRegion of the key first, the amount of keys second.
            foreach (KeyValuePair<Level.WorldRegion, byte> kvp in xLocalPlayer.xJournalInfo.denbyKeys)
            {
                bw.Write((int)kvp.Key);
                bw.Write(kvp.Value);
            }

            //Save our Seasons.
            bw.Write((UInt16)this.xGameSessionData.dSeasons.Count);
            foreach (KeyValuePair<Level.ZoneEnum, RenderMaster.PlayfieldRenderPass> kvp in xGameSessionData.dSeasons)
            {
                bw.Write((int)kvp.Key);
                bw.Write((byte)kvp.Value);
            }
            
            //Save where we are.
            bw.Write((int)xGameSessionData.enSavePoint);

            //Write out our Dictionary<,> of arbitrary data. (Dictionary<string,float>)
            bw.Write((ushort)this.xGameSessionData.dsfArbitraryPersistentValues.Count);
            // BinaryWriter writes the string with a length prefix, followed by a 4-byte float.
            foreach (KeyValuePair<string, float> kvp in this.xGameSessionData.dsfArbitraryPersistentValues)
            {
                bw.Write(kvp.Key); //String first.
                bw.Write(kvp.Value); //Then the value.
            }

               #endregion

            //This'll put all our stuff in the file.
            bw.Close();

            //Move our .temp file to the actual file, thus eliminating the chance for save file corruption during saving

            try
            {
                string tempPath = sAppData + "Worlds/" + iFileSlot + ".wld.temp";
                // The finished .temp file overwrites the real .wld only after the writer is
                // closed. If writing fails partway, the previous .wld is left untouched.
                File.Copy(tempPath, sAppData + "Worlds/" + iFileSlot + ".wld", true);
                // Slot 100 never gets a backup copy. The character file goes beside the world
                // under the same name, as the backup restore pairs them (latest.cha, latest.wld).
                if (sBackupPath != "" && iFileSlot != 100)
                {
                    File.Copy(sAppData + "Worlds/" + iFileSlot + ".wld.temp", sBackupPath + "latest.wld", true);
                    File.Copy(sAppData + "Characters/" + iFileSlot + ".cha", sBackupPath + "latest.cha", true);
                }

                // Any exception from the copies or the delete is reported in the chat, as no
                // caller catches it (an autosave would crash the game). The .temp file can then
                // remain.
                File.Delete(sAppData + "Worlds/" + iFileSlot + ".wld.temp");
            }
            catch
            {
                CAS.AddChatMessage("Could not save!");
            }

            return;
        }
        #endregion

        #endregion
    }
}
