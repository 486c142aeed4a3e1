/*
 * Draws a game-over reward image that fades in while shrinking from 2.5x to normal size over 15
 * calls, advancing the reward's own counter each call.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public partial class Game1 : Game
    {
        public void _State_RenderGameoverAward(GameOverControl.RewardAppear xReward, Vector2 v2Pos)
        {
            float fPerc = 1;
            if (xReward.iCounter < 15)
            {
                // At iCounter 6, fPerc is 0.4, so the image is drawn at 40% opacity and scale 1.9.
                fPerc = xReward.iCounter / 15f;
            }
            this.spriteBatch.Draw(
                xReward.xReward.txDisplayImage,
                v2Pos,
                null,
                Color.White * fPerc,
                0,
                Utility.PointToVector2(xReward.xReward.txDisplayImage),
                1f + (1 - fPerc) * 1.50f,
                SpriteEffects.None,
                0);
            if (xReward.iCounter < 15)
            {
                // The counter stops at 15, which keeps the image fully opaque at scale 1 from then
                // on.
                xReward.iCounter++;
            }
        }
    }
}
