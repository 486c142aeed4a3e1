using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Quests
{
    /// <summary>
    /// Grants no items, but can fake reward items. Yeah, a little weird, but Scourge of Eldodia needed this.
    /// </summary>
    public class SymbolicItemFlagReward : QuestReward
    {
        /// <summary>
        /// Flag raised by GrantReward, and only by hosts or single-player games when
        /// bGiveOnlyToServer is set. bySubTrigger is passed along with it.
        /// </summary>
        public SoG.FlagCodex.FlagID enFlagToTrigger;
        public byte bySubTrigger = 0;
        public bool bNowAwarded = false;

        public bool bGiveOnlyToServer = false;
        /// <summary>
        /// Items shown in the journal only. GrantReward never hands these out; the reward's real
        /// effect is the flag.
        /// </summary>
        public Dictionary<SoG.ItemDescription, UInt16> deniVisualRewardItems = new Dictionary<SoG.ItemDescription, UInt16>();

        #region Constructor
        public SymbolicItemFlagReward()
        {
        }
        #endregion

        /// <summary>
        /// Dictionary.Add throws if the same item type is added twice, so each type may appear only
        /// once per reward.
        /// </summary>
        public void AddItem(SoG.ItemCodex.ItemTypes p_enType, UInt16 p_iAmount)
        {
            // We don't need Reward Items in this case, just visual reward items that did not appear on the actual reward.

            deniVisualRewardItems.Add(SoG.ItemCodex.GetItemDescription(p_enType), p_iAmount);
        }

        public override void GrantReward(SoG.PlayerView xView)
        {
            // Set before the AwardGot check, so it is true even when the grant is skipped because
            // the reward was already got.
            bNowAwarded = true; // We do this here because the user has obtained the reward, not just seen it.

            if (AwardGot())
            {
                // User already got this reward. Leave.
                return;
            }

            #region Exp and Item Rewards
            SoG.Game1 game = SoG.Program.GetTheGame();
            // With bGiveOnlyToServer, a client stops here and never raises the flag itself.
            if (bGiveOnlyToServer)
            {
                if (SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Client)
                {
                    return; // No, client.
                }
            }

            // Runs on hosts and single-player games, and on clients when bGiveOnlyToServer is
            // false.
            SoG.Program.game._Trigger_HandleTriggerEvent(enFlagToTrigger, bySubTrigger); // This will handle transmission across a server, too.
            #endregion
        }

        public override void Render(SpriteBatch spriteBatch, Vector2 p_v2TopLeft, Vector2 p_v2Offset, float fAlpha, float p_fScale, float fUniversalScale, Color cThisCol)
        {
            // Icons are laid out left to right in insertion order, 34 units apart from x = 75, so
            // the third sits at 75 + 68 = 143. An empty dictionary draws nothing.
            Dictionary<SoG.ItemDescription, UInt16> deniUse = deniVisualRewardItems;
            if (deniUse.Count > 0)
            {
                int iCounter = 0;

                foreach (KeyValuePair<SoG.ItemDescription, UInt16> w in deniUse)
                {
                    spriteBatch.Draw(SoG.InGameMenu.txItemFrame_NotSelected, p_v2TopLeft + new Vector2(75 + 34 * iCounter, 19) * fUniversalScale, null, cThisCol * fAlpha, 0, SoG.Utility.Vector2_ToInts(SoG.Utility.PointToVector2(SoG.InGameMenu.txItemFrame_NotSelected.Bounds.Center)) + p_v2Offset, p_fScale * fUniversalScale, SpriteEffects.None, 0);
                    spriteBatch.Draw(w.Key.txDisplayImage, p_v2TopLeft + new Vector2(75 + 34 * iCounter, 19) * fUniversalScale, null, cThisCol * fAlpha, 0, SoG.Utility.Vector2_ToInts(SoG.Utility.PointToVector2(w.Key.txDisplayImage.Bounds.Center)) + p_v2Offset, p_fScale * fUniversalScale, SpriteEffects.None, 0);
                    // The count is drawn twice: a faded black copy one unit right and one down as
                    // a shadow, then the tinted copy on top. Unlike the icons, its offset is not
                    // multiplied by fUniversalScale.
                    spriteBatch.DrawString(SoG.InGameMenu.fontItemDescription, "" + w.Value, p_v2TopLeft + new Vector2(75 + 34 * iCounter + 1, 40), Color.Black * fAlpha * 0.6f, 0, SoG.Utility.Vector2_ToInts(SoG.InGameMenu.fontItemDescription.MeasureString("" + w.Value) / 2) + p_v2Offset, p_fScale * fUniversalScale, SpriteEffects.None, 0);
                    spriteBatch.DrawString(SoG.InGameMenu.fontItemDescription, "" + w.Value, p_v2TopLeft + new Vector2(75 + 34 * iCounter, 39), cThisCol * fAlpha, 0, SoG.Utility.Vector2_ToInts(SoG.InGameMenu.fontItemDescription.MeasureString("" + w.Value) / 2) + p_v2Offset, p_fScale * fUniversalScale, SpriteEffects.None, 0);
                    iCounter++;
                }
            }
        }
    }
}
