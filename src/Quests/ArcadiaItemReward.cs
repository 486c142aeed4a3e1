/*
 * Holds a list of item types with amounts. GrantReward hands every listed item to the player, and
 * Render draws the same list in the quest journal as a row of framed icons with counts. AddItem
 * fills the dictionary before use, and GrantReward and Render only read it, so the row that is
 * shown matches what is given.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Quests
{
    /// <summary>
    /// Grants Arcadia items.
    /// </summary>
    public class ArcadiaItemReward : QuestReward
    {
        /// <summary>
        /// Maps each item description to the amount given. Dictionary.Add throws on a duplicate
        /// key, so each item can appear only once. The order of the foreach loops below sets the
        /// left-to-right draw order.
        /// </summary>
        public Dictionary<SoG.ItemDescription, UInt16> deniRewardItems = new Dictionary<SoG.ItemDescription, UInt16>();

        public ArcadiaItemReward()
        {
        }

        public void AddItem(SoG.ItemCodex.ItemTypes p_enType, UInt16 p_iAmount)
        {
            deniRewardItems.Add(SoG.ItemCodex.GetItemDescription(p_enType), p_iAmount);
        }

        public override void GrantReward(SoG.PlayerView xView)
        {
            // Returns before giving anything when AwardGot() is true, so a repeated call adds no
            // items.
            if (AwardGot())
            {
                // User already got this reward. Leave.
                return;
            }

            SoG.Game1 game = SoG.Program.GetTheGame();

            foreach (KeyValuePair<SoG.ItemDescription, UInt16> w in deniRewardItems)
            {
                // Passes the stored amount as the quantity of each entry's item type to the game's
                // pick-up routine for this player view.
                game._Item_PickUp(w.Key.enType, xView, w.Value);
            }
        }

        public override void Render(SpriteBatch spriteBatch, Vector2 p_v2TopLeft, Vector2 p_v2Offset, float fAlpha, float p_fScale, float fUniversalScale, Color cThisCol)
        {
            if (deniRewardItems.Count > 0)
            {
                int iCounter = 0;

                foreach (KeyValuePair<SoG.ItemDescription, UInt16> w in deniRewardItems)
                {
                    // Slot i sits at x = 75 + 34*i (75, 109, 143 ...) and y = 19, scaled by
                    // fUniversalScale. The origin is the texture centre rounded to whole pixels
                    // plus p_v2Offset, so the frame and the icon share a centre.
                    spriteBatch.Draw(SoG.InGameMenu.txItemFrame_NotSelected, p_v2TopLeft + new Vector2(75 + 34 * iCounter, 19) * fUniversalScale, null, cThisCol * fAlpha, 0, SoG.Utility.Vector2_ToInts(SoG.Utility.PointToVector2(SoG.InGameMenu.txItemFrame_NotSelected.Bounds.Center)) + p_v2Offset, p_fScale * fUniversalScale, SpriteEffects.None, 0);
                    spriteBatch.Draw(w.Key.txDisplayImage, p_v2TopLeft + new Vector2(75 + 34 * iCounter, 19) * fUniversalScale, null, cThisCol * fAlpha, 0, SoG.Utility.Vector2_ToInts(SoG.Utility.PointToVector2(w.Key.txDisplayImage.Bounds.Center)) + p_v2Offset, p_fScale * fUniversalScale, SpriteEffects.None, 0);
                    // Draws the count twice: first a black copy at 60% of the alpha, one pixel
                    // right and down, then the coloured copy on top, which gives a drop shadow.
                    // The text origin is half its measured size, so the count centres on the slot.
                    spriteBatch.DrawString(SoG.InGameMenu.fontItemDescription, "" + w.Value, p_v2TopLeft + new Vector2(75 + 34 * iCounter + 1, 40), Color.Black * fAlpha * 0.6f, 0, SoG.Utility.Vector2_ToInts(SoG.InGameMenu.fontItemDescription.MeasureString("" + w.Value) / 2) + p_v2Offset, p_fScale * fUniversalScale, SpriteEffects.None, 0);
                    spriteBatch.DrawString(SoG.InGameMenu.fontItemDescription, "" + w.Value, p_v2TopLeft + new Vector2(75 + 34 * iCounter, 39), cThisCol * fAlpha, 0, SoG.Utility.Vector2_ToInts(SoG.InGameMenu.fontItemDescription.MeasureString("" + w.Value) / 2) + p_v2Offset, p_fScale * fUniversalScale, SpriteEffects.None, 0);
                    iCounter++;
                }
            }
        }
    }
}
