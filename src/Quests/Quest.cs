/*
 * Holds one quest's objectives, split into consecutive groups whose sizes are listed in
 * liObjectiveGroups, with byCurrentObjectiveGroup pointing at the active group.
 * GetStartOfCurrentGroup sums the sizes of the earlier groups to find the first objective index of
 * the current group. The two request methods pass a network update to one objective by its index.
 * SetToCompleted moves to the last group and completes every objective.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using SoG;

namespace Quests
{
    public class Quest
    {
        public QuestCodex.QuestID enQuestID;
        public List<Level.ZoneEnum> lenRelevantZones = new List<Level.ZoneEnum>();
        public List<FlagCodex.FlagID> lenFlagsSetInQuest = new List<FlagCodex.FlagID>();
        public QuestDescription xDescription;
        public bool bResetInArcadia = true;
        public QuestReward xReward;

        /// <summary>
        /// Each entry is a group size, and the objectives of each group follow those of the
        /// previous group in lxObjectives.
        /// </summary>
        public List<int> liObjectiveGroups = new List<int>();
        public List<QuestObjective> lxObjectives = new List<QuestObjective>();
        public byte byObjectiveLastUpdated = 0;
        public float fMinMultiplier = 0.0f;
        public ushort iRemoveOnLoadForVersionsBefore = 0;
        public byte byCurrentObjectiveGroup = 0;
        public bool bHideNextObjectiveGroups = false;
        public int iQuestUpdateTimer = 0;

        public Quest() 
        {
            // Read once at construction from SpellVariable.
            fMinMultiplier = SpellVariable.Get(SpellVariable.Handle.Misc_Treat_AchievementDisabledThreshold);
        }

        public int GetStartOfCurrentGroup()
        {
            int iGroup = this.byCurrentObjectiveGroup;

            int iToReturn = 0;

            // Example: with sizes [2, 3, 1] and current group 2, the sum is 2 + 3 = 5, so group 2
            // starts at lxObjectives[5]. byCurrentObjectiveGroup must not exceed
            // liObjectiveGroups.Count, or the indexer throws.
            for (int i = 0; i < iGroup; i++)
            {
                iToReturn += liObjectiveGroups[i];
            }
            return iToReturn;
        }
        public void SetToCompleted()
        {
            // With an empty liObjectiveGroups, Count - 1 is -1, and the unchecked cast stores 255.
            this.byCurrentObjectiveGroup = (byte)(liObjectiveGroups.Count - 1);
            for (int i = 0; i < this.lxObjectives.Count; i++)
            {
                this.lxObjectives[i].SetToCompleted();
            }
        }
        public void ServerRequestObjectiveUpdate(byte byObjectiveID, byte byEventID, params float[] afParams)
        {
            // byObjectiveID indexes the whole lxObjectives list, not just the current group; an ID
            // past the end throws.
            lxObjectives[byObjectiveID].ServerRequestUpdate(byEventID, afParams);
        }
        public void ClientRequestObjectiveUpdate(byte byObjectiveID, PlayerView xSourceView, byte byEventID, params float[] afParams)
        {
            lxObjectives[byObjectiveID].ClientRequestUpdate(byEventID, xSourceView, afParams);
        }
    }
}
