/*
 * Draws a boss health bar at a fixed screen spot as a row of 4-pixel segments with 1-pixel gaps,
 * using fields, textures and name drawing inherited from its base class. Each Render call advances
 * iCounter. The bar fades in and fills over the first 60 frames, jitters while iShaker counts
 * down, and fades out over 60 frames once HP and the trailing marker fPreviousStop have both
 * reached zero, or at once when bForceClose is set.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
#endregion

namespace SoG
{
    public class MegaMiniBossHPRenderComponent : MiniBossHPRenderComponent
    {
        /// <summary>
        /// The width handed to the base is fixed at 211, the same figure Render adds 10 to for its
        /// own bar length.
        /// </summary>
        public MegaMiniBossHPRenderComponent(Enemy p_xEnemy, ContentManager Content)
            : base(p_xEnemy, Content, 211)
        {
        }

        public override void Render(SpriteBatch spriteBatch)
        {
            Vector2 v2RenderPos = new Vector2(183, 320);

            v2RenderPos = v2RenderPos + v2OffsetRenderPos;
            iCounter++;

            // The HP fraction scales the bar. For example, 500 of 1000 HP gives 0.5, and 0.5 of
            // the 221-pixel bar is 110 pixels of fill.
            float fGreaseLength = xEnemy.xBaseStats.iHP / (float)xEnemy.xBaseStats.iMaxHP;
            // 211 plus 10 gives 221 pixels, which is the farthest any segment may reach.
            int iBarLengthFinal = 211 + 10;


            int iRealHealthBar = (int)(iBarLengthFinal * fGreaseLength);
            // Negative HP would give a negative width, so it is clamped to an empty bar.
            if (iRealHealthBar < 0)
            {
                iRealHealthBar = 0;
            }



            fAlpha = 1;

            if (iShaker > 0)
            {
                float fShake = (iShaker / 50f);
                fShake *= 3.5f;
                v2RenderPos = v2RenderPos + new Vector2((((float)Program.GetTheGame().randomInVisual.NextDouble()) - 0.5f) * fShake, (((float)Program.GetTheGame().randomInVisual.NextDouble()) - 0.5f) * fShake);
                iShaker--;
            }

            // During the first 60 frames the marker tracks HP exactly, and both fill and alpha
            // grow with the frame count. At frame 30 the 110-pixel example draws 55 pixels at
            // alpha 0.5.
            if (iCounter < 60)
            {
                iFadedHealthCounter = iCounter;

                fPreviousStop = fGreaseLength;
                iRealHealthBar = (int)(iRealHealthBar * (iCounter / 60f));
                if (iCounter < 60)
                {
                    fAlpha = iCounter / 60f;
                }
            }
            else
            {
                // After a hit the marker waits 45 frames, then falls 0.003 per frame until it
                // meets the HP fraction. A drop from 1.0 to 0.5 takes about 167 frames to drain.
                if (fGreaseLength < fPreviousStop)
                {
                    iFadedHealthCounter++;

                    if (iFadedHealthCounter > 45)
                    {
                        fPreviousStop -= 0.003f;
                    }

                    if (fPreviousStop <= fGreaseLength)
                    {
                        fPreviousStop = fGreaseLength;
                        iFadedHealthCounter = 0;
                    }
                }
                else
                {
                    fPreviousStop = fGreaseLength;
                    iFadedHealthCounter = 0;
                }
            }

            // The bar only fades out once the marker has drained too, so it does not vanish while
            // the loss is still trailing. Alpha falls by 1/60 per frame and stays at 0.
            if ((xEnemy.xBaseStats.iHP <= 0 && fPreviousStop <= 0) || bForceClose)
            {
                iByeByeCounter++;
                if (iByeByeCounter < 60)
                {
                    fAlpha = 1f - (iByeByeCounter / 60f);
                }
                else
                {
                    fAlpha = 0f;
                }
            }



            int iPixelStartOffset = 0;
            int iPixelSize = 4;
            int iPixelSpacing = 1;

            int iTotalPixelWidth = iPixelSize + iPixelSpacing;
            // Segments start at 0, 5, 10 and so on while the start is below the fill width. The
            // last segment is drawn at its full 4 pixels, so a 12-pixel fill covers up to pixel
            // 13.
            while (iPixelStartOffset < iRealHealthBar)
            {
                // Only a segment that would pass pixel 221 is cut short. A segment starting at 220
                // is trimmed to 1 pixel, and the loop ends after it.
                if (iPixelStartOffset + iPixelSize > iBarLengthFinal)
                {
                    iPixelSize = iBarLengthFinal - iPixelStartOffset;
                }

                spriteBatch.Draw(txHP1px, v2RenderPos + new Vector2(9 + iPixelStartOffset, 8), new Rectangle(0, 0, iPixelSize, 7), (Color.White) * fAlpha);

                iPixelStartOffset += iTotalPixelWidth;
            }
            // The frame is drawn after the segments, so it overlays them.
            spriteBatch.Draw(txBar, v2RenderPos, null, Color.White * fAlpha);




            // The name plate is drawn last, centred on the 221-pixel length.
            RenderName(spriteBatch, iBarLengthFinal, v2RenderPos);
        }
    }
}
