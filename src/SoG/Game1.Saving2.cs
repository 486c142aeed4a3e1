using System;
using System.Collections.Generic;
using System.IO;

namespace SoG
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>Loads the local player's character of a save slot; false if there is none or it could not be read.</summary>
        public bool _GameLoading_LoadLocalCharacter(int iSaveSlot)
        {
            return _Loading_LoadCharacterFromFile(iSaveSlot);
        }

        /// <summary>
        /// True unless the slot's character file was written by a newer version than
        /// iSaveFileIteration + iLeeway (a slot without a file passes).
        /// </summary>
        public bool _Loading_CompareCharacterVersion(int iSaveSlot, int iLeeway)
        {
            string sPath = sAppData + "Characters/" + iSaveSlot + ".cha";
            if (!File.Exists(sPath))
                return true;
            using (BinaryReader br = new BinaryReader(new FileStream(sPath, FileMode.Open, FileAccess.Read)))
            {
                if (br.BaseStream.Length < 4)
                    return false;
                return br.ReadInt32() <= iSaveFileIteration + iLeeway;
            }
        }

        /// <summary>A character load failed half way: the local player starts over as a new character.</summary>
        public void _ResetCharacterLoadAfterReject()
        {
            _Menu_StartNewGame();
        }

        /// <summary>
        /// Reads a world file back in the order _Saving_SaveWorldToFile writes it. A slot without
        /// a file leaves the session as it is (a new world).
        /// </summary>
        public void _Loading_LoadWorldFromFile(int iFileSlot)
        {
            string sPath = sAppData + "Worlds/" + iFileSlot + ".wld";
            if (!File.Exists(sPath))
                return;
            using (BinaryReader br = new BinaryReader(new FileStream(sPath, FileMode.Open, FileAccess.Read)))
            {
                br.ReadInt32();
                xGameSessionData.enSavePoint = (SavePoint.SavePointID)br.ReadInt32();
                GameSessionData.iBaseDifficulty = br.ReadInt32();

                xGameSessionData.henActiveFlags.Clear();
                ushort iFlags = br.ReadUInt16();
                for (int i = 0; i < iFlags; i++)
                    xGameSessionData.henActiveFlags.Add((FlagCodex.FlagID)br.ReadUInt16());

                Quests.QuestLog questLog = xLocalPlayer.xJournalInfo.xQuestLog;
                questLog.lxActiveQuests.Clear();
                int iCount = br.ReadInt32();
                for (int i = 0; i < iCount; i++)
                {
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
                    foreach (Quests.QuestObjective xObjective in xQuest.lxObjectives)
                        for (int k = 0; k < xObjective.liAlterableValues.Count; k++)
                            xObjective.liAlterableValues[k] = br.ReadUInt16();
                    questLog.lxCompletedQuests.Add(xQuest);
                }

                Quests.QuestCodex.QuestID enTracked = (Quests.QuestCodex.QuestID)br.ReadUInt16();
                xHUD.xTrackedQuest = questLog.lxActiveQuests.Find(xQuest => xQuest.enQuestID == enTracked);

                xLocalPlayer.xJournalInfo.denbyKeys.Clear();
                iCount = br.ReadInt32();
                for (int i = 0; i < iCount; i++)
                {
                    Level.WorldRegion enRegion = (Level.WorldRegion)br.ReadInt32();
                    xLocalPlayer.xJournalInfo.denbyKeys[enRegion] = br.ReadByte();
                }

                xGameSessionData.dSeasons.Clear();
                ushort iSeasons = br.ReadUInt16();
                for (int i = 0; i < iSeasons; i++)
                {
                    Level.ZoneEnum enZone = (Level.ZoneEnum)br.ReadInt32();
                    xGameSessionData.dSeasons[enZone] = (RenderMaster.PlayfieldRenderPass)br.ReadByte();
                }

                xGameSessionData.enSavePoint = (SavePoint.SavePointID)br.ReadInt32();

                xGameSessionData.dsfArbitraryPersistentValues.Clear();
                ushort iValues = br.ReadUInt16();
                for (int i = 0; i < iValues; i++)
                {
                    string sKey = br.ReadString();
                    xGameSessionData.dsfArbitraryPersistentValues[sKey] = br.ReadSingle();
                }
            }
        }

        /// <summary>
        /// The automatic save after zoning and at story events: in story mode (not in a replay)
        /// the world of the current slot is written, and the slot list with its save point.
        /// </summary>
        public void _Saving_DoTheAutoSaveBoom()
        {
            if (CAS.GameMode != StateMaster.GameModes.Story || CAS.PlayingReplay != null)
                return;
            int iSlot = xGameSessionData.iSaveSlot;
            _Saving_SaveWorldToFile(iSlot);
            if (iSlot < xGlobalData.lxWorldSaves.Count)
            {
                xGlobalData.lxWorldSaves[iSlot].enSavePointID = xGameSessionData.enSavePoint;
                xGlobalData.lxCharacterSaves[iSlot].iLevel = xLocalPlayer.xViewStats.iLevel;
                xGlobalData.lxCharacterSaves[iSlot].iTimePlayedInFrames = xLocalPlayer.iTimePlayed;
            }
            _Saving_SaveGlobalToFile();
        }
    }
}
