/*
 * Holds static data about a quest: library keys for its name, summary and description, whether it
 * can be skipped, its intended level, a QuestType category and a reward. It has no behavior; the
 * defaults are empty keys, skippable and level zero.
 */
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using SoG;



namespace Quests
{
    public class QuestDescription
    {
        public enum QuestType
        {
            Main,
            Collect,
            Kill,
            KillMany,
            Deliver
        }

        public string sQuestNameReference = "";
        public string sSummaryReference = "";
        public string sDescriptionReference = "";
        public bool bSkippable = true;
        public int iIntendedLevel = 0;

        public QuestType enType;
        public QuestReward xReward;
    }
}
