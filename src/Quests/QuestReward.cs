/*
 * Base type for quest rewards, with empty GrantReward and Render hooks. AwardGot marks the reward
 * as granted and reports whether it had already been granted.
 */
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using SoG;

namespace Quests
{
    public class QuestReward
    {
        public bool bAwardGotLol = false;
        protected bool AwardGot()
        {
            // The old flag is read before the flag is set, so the first call returns false and
            // every later call returns true.
            bool bWasAlreadyGot = this.bAwardGotLol;
            this.bAwardGotLol = true;
            return bWasAlreadyGot;
        }
        public virtual void GrantReward(PlayerView xView)
        {
        }
        public virtual void Render(SpriteBatch spriteBatch, Vector2 p_v2TopLeft, Vector2 p_v2Offset, float fAlpha, float p_fScale, float fUniversalScale, Color cThisCol)
        {
        }
    }

}
