/*
 * Quest reward that adds one point of a chosen kind to the player view's stats. Only talent points
 * draw an icon, an orb, in the quest journal.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Quests
{
    /// <summary>
    /// Grants points to the player.
    /// </summary>
    public class SkillPointReward : QuestReward
    {
        /// <summary>
        /// Selects which counter GrantReward increments. Render draws something only for Talent.
        /// </summary>
        public enum SkillPointType
        {
            Talent,
            Silver,
            Gold
        }
        public SkillPointType enType;

        #region Constructor
        public SkillPointReward(SkillPointType enType)
        {
            this.enType = enType;
        }
        #endregion

        public override void GrantReward(SoG.PlayerView xView)
        {
            // Returns without adding a point when AwardGot() is true.
            if (AwardGot())
            {
                // User already got this reward. Leave.
                return;
            }

            if (enType == SkillPointType.Talent)
            {
                // Each grant adds exactly one point to xView's stats. An enType outside the three
                // names changes nothing.
                ++xView.xViewStats.iTalentPoints;
            }
            else if (enType == SkillPointType.Silver)
            {
                ++xView.xViewStats.iSkillPointsSilver;
            }
            else if (enType == SkillPointReward.SkillPointType.Gold)
            {
                ++xView.xViewStats.iSkillPointsGold;
            }
        }

        public override void Render(SpriteBatch spriteBatch, Vector2 p_v2TopLeft, Vector2 p_v2Offset, float fAlpha, float p_fScale, float fUniversalScale, Color cThisCol)
        {
            if (enType == SkillPointType.Talent)
            {
                // The origin is shifted by (-34, 0), which under SpriteBatch's origin handling
                // moves the orb 34 scaled pixels right of (43, 22). Silver and Gold draw nothing.
                spriteBatch.Draw(SoG.InGameMenu.txJournal_Quests_Content_RewardTalentOrb, p_v2TopLeft + new Vector2(43, 22) * fUniversalScale, null, cThisCol * fAlpha, 0, SoG.Utility.Vector2_ToInts(SoG.Utility.PointToVector2(SoG.InGameMenu.txJournal_Quests_Content_RewardTalentOrb.Bounds.Center)) + p_v2Offset + new Vector2(-34, 0), p_fScale * fUniversalScale, SpriteEffects.None, 0);
            }
        }
    }
}
