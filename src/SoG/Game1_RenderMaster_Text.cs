using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public partial class Game1
    {
        /// <summary>
        /// Draws sText with a one-pixel outline: the outline colour is drawn shifted left, right,
        /// up and down (and along the diagonals when bDiagonalOutline is set), the text on top.
        /// </summary>
        public void _RenderMaster_RenderTextWithOutline(SpriteFont font, string sText, Vector2 v2Pos, Vector2 v2Origin, Vector2 v2Scale, Color cText, Color cOutline, bool bDiagonalOutline = false)
        {
            for (int x = -1; x <= 1; x++)
            {
                for (int y = -1; y <= 1; y++)
                {
                    if ((x == 0 && y == 0) || (x != 0 && y != 0 && !bDiagonalOutline))
                        continue;
                    spriteBatch.DrawString(font, sText, v2Pos + new Vector2(x, y) * v2Scale, cOutline, 0f, v2Origin, v2Scale, SpriteEffects.None, 0f);
                }
            }
            spriteBatch.DrawString(font, sText, v2Pos, cText, 0f, v2Origin, v2Scale, SpriteEffects.None, 0f);
        }

        /// <summary>
        /// Draws each line of sText centred on v2Pos.X. sAnchor "center" centres the block of lines
        /// on v2Pos.Y, "top" starts it there; iLineSpacingMod is added to the font's line height.
        /// </summary>
        public void _RenderMaster_RenderTextAsSeparateCenteredLines(SpriteFont font, string sText, Vector2 v2Pos, float fScale, Color cText, string sAnchor, int iLineSpacingMod)
        {
            _RenderMaster_RenderTextAsSeparateCenteredLines(font, sText, v2Pos, fScale, cText, Color.Transparent, sAnchor, iLineSpacingMod);
        }

        /// <summary>
        /// As above, each line with an outline of cOutline unless it is fully transparent.
        /// </summary>
        public void _RenderMaster_RenderTextAsSeparateCenteredLines(SpriteFont font, string sText, Vector2 v2Pos, float fScale, Color cText, Color cOutline, string sAnchor, int iLineSpacingMod)
        {
            string[] asLines = sText.Split('\n');
            float fLineHeight = (font.LineSpacing + iLineSpacingMod) * fScale;
            float fY = v2Pos.Y;
            if (sAnchor == "center")
                fY -= fLineHeight * asLines.Length / 2f;
            foreach (string sLine in asLines)
            {
                Vector2 v2Origin = new Vector2((int)(font.MeasureString(sLine).X / 2), 0);
                if (cOutline.A > 0)
                    _RenderMaster_RenderTextWithOutline(font, sLine, new Vector2(v2Pos.X, fY), v2Origin, fScale, cText, cOutline);
                else
                    spriteBatch.DrawString(font, sLine, new Vector2(v2Pos.X, fY), cText, 0f, v2Origin, fScale, SpriteEffects.None, 0f);
                fY += fLineHeight;
            }
        }

        /// <summary>
        /// Draws iNumber with one texture per digit from atxDigits, left to right from v2Pos,
        /// iSpacing pixels apart.
        /// </summary>
        public void _RenderMaster_RenderArbitraryTextureNumbers(Vector2 v2Pos, int iNumber, Texture2D[] atxDigits, int iSpacing, Color cColor, float fAlpha, float fScale)
        {
            foreach (char cDigit in iNumber.ToString())
            {
                Texture2D txDigit = atxDigits[cDigit - '0'];
                spriteBatch.Draw(txDigit, v2Pos, null, cColor * fAlpha, 0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
                v2Pos.X += (txDigit.Width + iSpacing) * fScale;
            }
        }

        public void _RenderMaster_RenderTextWithOutline(SpriteFont font, string sText, Vector2 v2Pos, Vector2 v2Origin, float fScale, Color cText, Color cOutline, bool bDiagonalOutline = false)
        {
            _RenderMaster_RenderTextWithOutline(font, sText, v2Pos, v2Origin, new Vector2(fScale), cText, cOutline, bDiagonalOutline);
        }
    }
}
