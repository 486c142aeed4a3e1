/*
 * Draws a segmented health bar above a bow-game target and gives it a brief random shake when
 * Shake is called. The component shares the target's transform. Each Render reads the target's
 * first animation to size and place the bar, then fills one segment per point of iMaxHP and
 * colours it from iHP.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bagmen
{
    public class RC_BowGameTargetHP : SoG.RenderComponent
    {
        public DE_BowgameTarget_Arbitrary xBT;
        public Texture2D txBar;

        private int iShakeCounter;

        public RC_BowGameTargetHP(DE_BowgameTarget_Arbitrary xBT)
        {
            this.xBT = xBT;
            this.xTransform = xBT.xTransform;
            this.txBar = SoG.CAS.RegionContent.Load<Texture2D>("GUI/MiniGames/Bow Minigame/HPBar");
        }
        public void Shake()
        {
            // Update advances the counter from 1 and resets it to 0 when it reaches 12. While it
            // is above 0, Render jitters the bar by up to 2 pixels.
            this.iShakeCounter = 1;
        }

        public override void Update()
        {
            if (this.iShakeCounter > 0)
            {
                this.iShakeCounter += 1;
                if (this.iShakeCounter == 12)
                {
                    this.iShakeCounter = 0;
                }
            }
        }

        public override void Render(SpriteBatch spriteBatch)
        {
            // Bar width and segment area both come from the cell width of the target's first
            // animation: the segment area is that width minus 7 minus 11.
            int iBarWidth = this.xBT.xRenderComponent.dixAnimations[0].iCellWidth - 3 - 4;
            Vector2 v2Offset = new Vector2(-this.xBT.xRenderComponent.dixAnimations[0].v2PositionOffset.X + 3, -12);
            Vector2 v2Pos = this.xTransform.v2Pos + v2Offset;
            if (this.iShakeCounter > 0)
            {
                v2Pos += SoG.Utility.RandomizeVector2Direction(SoG.CAS.RandomInVisual) * 2.0f;
            }

            // Snapped to whole pixels relative to the camera's top-left.
            Vector2 v2IntPos = SoG.Utility.Vector2_ToInts(v2Pos - this.xCamera.v2TopLeft);
            int GUISegmentSpace = iBarWidth - 10 - 1;

            // Uses integer division, so iMaxHP must be above zero, and the segment with the last
            // index takes the remainder. For example, an area of 40 with 3 HP gives 13-pixel
            // segments at x 27, 14 and 0, and the one at 0 is 14 wide.
            int iSegmentWidth = GUISegmentSpace / this.xBT.iMaxHP;
            for (int i = 0; i < this.xBT.iMaxHP; i++)
            {
                int iLeftOverWidth = 0;
                if (i == this.xBT.iMaxHP - 1)
                {
                    iLeftOverWidth = GUISegmentSpace - (iSegmentWidth * this.xBT.iMaxHP);
                }
                // Segment i is lit while iHP ≥ iMaxHP − i. Index 0 is the rightmost segment, so
                // the bar empties from the right: with 2 of 3 HP only the right segment is dark.
                Color c = this.xBT.iHP >= this.xBT.iMaxHP - i ? new Color(60, 222, 17) : new Color(60, 50, 17);
                Color c2 = this.xBT.iHP >= this.xBT.iMaxHP - i ? new Color(94, 140, 86) : new Color(46, 70, 42);
                spriteBatch.Draw(SoG.RenderMaster.txNoTex, v2IntPos + new Vector2(10, 2) + new Vector2(GUISegmentSpace - iLeftOverWidth - iSegmentWidth * (i + 1), 0), null, c * this.fAlpha, 0, Vector2.Zero, new Vector2(iSegmentWidth + iLeftOverWidth, 5), SpriteEffects.None, 0f);
                // A 1-pixel divider is drawn at the left edge of each segment except the leftmost.
                if (i < this.xBT.iMaxHP - 1)
                {
                    spriteBatch.Draw(SoG.RenderMaster.txNoTex, v2IntPos + new Vector2(10, 2) + new Vector2(GUISegmentSpace - iLeftOverWidth - iSegmentWidth * (i + 1), 0), null, c2 * this.fAlpha, 0, Vector2.Zero, new Vector2(1, 5), SpriteEffects.None, 0f);
                }
            }

            // The frame is drawn over the segments: an 11-pixel left cap, texture column 11
            // stretched across the area, and column 12 as the right end.
            spriteBatch.Draw(this.txBar, v2IntPos, new Rectangle(0, 0, 11, 11), this.cColor * this.fAlpha);
            spriteBatch.Draw(this.txBar, v2IntPos + new Vector2(11, 0), new Rectangle(11, 0, 1, 11), this.cColor * this.fAlpha, 0, Vector2.Zero, new Vector2(GUISegmentSpace - 1, 1), SpriteEffects.None, 0f);
            spriteBatch.Draw(this.txBar, v2IntPos + new Vector2(11 + GUISegmentSpace - 1, 0), new Rectangle(12, 0, 1, 11), this.cColor * this.fAlpha);
        }
    }
}
