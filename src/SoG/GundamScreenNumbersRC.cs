/*
 * Draws the countdown held in iCountDown as digit glyphs from one sprite sheet laid along a
 * slanted screen. Render splits the frame count into digits, gets each glyph rectangle from
 * GetRecForNumber, and draws them stepping diagonally from the transform position; one zone uses
 * its own fixed offsets instead. Nothing here changes iCountDown, and the constructor only shares
 * the transform and loads the sheet.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace SoG
{
    public class GundamScreenNumbersRC : RenderComponent
    {
        /// <summary>
        /// Only gates the sixth, random digit: at 5 or more it is drawn; the first five are drawn
        /// regardless.
        /// </summary>
        public int iNumbersToRender = 5;

        public Texture2D txNumbers;

        /// <summary>
        /// Remaining time in frames, read as 60 per second.
        /// </summary>
        public int iCountDown;

        public override void Render(SpriteBatch spriteBatch)
        {
            // For 1234 frames: 20 seconds give iHundreds 2 and iTens 0; the leftover 34 frames
            // give iOnes (34/60)*10 = 5 and iMillis 34 % 10 = 4, showing 20:54.
            int iTotalSeconds = iCountDown / 60;
            int iHundreds = iTotalSeconds / 10;
            int iTens = iTotalSeconds % 10;
            int iTensTotal = iCountDown - (iTotalSeconds * 60);
            int iOnes = (int)((iTensTotal / 60.0f) * 10);
            int iMillis = iTensTotal % 10;

            // A new random digit each render makes the last glyph flicker.
            int iRand = CAS.RandomInVisual.Next(10);

            // Zero or negative time shows all zeros, which also keeps negative digits from
            // producing negative source rectangles.
            if (iCountDown <= 0)
            {
                iHundreds = 0;
                iTens = 0;
                iOnes = 0;
                iMillis = 0;
                iRand = 0;
            }

            Vector2 v2 = new Vector2(30, 29);
            Vector2 v2IndexMove = new Vector2(9, 4);

            // In this zone the digits use fixed screen-specific offsets, ignore v2OffsetRenderPos,
            // never show the random digit, and return early.
            if (Program.game.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.FlyingTemple_TanniesCourse)
            {
                Vector2 v2Offset = new Vector2(0f, 0f);
                spriteBatch.Draw(txNumbers, Utility.Vector2_ToInts(xTransform.v2Pos + v2Offset + new Vector2(8f, 12f)) - Utility.Vector2_ToInts(xCamera.v2TopLeft), GetRecForNumber(iHundreds), cColor * fAlpha, fRotation, Vector2.Zero, v2Scale, enSpriteEffect, 0f);
                spriteBatch.Draw(txNumbers, Utility.Vector2_ToInts(xTransform.v2Pos + v2Offset + new Vector2(16, 16)) - Utility.Vector2_ToInts(xCamera.v2TopLeft), GetRecForNumber(iTens), cColor * fAlpha, fRotation, Vector2.Zero, v2Scale, enSpriteEffect, 0f);
                spriteBatch.Draw(txNumbers, Utility.Vector2_ToInts(xTransform.v2Pos + v2Offset + new Vector2(21, 18)) - Utility.Vector2_ToInts(xCamera.v2TopLeft), GetRecForNumber(-1), cColor * fAlpha, fRotation, Vector2.Zero, v2Scale, enSpriteEffect, 0f);
                spriteBatch.Draw(txNumbers, Utility.Vector2_ToInts(xTransform.v2Pos + v2Offset + new Vector2(26, 21)) - Utility.Vector2_ToInts(xCamera.v2TopLeft), GetRecForNumber(iOnes), cColor * fAlpha, fRotation, Vector2.Zero, v2Scale, enSpriteEffect, 0f);
                spriteBatch.Draw(txNumbers, Utility.Vector2_ToInts(xTransform.v2Pos + v2Offset + new Vector2(34, 25)) - Utility.Vector2_ToInts(xCamera.v2TopLeft), GetRecForNumber(iMillis), cColor * fAlpha, fRotation, Vector2.Zero, v2Scale, enSpriteEffect, 0f);
                return;
            }

            // Outside that zone each glyph steps by (9, 4) from a (30, 29) base, so glyph 4 sits
            // at (66, 45) from the transform plus render offset.
            spriteBatch.Draw(txNumbers, Utility.Vector2_ToInts( xTransform.v2Pos + v2OffsetRenderPos + v2 + (v2IndexMove * 0)) - Utility.Vector2_ToInts(xCamera.v2TopLeft), GetRecForNumber(iHundreds), cColor * fAlpha, fRotation, Vector2.Zero, v2Scale, enSpriteEffect, 0f);
            spriteBatch.Draw(txNumbers, Utility.Vector2_ToInts(xTransform.v2Pos + v2OffsetRenderPos + v2 + (v2IndexMove * 1)) - Utility.Vector2_ToInts(xCamera.v2TopLeft), GetRecForNumber(iTens), cColor * fAlpha, fRotation, Vector2.Zero, v2Scale, enSpriteEffect, 0f);
            spriteBatch.Draw(txNumbers, Utility.Vector2_ToInts(xTransform.v2Pos + v2OffsetRenderPos + v2 + (v2IndexMove * 2)) - Utility.Vector2_ToInts(xCamera.v2TopLeft), GetRecForNumber(-1), cColor * fAlpha, fRotation, Vector2.Zero, v2Scale, enSpriteEffect, 0f);
            spriteBatch.Draw(txNumbers, Utility.Vector2_ToInts(xTransform.v2Pos + v2OffsetRenderPos + v2 + (v2IndexMove * 3)) - Utility.Vector2_ToInts(xCamera.v2TopLeft), GetRecForNumber(iOnes), cColor * fAlpha, fRotation, Vector2.Zero, v2Scale, enSpriteEffect, 0f);
            spriteBatch.Draw(txNumbers, Utility.Vector2_ToInts(xTransform.v2Pos + v2OffsetRenderPos + v2 + (v2IndexMove * 4)) - Utility.Vector2_ToInts(xCamera.v2TopLeft), GetRecForNumber(iMillis), cColor * fAlpha, fRotation, Vector2.Zero, v2Scale, enSpriteEffect, 0f);
            if (iNumbersToRender >= 5)
            {
                spriteBatch.Draw(txNumbers, Utility.Vector2_ToInts(xTransform.v2Pos + v2OffsetRenderPos + v2 + (v2IndexMove * 5)) - Utility.Vector2_ToInts(xCamera.v2TopLeft), GetRecForNumber(iRand), cColor * fAlpha, fRotation, Vector2.Zero, v2Scale, enSpriteEffect, 0f);
            }
        }
        
        /// <summary>
        /// Glyphs are 8 by 11 and lie side by side, digit d at x = d * 8; -1 selects the separator
        /// glyph after the ten digits, at x = 80.
        /// </summary>
        private Rectangle GetRecForNumber(int i)
        {
            if (i == -1)
            {
                return new Rectangle(80, 0, 8, 11);
            }
            else
            {
                return new Rectangle(i * 8, 0, 8, 11);
            }
        }

        public GundamScreenNumbersRC(ContentManager Content, TransformComponent xTransform)
        {
            // The caller's transform is stored as is, so the numbers are positioned by whoever
            // moves that transform.
            this.xTransform = xTransform;

            txNumbers = Content.Load<Texture2D>("Bkg/Zone009_FlyingTemple/Inside/BossRoom/Screen/Numbers");
        }
    }
}
