/*
 * Shared main-menu drawing helpers: a framed content box, a bordered notice panel with an optional
 * arrow, and a three-piece button with a text texture centred on it. Each helper draws only from
 * textures in xMainMenuData and RenderMaster or passed in, at positions derived from the given
 * rectangle or centre. None keeps state between calls. The box and the notices take an alpha,
 * while buttons expect it already folded into the colour.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

namespace SoG
{
    public partial class Game1
    {
        public void _Menu_RenderContentBox(SpriteBatch spriteBatch, float fAlpha, Rectangle rec)
        {
            // The fill is inset 8 pixels at each side and 9 at top and bottom. With
            // (234,95,173,167) it covers (242,104,157,149).
            Color cBoxColor = new Color(9, 78, 165) * 0.39f;
            spriteBatch.Draw(RenderMaster.txNoTex, new Rectangle(rec.Left + 8, rec.Top + 9, rec.Width - 16, rec.Height - 18), cBoxColor * fAlpha);

            //Corners (which have all aliasing)---
            spriteBatch.Draw(xGlobalData.xMainMenuData.txMainBoxTopLeft, new Vector2(rec.Left, rec.Top), null, Color.White * fAlpha);
            // The right corner is the left corner flipped and placed 16 pixels in from the right
            // edge. The same is done for the bottom corners.
            spriteBatch.Draw(xGlobalData.xMainMenuData.txMainBoxTopLeft, new Vector2(rec.Right - 16, rec.Top), null, Color.White*fAlpha, 0, Vector2.Zero, 1, SpriteEffects.FlipHorizontally, 0); //left flip

            // Top and bottom strips span the width minus the 32 pixels of the corners, and the
            // side strips span the height minus 37. A rectangle narrower than 32 or shorter than
            // 37 gives negative source sizes.
            spriteBatch.Draw(xGlobalData.xMainMenuData.txMainBoxTop, new Vector2(rec.Left + 16, rec.Top + 7), new Rectangle(0, 0, rec.Width - 32, 4), Color.White * fAlpha);

            spriteBatch.Draw(xGlobalData.xMainMenuData.txMainBoxLeft, new Vector2(rec.Left + 6, rec.Top + 19), new Rectangle(0, 0, 4, rec.Height - 37), Color.White * fAlpha);
            spriteBatch.Draw(xGlobalData.xMainMenuData.txMainBoxLeft, new Vector2(rec.Right - 10, rec.Top + 19), new Rectangle(0, 0, 4, rec.Height - 37), Color.White * fAlpha, 0, Vector2.Zero, 1, SpriteEffects.FlipHorizontally, 0);

            spriteBatch.Draw(xGlobalData.xMainMenuData.txMainBoxBotLeft, new Vector2(rec.Left, rec.Bottom - 18), null, Color.White * fAlpha);
            spriteBatch.Draw(xGlobalData.xMainMenuData.txMainBoxBotLeft, new Vector2(rec.Right - 16, rec.Bottom - 18), null, Color.White * fAlpha, 0, Vector2.Zero, 1, SpriteEffects.FlipHorizontally, 0); //left flip

            spriteBatch.Draw(xGlobalData.xMainMenuData.txMainBoxBot, new Vector2(rec.Left + 16, rec.Bottom - 12), new Rectangle(0, 0, rec.Width - 32, 4), Color.White * fAlpha);
        }
        public void _Menu_RenderNotice(SpriteBatch spriteBatch, float fAlpha, Rectangle rec, bool bWithArrow)
        {
            Color cBoxColor = new Color(9, 78, 165) * 0.39f;
            Color cLine = new Color(16, 86, 117);

            // Odd sizes are rounded up so Height / 2 is exact, and the two left segments plus the
            // 18-pixel arrow gap add up to the full height. At height 30 each segment is 6 pixels,
            // placed at Top and Top + 24, with the arrow over Top + 6.
            if(rec.Height%2 != 0) rec.Height++;
            if (rec.Width % 2 != 0) rec.Width++;

            if (bWithArrow)
            {
                spriteBatch.Draw(RenderMaster.txNoTex, new Vector2(rec.Left - 1, rec.Top), new Rectangle(0, 0, 1, rec.Height / 2 - 9), cLine * fAlpha);
                spriteBatch.Draw(RenderMaster.txNoTex, new Vector2(rec.Left - 1, rec.Top + rec.Height / 2 + 9), new Rectangle(0, 0, 1, rec.Height / 2 - 9), cLine * fAlpha);
                // The arrow's origin of (9,0) draws it 9 pixels left of the box, across the left
                // border.
                spriteBatch.Draw(xGlobalData.xMainMenuData.txMP_NetworkNoticeArrow, new Vector2(rec.Left, rec.Top + rec.Height / 2 - 9), null, Color.White * fAlpha, 0, new Vector2(9,0), 1, SpriteEffects.None, 0);
            }
            else
            {
                spriteBatch.Draw(RenderMaster.txNoTex, new Vector2(rec.Left - 1, rec.Top), new Rectangle(0, 0, 1, rec.Height), cLine * fAlpha);
            }
            // Borders lie one pixel outside the rectangle on each side. The fill is drawn last
            // over exactly the rectangle. The source rectangle on txNoTex sets the size of each
            // piece.
            spriteBatch.Draw(RenderMaster.txNoTex, new Vector2(rec.Right, rec.Top), new Rectangle(0, 0, 1, rec.Height), cLine * fAlpha);
            spriteBatch.Draw(RenderMaster.txNoTex, new Vector2(rec.Left, rec.Top - 1), new Rectangle(0, 0, rec.Width, 1), cLine * fAlpha);
            spriteBatch.Draw(RenderMaster.txNoTex, new Vector2(rec.Left, rec.Bottom), new Rectangle(0, 0, rec.Width, 1), cLine * fAlpha);
            spriteBatch.Draw(RenderMaster.txNoTex, new Vector2(rec.Left, rec.Top), new Rectangle(0, 0, rec.Width, rec.Height), cBoxColor * fAlpha);
        }

        /// <summary>
        /// This overload uses the same layout as the one above, with caller-chosen line and fill
        /// colours in place of the fixed ones.
        /// </summary>
        public void _Menu_RenderNotice(SpriteBatch spriteBatch, float fAlpha, Rectangle rec, Color cLineCol, Color cFillCol, bool bWithArrow)
        {
            if (rec.Height % 2 != 0) rec.Height++;
            if (rec.Width % 2 != 0) rec.Width++;

            if (bWithArrow)
            {
                spriteBatch.Draw(RenderMaster.txNoTex, new Vector2(rec.Left - 1, rec.Top), new Rectangle(0, 0, 1, rec.Height / 2 - 9), cLineCol * fAlpha);
                spriteBatch.Draw(RenderMaster.txNoTex, new Vector2(rec.Left - 1, rec.Top + rec.Height / 2 + 9), new Rectangle(0, 0, 1, rec.Height / 2 - 9), cLineCol * fAlpha);
                spriteBatch.Draw(xGlobalData.xMainMenuData.txMP_NetworkNoticeArrow, new Vector2(rec.Left, rec.Top + rec.Height / 2 - 9), null, Color.White * fAlpha, 0, new Vector2(9, 0), 1, SpriteEffects.None, 0);
            }
            else
            {
                spriteBatch.Draw(RenderMaster.txNoTex, new Vector2(rec.Left - 1, rec.Top), new Rectangle(0, 0, 1, rec.Height), cLineCol * fAlpha);
            }
            spriteBatch.Draw(RenderMaster.txNoTex, new Vector2(rec.Right, rec.Top), new Rectangle(0, 0, 1, rec.Height), cLineCol * fAlpha);
            spriteBatch.Draw(RenderMaster.txNoTex, new Vector2(rec.Left, rec.Top - 1), new Rectangle(0, 0, rec.Width, 1), cLineCol * fAlpha);
            spriteBatch.Draw(RenderMaster.txNoTex, new Vector2(rec.Left, rec.Bottom), new Rectangle(0, 0, rec.Width, 1), cLineCol * fAlpha);
            spriteBatch.Draw(RenderMaster.txNoTex, new Vector2(rec.Left, rec.Top), new Rectangle(0, 0, rec.Width, rec.Height), cFillCol * fAlpha);
        }

        public void _Menu_RenderButton(SpriteBatch spriteBatch, Vector2 v2Position, Color cColor, Texture2D txTextOnIt)
        {
            // The button is the text width plus 18, centred on v2Position and raised by half its
            // 28-pixel height. For text 40 wide at (300,228), it starts at (271,214), the middle
            // strip runs from 279 for 42 pixels, and the flipped cap sits at 321.
            int iBkg = txTextOnIt.Width + 18;
            Vector2 v2Buut = v2Position; v2Buut.X -= iBkg/2; v2Buut.Y -= 14;//28/2
            spriteBatch.Draw(xGlobalData.xMainMenuData.txButtonLeft, v2Buut, null, cColor, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
            spriteBatch.Draw(xGlobalData.xMainMenuData.txButtonMid, v2Buut+new Vector2(8,0), new Rectangle(0,0,iBkg-16,28), cColor, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
            spriteBatch.Draw(xGlobalData.xMainMenuData.txButtonLeft, v2Buut + new Vector2(8 + iBkg-16, 0), null, cColor, 0, Vector2.Zero, 1, SpriteEffects.FlipHorizontally, 0);
            spriteBatch.Draw(txTextOnIt, v2Position, null, cColor, 0, Utility.PointToVector2(txTextOnIt), 1, SpriteEffects.None, 0);
        }
    }
}
