/*
 * Quest reward that gives items to the player and also records them in the local roguelike data so
 * they carry over. Each entry is picked up normally. Essence is then added to a running total
 * capped at 999, and every other item type is appended to a list of acquired transferrable items.
 * Render draws the entries as a row of framed icons with counts.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Quests
{
    /// <summary>
    /// Grants transferrable items.
    /// </summary>
    public class TransferrableItemReward : QuestReward
    {
        /// <summary>
        /// Maps each item description to its amount. Add throws on a repeated description.
        /// </summary>
        public Dictionary<SoG.ItemDescription, UInt16> deniRewardItems = new Dictionary<SoG.ItemDescription, UInt16>();

        public TransferrableItemReward()
        {
        }

        public void AddItem(SoG.ItemCodex.ItemTypes p_enType, UInt16 p_iAmount)
        {
            deniRewardItems.Add(SoG.ItemCodex.GetItemDescription(p_enType), p_iAmount);
        }

        public override void GrantReward(SoG.PlayerView xView)
        {
            // Returns before pick-up or carry-over bookkeeping when AwardGot() is true.
            if (AwardGot())
            {
                // User already got this reward. Leave.
                return;
            }

            SoG.Game1 game = SoG.Program.GetTheGame();

            foreach (KeyValuePair<SoG.ItemDescription, UInt16> w in deniRewardItems)
            {
                // The pick-up happens for every entry, essence included, before the carry-over
                // bookkeeping below.
                game._Item_PickUp(w.Key.enType, xView, w.Value);

                // Adds to explicit carry-over
                // If it is a gem it merits special treatment.
                if (w.Key.enType == SoG.ItemCodex.ItemTypes._KeyItem_RoguelikeEssence)
                {
                    // The amount is added first and clamped afterwards: 990 + 20 = 1010 becomes
                    // 999.
                    SoG.Program.game.xGlobalData.xLocalRoguelikeData.iEssence += w.Value;

                    if (SoG.Program.game.xGlobalData.xLocalRoguelikeData.iEssence > 999)
                    {
                        SoG.Program.game.xGlobalData.xLocalRoguelikeData.iEssence = 999;
                    }
                }
                else // All others just get listed.
                {
                    // Only the type is listed, once per entry, and the amount is not stored, so an
                    // entry of 3 still adds one list element.
                    SoG.Program.game.xGlobalData.xLocalRoguelikeData.lenAquiredTransferrableItems.Add(w.Key.enType);
                }
                
            }
        }

        public override void Render(SpriteBatch spriteBatch, Vector2 p_v2TopLeft, Vector2 p_v2Offset, float fAlpha, float p_fScale, float fUniversalScale, Color cThisCol)
        {
            if (deniRewardItems.Count > 0)
            {
                int iCounter = 0;

                foreach (KeyValuePair<SoG.ItemDescription, UInt16> w in deniRewardItems)
                {
                    // Slots at x = 75 + 34*i and y = 19, scaled, and centred on the frame and icon
                    // textures.
                    spriteBatch.Draw(SoG.InGameMenu.txItemFrame_NotSelected, p_v2TopLeft + new Vector2(75 + 34 * iCounter, 19) * fUniversalScale, null, cThisCol * fAlpha, 0, SoG.Utility.Vector2_ToInts(SoG.Utility.PointToVector2(SoG.InGameMenu.txItemFrame_NotSelected.Bounds.Center)) + p_v2Offset, p_fScale * fUniversalScale, SpriteEffects.None, 0);
                    spriteBatch.Draw(w.Key.txDisplayImage, p_v2TopLeft + new Vector2(75 + 34 * iCounter, 19) * fUniversalScale, null, cThisCol * fAlpha, 0, SoG.Utility.Vector2_ToInts(SoG.Utility.PointToVector2(w.Key.txDisplayImage.Bounds.Center)) + p_v2Offset, p_fScale * fUniversalScale, SpriteEffects.None, 0);
                    // Black count at 60% alpha one pixel right and down, then the coloured count
                    // drawn over it.
                    spriteBatch.DrawString(SoG.InGameMenu.fontItemDescription, "" + w.Value, p_v2TopLeft + new Vector2(75 + 34 * iCounter + 1, 40), Color.Black * fAlpha * 0.6f, 0, SoG.Utility.Vector2_ToInts(SoG.InGameMenu.fontItemDescription.MeasureString("" + w.Value) / 2) + p_v2Offset, p_fScale * fUniversalScale, SpriteEffects.None, 0);
                    spriteBatch.DrawString(SoG.InGameMenu.fontItemDescription, "" + w.Value, p_v2TopLeft + new Vector2(75 + 34 * iCounter, 39), cThisCol * fAlpha, 0, SoG.Utility.Vector2_ToInts(SoG.InGameMenu.fontItemDescription.MeasureString("" + w.Value) / 2) + p_v2Offset, p_fScale * fUniversalScale, SpriteEffects.None, 0);
                    iCounter++;
                }
            }
        }
    }
}
