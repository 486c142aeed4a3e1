/*
 * Quest reward that grants a fixed amount of experience to the local player, hands out a set of
 * items, and draws both in the quest journal. With bGiveOnlyToServer set, a client stops after the
 * experience step, so only a non-client gives the items. Render picks one of three layouts by item
 * count. Three or more items get a centred, squeezed row without the experience icon. One or two
 * items get the experience icon followed by item slots. No items get the experience icon alone,
 * shifted right.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Quests
{
    /// <summary>
    /// Contains Base quest reward. Grants experience.
    /// </summary>
    public class ExpItemReward : QuestReward
    {
        /// <summary>
        /// Amount passed to the game's experience grant, which also receives the Boss category.
        /// </summary>
        public int iExpGranted;

        public bool bGiveOnlyToServer = false;

        /// <summary>
        /// Filled by AddItem. Add throws on a repeated description, so each item appears once with
        /// one amount.
        /// </summary>
        public Dictionary<SoG.ItemDescription, UInt16> deniRewardItems = new Dictionary<SoG.ItemDescription, UInt16>();

        #region Constructor
        public ExpItemReward(int p_iEXP)
        {
            iExpGranted = p_iEXP;
        }
        #endregion

        public void AddItem(SoG.ItemCodex.ItemTypes p_enType, UInt16 p_iAmount)
        {
            deniRewardItems.Add(SoG.ItemCodex.GetItemDescription(p_enType), p_iAmount);
        }

        public override void GrantReward(SoG.PlayerView xView)
        {
            // Returns before any experience or items are given when AwardGot() is true.
            if (AwardGot())
            {
                // User already got this reward. Leave.
                return;
            }

            #region Exp and Item Rewards
            SoG.Game1 game = SoG.Program.GetTheGame();

            // Experience goes to game.xLocalPlayer rather than xView, and it is granted before the
            // network check, so every network role gains it.
            game._Player_GrantEXPToPlayer(game.xLocalPlayer, iExpGranted, SoG.EnemyDescription.Category.Boss);
            if (bGiveOnlyToServer)
            {
                if (SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Client)
                {
                    return; // No, client.
                }
            }

            // Each entry's amount is the quantity picked up for xView.
            foreach(KeyValuePair<SoG.ItemDescription, UInt16> w in deniRewardItems)
            {
                game._Item_PickUp(w.Key.enType, xView, w.Value);
            }
            #endregion
        }

        public override void Render(SpriteBatch spriteBatch, Vector2 p_v2TopLeft, Vector2 p_v2Offset, float fAlpha, float p_fScale, float fUniversalScale, Color cThisCol)
        {
            // From three items upward the experience icon is left out, and the row is centred on x
            // = 79.
            if (deniRewardItems.Count >= 3)
            {
                int iCounter = 0;

                float fSpacingPerIcon = 34;
                float fMaximumSpacingRange = 150;

                // Caps the row width at 150. With five items, 34*5 = 170 > 150, so the spacing
                // drops to 150/5 = 30.
                if (fSpacingPerIcon * deniRewardItems.Count > fMaximumSpacingRange)
                {
                    fSpacingPerIcon = fMaximumSpacingRange / deniRewardItems.Count;
                }

                // Centres the row. With three items the spacing stays 34 and the start is 79 -
                // 17*2 = 45, giving 45, 79, 113. With five items the start is 79 - 15*4 = 19,
                // giving 19, 49, 79, 109, 139.
                float fStartPixel = 79 - fSpacingPerIcon/2 * (deniRewardItems.Count - 1);

                foreach (KeyValuePair<SoG.ItemDescription, UInt16> w in deniRewardItems)
                {
                    spriteBatch.Draw(SoG.InGameMenu.txItemFrame_NotSelected, p_v2TopLeft + new Vector2(fStartPixel + fSpacingPerIcon * iCounter, 19) * fUniversalScale, null, cThisCol * fAlpha, 0, SoG.Utility.Vector2_ToInts(SoG.Utility.PointToVector2(SoG.InGameMenu.txItemFrame_NotSelected.Bounds.Center)) + p_v2Offset, p_fScale * fUniversalScale, SpriteEffects.None, 0);
                    spriteBatch.Draw(w.Key.txDisplayImage, p_v2TopLeft + new Vector2(fStartPixel + fSpacingPerIcon * iCounter, 19) * fUniversalScale, null, cThisCol * fAlpha, 0, SoG.Utility.Vector2_ToInts(SoG.Utility.PointToVector2(w.Key.txDisplayImage.Bounds.Center)) + p_v2Offset, p_fScale * fUniversalScale, SpriteEffects.None, 0);
                    // Count shadow: black at 60% alpha, one pixel right and down, drawn before the
                    // coloured count so the colour sits on top.
                    spriteBatch.DrawString(SoG.InGameMenu.fontItemDescription, "" + w.Value, p_v2TopLeft + new Vector2(fStartPixel + fSpacingPerIcon * iCounter + 1, 40), Color.Black * fAlpha * 0.6f, 0, SoG.Utility.Vector2_ToInts(SoG.InGameMenu.fontItemDescription.MeasureString("" + w.Value) / 2) + p_v2Offset, p_fScale * fUniversalScale, SpriteEffects.None, 0);
                    spriteBatch.DrawString(SoG.InGameMenu.fontItemDescription, "" + w.Value, p_v2TopLeft + new Vector2(fStartPixel + fSpacingPerIcon * iCounter, 39), cThisCol * fAlpha, 0, SoG.Utility.Vector2_ToInts(SoG.InGameMenu.fontItemDescription.MeasureString("" + w.Value) / 2) + p_v2Offset, p_fScale * fUniversalScale, SpriteEffects.None, 0);
                    iCounter++;
                }
            }
            else if (deniRewardItems.Count > 0)
            {
                // One or two items: the experience icon at (40, 22), then slots at x = 100 and
                // 134.
                spriteBatch.Draw(SoG.InGameMenu.txJournal_Quests_Content_RewardEXP, p_v2TopLeft + new Vector2(40, 22) * fUniversalScale, null, cThisCol * fAlpha, 0, SoG.Utility.Vector2_ToInts(SoG.Utility.PointToVector2(SoG.InGameMenu.txJournal_Quests_Content_RewardEXP.Bounds.Center)) + p_v2Offset, p_fScale * fUniversalScale, SpriteEffects.None, 0);
                int iCounter = 0;

                foreach (KeyValuePair<SoG.ItemDescription, UInt16> w in deniRewardItems)
                {
                    // Fixed 34-pixel spacing here, because at most two slots follow the icon.
                    spriteBatch.Draw(SoG.InGameMenu.txItemFrame_NotSelected, p_v2TopLeft + new Vector2(100 + 34 * iCounter, 19) * fUniversalScale, null, cThisCol * fAlpha, 0, SoG.Utility.Vector2_ToInts(SoG.Utility.PointToVector2(SoG.InGameMenu.txItemFrame_NotSelected.Bounds.Center)) + p_v2Offset, p_fScale * fUniversalScale, SpriteEffects.None, 0);
                    spriteBatch.Draw(w.Key.txDisplayImage, p_v2TopLeft + new Vector2(100 + 34 * iCounter, 19) * fUniversalScale, null, cThisCol * fAlpha, 0, SoG.Utility.Vector2_ToInts(SoG.Utility.PointToVector2(w.Key.txDisplayImage.Bounds.Center)) + p_v2Offset, p_fScale * fUniversalScale, SpriteEffects.None, 0);
                    spriteBatch.DrawString(SoG.InGameMenu.fontItemDescription, "" + w.Value, p_v2TopLeft + new Vector2(100 + 34 * iCounter + 1, 40), Color.Black * fAlpha * 0.6f, 0, SoG.Utility.Vector2_ToInts(SoG.InGameMenu.fontItemDescription.MeasureString("" + w.Value) / 2) + p_v2Offset, p_fScale * fUniversalScale, SpriteEffects.None, 0);
                    spriteBatch.DrawString(SoG.InGameMenu.fontItemDescription, "" + w.Value, p_v2TopLeft + new Vector2(100 + 34 * iCounter, 39), cThisCol * fAlpha, 0, SoG.Utility.Vector2_ToInts(SoG.InGameMenu.fontItemDescription.MeasureString("" + w.Value) / 2) + p_v2Offset, p_fScale * fUniversalScale, SpriteEffects.None, 0);
                    iCounter++;
                }
            }
            else
            {
                // No exp and no items.
                spriteBatch.Draw(SoG.InGameMenu.txJournal_Quests_Content_RewardEXP, p_v2TopLeft + new Vector2(40, 22) * fUniversalScale, null, cThisCol * fAlpha, 0, SoG.Utility.Vector2_ToInts(SoG.Utility.PointToVector2(SoG.InGameMenu.txJournal_Quests_Content_RewardEXP.Bounds.Center)) + p_v2Offset + new Vector2(-34,0), p_fScale * fUniversalScale, SpriteEffects.None, 0);
            }
        }
    }
}
