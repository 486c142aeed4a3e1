/*
 * Quest reward that gives experience, fires a game flag trigger, and shows one set of items in the
 * journal before the reward is taken and another set after. Items added with AddFakeItem are only
 * ever drawn. Items added with AddItem are drawn once bNowAwarded is set, and they are handed out
 * only when bActuallyGive is true. GrantReward sets bNowAwarded, which Render reads to pick the
 * list, so the journal changes once a grant has been attempted. bGiveOnlyToServer stops clients
 * after the experience step, before the trigger and the items.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Quests
{
    /// <summary>
    /// Grants experience and can fake item rewards early. Items are granted when the flag is triggered.
    /// </summary>
    public class ExpFakeItemFlagReward : QuestReward
    {
        public int iExpGranted;

        public SoG.FlagCodex.FlagID enFlagToTrigger;
        /// <summary>
        /// Passed with enFlagToTrigger to the trigger handler; it stays 0 unless set.
        /// </summary>
        public byte bySubTrigger = 0;
        /// <summary>
        /// Set on the first GrantReward call, even when that call returns early. Render shows
        /// deniFakeRewardItems while this is false and deniVisualRewardItems afterwards.
        /// </summary>
        public bool bNowAwarded = false;

        public bool bGiveOnlyToServer = false;

        /// <summary>
        /// While this is false, the visual items are only drawn and never given.
        /// </summary>
        public bool bActuallyGive = false;

        /// <summary>
        /// The two lists are independent and neither is copied into the other, so both must be
        /// filled if the rows before and after the grant should show items.
        /// </summary>
        public Dictionary<SoG.ItemDescription, UInt16> deniFakeRewardItems = new Dictionary<SoG.ItemDescription, UInt16>();
        public Dictionary<SoG.ItemDescription, UInt16> deniVisualRewardItems = new Dictionary<SoG.ItemDescription, UInt16>();

        #region Constructor
        public ExpFakeItemFlagReward(int p_iEXP)
        {
            iExpGranted = p_iEXP;
        }
        #endregion

        public void AddItem(SoG.ItemCodex.ItemTypes p_enType, UInt16 p_iAmount)
        {
            deniVisualRewardItems.Add(SoG.ItemCodex.GetItemDescription(p_enType), p_iAmount);
        }

        public void AddFakeItem(SoG.ItemCodex.ItemTypes p_enType, UInt16 p_iAmount)
        {
            deniFakeRewardItems.Add(SoG.ItemCodex.GetItemDescription(p_enType), p_iAmount);
        }

        public override void GrantReward(SoG.PlayerView xView)
        {
            bNowAwarded = true; // We do this here because the user has obtained the reward, not just seen it.

            if (AwardGot())
            {
                // User already got this reward. Leave.
                return;
            }

            #region Exp and Item Rewards
            SoG.Game1 game = SoG.Program.GetTheGame();

            // Experience goes to the local player rather than to xView, and it is granted before
            // the server-only check, so clients still gain it.
            game._Player_GrantEXPToPlayer(game.xLocalPlayer, iExpGranted, SoG.EnemyDescription.Category.Boss);
            if (bGiveOnlyToServer)
            {
                if (SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Client)
                {
                    return; // No, client.
                }
            }

            // Runs before the item loop, so when bActuallyGive is false the trigger is the only
            // effect besides experience.
            SoG.Program.game._Trigger_HandleTriggerEvent(enFlagToTrigger, bySubTrigger); // This will handle transmission across a server, too.

            if (bActuallyGive)
            {
                foreach (KeyValuePair<SoG.ItemDescription, UInt16> w in deniVisualRewardItems)
                {
                    game._Item_PickUp(w.Key.enType, xView, w.Value);
                }
            }
            #endregion
        }

        public override void Render(SpriteBatch spriteBatch, Vector2 p_v2TopLeft, Vector2 p_v2Offset, float fAlpha, float p_fScale, float fUniversalScale, Color cThisCol)
        {
            // Chooses the list by bNowAwarded: fake items until the reward is granted, visual
            // items afterwards.
            Dictionary<SoG.ItemDescription, UInt16> deniUse = deniVisualRewardItems;
            if (!bNowAwarded)
            {
                deniUse = deniFakeRewardItems;
            }

            if (deniUse.Count > 0)
            {
                // The experience icon sits at (40, 22), and item slots start at x = 100 (100, 134,
                // 168 ...), leaving room for the icon on the left.
                spriteBatch.Draw(SoG.InGameMenu.txJournal_Quests_Content_RewardEXP, p_v2TopLeft + new Vector2(40, 22) * fUniversalScale, null, cThisCol * fAlpha, 0, SoG.Utility.Vector2_ToInts(SoG.Utility.PointToVector2(SoG.InGameMenu.txJournal_Quests_Content_RewardEXP.Bounds.Center)) + p_v2Offset, p_fScale * fUniversalScale, SpriteEffects.None, 0);
                int iCounter = 0;

                foreach (KeyValuePair<SoG.ItemDescription, UInt16> w in deniUse)
                {
                    spriteBatch.Draw(SoG.InGameMenu.txItemFrame_NotSelected, p_v2TopLeft + new Vector2(100 + 34 * iCounter, 19) * fUniversalScale, null, cThisCol * fAlpha, 0, SoG.Utility.Vector2_ToInts(SoG.Utility.PointToVector2(SoG.InGameMenu.txItemFrame_NotSelected.Bounds.Center)) + p_v2Offset, p_fScale * fUniversalScale, SpriteEffects.None, 0);
                    spriteBatch.Draw(w.Key.txDisplayImage, p_v2TopLeft + new Vector2(100 + 34 * iCounter, 19) * fUniversalScale, null, cThisCol * fAlpha, 0, SoG.Utility.Vector2_ToInts(SoG.Utility.PointToVector2(w.Key.txDisplayImage.Bounds.Center)) + p_v2Offset, p_fScale * fUniversalScale, SpriteEffects.None, 0);
                    // Black count at 60% alpha, one pixel right and down, drawn before the
                    // coloured count so the colour sits on top.
                    spriteBatch.DrawString(SoG.InGameMenu.fontItemDescription, "" + w.Value, p_v2TopLeft + new Vector2(100 + 34 * iCounter + 1, 40), Color.Black * fAlpha * 0.6f, 0, SoG.Utility.Vector2_ToInts(SoG.InGameMenu.fontItemDescription.MeasureString("" + w.Value) / 2) + p_v2Offset, p_fScale * fUniversalScale, SpriteEffects.None, 0);
                    spriteBatch.DrawString(SoG.InGameMenu.fontItemDescription, "" + w.Value, p_v2TopLeft + new Vector2(100 + 34 * iCounter, 39), cThisCol * fAlpha, 0, SoG.Utility.Vector2_ToInts(SoG.InGameMenu.fontItemDescription.MeasureString("" + w.Value) / 2) + p_v2Offset, p_fScale * fUniversalScale, SpriteEffects.None, 0);
                    iCounter++;
                }
            }
            else
            {
                // No exp and no items.
                spriteBatch.Draw(SoG.InGameMenu.txJournal_Quests_Content_RewardEXP, p_v2TopLeft + new Vector2(40, 22) * fUniversalScale, null, cThisCol * fAlpha, 0, SoG.Utility.Vector2_ToInts(SoG.Utility.PointToVector2(SoG.InGameMenu.txJournal_Quests_Content_RewardEXP.Bounds.Center)) + p_v2Offset + new Vector2(-34, 0), p_fScale * fUniversalScale, SpriteEffects.None, 0);
            }
        }
    }
}
