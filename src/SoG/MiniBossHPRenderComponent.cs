/*
 * Draws a mini boss's health bar at a fixed screen spot, with the fill, a pale trail of recent
 * damage, the shield fill, a stretched frame and the name plate from RenderName. Render runs once
 * per draw and keeps its state in counters: iCounter drives the intro, iShaker a shake after
 * OnHit, iFadedHealthCounter and fPreviousStop the trail, iByeByeCounter the fade-out, and a
 * positive iFlash a white tint. OnHit restarts the shake and the trail's wait.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    /// <summary>
    /// The HP bar of a mini boss at the bottom of the screen: a stretchable frame, the health
    /// with a fading trail of recent damage, the shield over it, and a name plate below.
    /// </summary>
    public class MiniBossHPRenderComponent : RenderComponent
    {
        public Enemy xEnemy;
        /// <summary>
        /// Health fraction where the damage trail ends; it tracks fHealth except while the trail
        /// drains.
        /// </summary>
        public float fPreviousStop = 1f;
        public Texture2D txBar;
        public Texture2D txHP1px;
        public Texture2D txShieldHP1px;
        public Texture2D txNameLeft;
        public Texture2D txNameMid;
        public Texture2D txNameRight;
        public int iBarLength = 211;
        public int iCounter;
        public int iFadedHealthCounter;
        public int iShaker;
        /// <summary>
        /// While positive, Render draws with the FlashWhite effect, at full white above 10 and
        /// fading out over the last 10 draws.
        /// </summary>
        public int iFlash;
        public int iByeByeCounter;
        public string sNameOverride = "";
        public bool bNameOverrideTranslated;
        public bool bForceClose;
        public bool bDisappearWhenAtZero = true;
        protected SpriteFont font;

        public MiniBossHPRenderComponent(Enemy p_xEnemy, ContentManager Content, int iWidth = 211)
        {
            // Like the other boss bars, the art always comes from the global content.
            Content = CAS.GlobalContent;
            iBarLength = iWidth;
            xEnemy = p_xEnemy;
            txBar = Content.Load<Texture2D>("GUI/HUD/MinibossHP/Bar");
            txHP1px = Content.Load<Texture2D>("GUI/HUD/HP1px");
            txShieldHP1px = Content.Load<Texture2D>("GUI/HUD/ShieldHP1px");
            txNameLeft = Content.Load<Texture2D>("GUI/HUD/MinibossHP/name_left");
            txNameMid = Content.Load<Texture2D>("GUI/HUD/MinibossHP/name_mid");
            txNameRight = Content.Load<Texture2D>("GUI/HUD/MinibossHP/name_right");
            font = FontManager.Reg7;
        }

        public void OnHit()
        {
            // Resetting the counter means a string of hits holds the trail until 45 draws after
            // the last one.
            iShaker = 50;
            iFadedHealthCounter = 0;
        }

        /// <summary>
        /// The name plate, centred under a bar iBarLengthInPixels long drawn at v2RenderPos.
        /// </summary>
        public void RenderName(SpriteBatch spriteBatch, int iBarLengthInPixels, Vector2 v2RenderPos)
        {
            string text = sNameOverride;
            if (text == "")
                text = xEnemy.xEnemyDescription.sFullName;

            // The x offset is the bar's centre, past the 10 px left cap; for a 211 px bar it is 10
            // + 105 = 115.
            Vector2 v2Offset = new Vector2(10 + iBarLengthInPixels / 2, 18f);
            // Plate width is the text width plus 20 px, and the plate starts half of that left of
            // the centre; the caps' origins let them hang past both ends.
            int iStretch = (int)font.MeasureString(text).X + 20;
            Vector2 v2Pos = Utility.Vector2_ToInts(v2RenderPos + v2Offset - new Vector2(iStretch / 2, 0f));

            spriteBatch.Draw(txNameLeft, v2Pos, null, Color.White * fAlpha, 0f, new Vector2(17f, 2f), 1f, SpriteEffects.None, 0f);
            spriteBatch.Draw(txNameMid, v2Pos, new Rectangle(0, 0, iStretch, 15), Color.White * fAlpha);
            spriteBatch.Draw(txNameRight, v2Pos + new Vector2(iStretch, 0f), null, Color.White * fAlpha, 0f, new Vector2(6f, 2f), 1f, SpriteEffects.None, 0f);
            spriteBatch.DrawString(font, text, v2RenderPos + v2Offset + new Vector2(0, 7), Color.White * fAlpha, 0f, Utility.Vector2_ToInts(font.MeasureString(text) / 2), 1f, SpriteEffects.None, 0f);
        }

        /// <summary>
        /// Fades in over 60 draws while the fill grows; after a hit the trail waits 45 draws, then
        /// drains 0.003 per draw; at zero HP (or when forced) the bar fades out over 60 draws.
        /// </summary>
        public override void Render(SpriteBatch spriteBatch)
        {
            // Centres the bar on x 320, so a 211 px bar starts at x 215.
            Vector2 v2RenderPos = new Vector2(320 - iBarLength / 2, 320f) + v2OffsetRenderPos;
            iCounter++;

            float fHealth = xEnemy.xBaseStats.iHP / (float)xEnemy.xBaseStats.iMaxHP;
            // Negative HP is clamped to an empty fill.
            int iLength = System.Math.Max((int)(iBarLength * fHealth), 0);
            int iShieldLength = System.Math.Max((int)(iBarLength * (xEnemy.xBaseStats.iShieldHP / (float)xEnemy.xBaseStats.iShieldMaxHP)), 0);

            fAlpha = 1f;
            if (iShaker > 0)
            {
                // Shake amplitude falls linearly from 3.5 px at 50 to 0; at iShaker 25 it is 1.75,
                // so each axis moves within ±0.875 px.
                float fShake = iShaker / 50f * 3.5f;
                v2RenderPos += new Vector2(fShake * ((float)CAS.RandomInVisual.NextDouble() - 0.5f), fShake * ((float)CAS.RandomInVisual.NextDouble() - 0.5f));
                iShaker--;
            }
            if (iFlash > 0)
            {
                // The effect is fixed at Begin, so the batch is restarted; everything up to the
                // restart at the end gets the tint. At iFlash 5 the grade is 0.5.
                spriteBatch.End();
                Program.game.dsxEffects["FlashWhite"].xEffect.Parameters["WhiteGrade"].SetValue(iFlash <= 10 ? iFlash / 10f : 1f);
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null, Program.game.dsxEffects["FlashWhite"].xEffect);
            }

            // Waiting for fPreviousStop to reach 0 lets the trail drain fully before the bar
            // fades; bForceClose fades at once.
            if ((bDisappearWhenAtZero && xEnemy.xBaseStats.iHP <= 0 && fPreviousStop <= 0) || bForceClose)
            {
                iByeByeCounter++;
                // At counter 30 alpha is 0.5; from 60 on it stays 0.
                fAlpha = iByeByeCounter < 60 ? 1f - iByeByeCounter / 60f : 0f;
            }

            // During the intro the trail is pinned to current health and the fill grows with
            // iCounter; at iCounter 30 a 211 px fill shows 105 px. This alpha overrides the
            // fade-out.
            if (iCounter < 60)
            {
                iFadedHealthCounter = iCounter;
                fPreviousStop = fHealth;
                iLength = (int)(iLength * (iCounter / 60f));
                fAlpha = iCounter / 60f;
            }
            else if (fHealth < fPreviousStop)
            {
                iFadedHealthCounter++;
                // Draining from 1.0 to 0.7 takes 100 draws after the wait.
                if (iFadedHealthCounter > 45)
                    fPreviousStop -= 0.003f;
                // Once the trail catches up, it snaps to the health and its wait restarts.
                if (fPreviousStop <= fHealth)
                {
                    fPreviousStop = fHealth;
                    iFadedHealthCounter = 0;
                }
                else
                {
                    // Drawn before the fill at half alpha, so only the part between fHealth and
                    // fPreviousStop shows.
                    spriteBatch.Draw(txHP1px, v2RenderPos + new Vector2(9, 8), new Rectangle(0, 0, (int)(iBarLength * fPreviousStop), 7), Color.White * 0.5f * fAlpha);
                }
            }
            else
            {
                // Health equal or rising: no trail.
                fPreviousStop = fHealth;
                iFadedHealthCounter = 0;
            }

            spriteBatch.Draw(txHP1px, v2RenderPos + new Vector2(9, 8), new Rectangle(0, 0, iLength, 7), Color.White * fAlpha);
            if (iShieldLength > 0)
                spriteBatch.Draw(txShieldHP1px, v2RenderPos + new Vector2(9, 8), new Rectangle(0, 0, iShieldLength, 7), Color.White * fAlpha);

            // The frame is a 10 px left cap, a middle stretched to the bar length and a right cap
            // taken from x 229 of the art.
            spriteBatch.Draw(txBar, v2RenderPos, new Rectangle(0, 0, 10, 21), Color.White * fAlpha);
            // The middle is iBarLength - 2 wide from source x 10; for 211 it spans 209 px and the
            // right cap sits at x 219.
            spriteBatch.Draw(txBar, v2RenderPos + new Vector2(10, 0), new Rectangle(10, 0, iBarLength - 2, 21), Color.White * fAlpha);
            spriteBatch.Draw(txBar, v2RenderPos + new Vector2(10 + iBarLength - 2, 0), new Rectangle(229, 0, 10, 21), Color.White * fAlpha);

            RenderName(spriteBatch, iBarLength, v2RenderPos);

            if (iFlash > 0)
            {
                // Restores the plain batch so later drawing is untinted; iFlash counts down once
                // per draw here.
                spriteBatch.End();
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);
                iFlash--;
            }
        }
    }
}
