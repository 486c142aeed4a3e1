/*
 * Grants and draws a quest reward of gold added to the saved roguelike gold total. GrantReward
 * adds the stored amount unless AwardGot() returns true. Render draws a gold icon, then the amount
 * as one mini orange digit sprite per decimal character. Both drawing steps use the anchor
 * p_v2TopLeft + (80, 22) and shift their origins so the digit row is centred on it and the icon
 * sits to its left.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;

namespace Quests
{
	public class ArcadiaGoldReward : QuestReward
	{
		/// <summary>
		/// The amount is stored as given; no range check is made here.
		/// </summary>
		public ArcadiaGoldReward(int iGoldReward)
		{
			this.iGoldReward = iGoldReward;
		}
		public override void GrantReward(PlayerView xView)
		{
            // When AwardGot() reports true the method exits early, so the saved gold is left
            // unchanged.
            if (this.AwardGot())
            {
                return;
            }
            // Adds to the stored gold rather than replacing it, so several gold rewards stack.
            Program.game.xGlobalData.xLocalRoguelikeData.iSavedGold += this.iGoldReward;
		}
		public override void Render(SpriteBatch spriteBatch, Vector2 p_v2TopLeft, Vector2 p_v2Offset, float fAlpha, float p_fScale, float fUniversalScale, Color cThisCol)
		{
			// The origin below pushes the icon left by half the digit row (length * 10 / 2) plus
			// half its own width plus 2. For 250 that is 15 + Width / 2 + 2, which puts its right
			// edge about 2 px left of the first digit. Width / 2 uses integer division. The icon
			// is scaled by p_fScale * fUniversalScale, but the digits are drawn at scale 1, so the
			// gap only holds at scale 1.
			Texture2D txRogueLike_GoldIcon = RogueLikeUniqueResources.txRogueLike_Village_GoldIcon;
			spriteBatch.Draw(txRogueLike_GoldIcon, p_v2TopLeft + new Vector2(80f, 22f), null, cThisCol * fAlpha, 0f, Utility.Vector2_ToInts(Utility.PointToVector2(txRogueLike_GoldIcon.Bounds.Center) + p_v2Offset + new Vector2(this.iGoldReward.ToString().Length * 10 / 2f + txRogueLike_GoldIcon.Width / 2 + 2f, 0f)), p_fScale * fUniversalScale, SpriteEffects.None, 0f);
            // Each digit is placed 10 px right of the one before, and every digit uses an origin
            // of (length * 10 / 2, 6). This centres the row on the anchor: for 250 the x positions
            // are 0, 10 and 20, each shifted back by 15.
            for (int i = 0; i < this.iGoldReward.ToString().Length; i++)
            {
                // The branch chosen gives the index into txRogueLike_ScoreMini_OrangeScore, which
                // equals the digit's value ('0' to index 0, and so on).
                if (this.iGoldReward.ToString()[i] == '0')
                {
                    spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_ScoreMini_OrangeScore[0], p_v2TopLeft + new Vector2(10 * i, 0f) + new Vector2(80f, 22f), null, cThisCol * fAlpha, 0f, Utility.Vector2_ToInts(p_v2Offset + new Vector2(10 * this.iGoldReward.ToString().Length / 2f, 12f / 2f)), 1f, SpriteEffects.None, 0f);
                }
                else if (this.iGoldReward.ToString()[i] == '1')
                {
                    spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_ScoreMini_OrangeScore[1], p_v2TopLeft + new Vector2(10 * i, 0f) + new Vector2(80f, 22f), null, cThisCol * fAlpha, 0f, Utility.Vector2_ToInts(p_v2Offset + new Vector2(10 * this.iGoldReward.ToString().Length / 2f, 12f / 2f)), 1f, SpriteEffects.None, 0f);
                }
                else if (this.iGoldReward.ToString()[i] == '2')
                {
                    spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_ScoreMini_OrangeScore[2], p_v2TopLeft + new Vector2(10 * i, 0f) + new Vector2(80f, 22f), null, cThisCol * fAlpha, 0f, Utility.Vector2_ToInts(p_v2Offset + new Vector2(10 * this.iGoldReward.ToString().Length / 2f, 12f / 2f)), 1f, SpriteEffects.None, 0f);
                }
                else if (this.iGoldReward.ToString()[i] == '3')
                {
                    spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_ScoreMini_OrangeScore[3], p_v2TopLeft + new Vector2(10 * i, 0f) + new Vector2(80f, 22f), null, cThisCol * fAlpha, 0f, Utility.Vector2_ToInts(p_v2Offset + new Vector2(10 * this.iGoldReward.ToString().Length / 2f, 12f / 2f)), 1f, SpriteEffects.None, 0f);
                }
                else if (this.iGoldReward.ToString()[i] == '4')
                {
                    spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_ScoreMini_OrangeScore[4], p_v2TopLeft + new Vector2(10 * i, 0f) + new Vector2(80f, 22f), null, cThisCol * fAlpha, 0f, Utility.Vector2_ToInts(p_v2Offset + new Vector2(10 * this.iGoldReward.ToString().Length / 2f, 12f / 2f)), 1f, SpriteEffects.None, 0f);
                }
                else if (this.iGoldReward.ToString()[i] == '5')
                {
                    spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_ScoreMini_OrangeScore[5], p_v2TopLeft + new Vector2(10 * i, 0f) + new Vector2(80f, 22f), null, cThisCol * fAlpha, 0f, Utility.Vector2_ToInts(p_v2Offset + new Vector2(10 * this.iGoldReward.ToString().Length / 2f, 12f / 2f)), 1f, SpriteEffects.None, 0f);
                }
                else if (this.iGoldReward.ToString()[i] == '6')
                {
                    spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_ScoreMini_OrangeScore[6], p_v2TopLeft + new Vector2(10 * i, 0f) + new Vector2(80f, 22f), null, cThisCol * fAlpha, 0f, Utility.Vector2_ToInts(p_v2Offset + new Vector2(10 * this.iGoldReward.ToString().Length / 2f, 12f / 2f)), 1f, SpriteEffects.None, 0f);
                }
                else if (this.iGoldReward.ToString()[i] == '7')
                {
                    spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_ScoreMini_OrangeScore[7], p_v2TopLeft + new Vector2(10 * i, 0f) + new Vector2(80f, 22f), null, cThisCol * fAlpha, 0f, Utility.Vector2_ToInts(p_v2Offset + new Vector2(10 * this.iGoldReward.ToString().Length / 2f, 12f / 2f)), 1f, SpriteEffects.None, 0f);
                }
                else if (this.iGoldReward.ToString()[i] == '8')
                {
                    spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_ScoreMini_OrangeScore[8], p_v2TopLeft + new Vector2(10 * i, 0f) + new Vector2(80f, 22f), null, cThisCol * fAlpha, 0f, Utility.Vector2_ToInts(p_v2Offset + new Vector2(10 * this.iGoldReward.ToString().Length / 2f, 12f / 2f)), 1f, SpriteEffects.None, 0f);
                }
                else
                {
                    // Any character not matched above, including '9', draws the sprite at index 9.
                    spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_ScoreMini_OrangeScore[9], p_v2TopLeft + new Vector2(10 * i, 0f) + new Vector2(80f, 22f), null, cThisCol * fAlpha, 0f, Utility.Vector2_ToInts(p_v2Offset + new Vector2(10 * this.iGoldReward.ToString().Length / 2f, 12f / 2f)), 1f, SpriteEffects.None, 0f);
                }
            }
		}
		/// <summary>
		/// Public, so it can be changed after construction; GrantReward and Render both read it
		/// when they run.
		/// </summary>
		public int iGoldReward;
	}
}
