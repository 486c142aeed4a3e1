/*
 * Draws an enemy health bar with a shield overlay, a lagging trailing segment and an optional name
 * plate. Render is meant to run once per frame. It reads HP and shield from the enemy's base stats
 * and advances the counter that drives a 60-frame fill-in and fade-in. It also applies shake set
 * by OnHit and a white flash while iFlash is positive. The bar fades out once the enemy is at zero
 * and the trailing segment has drained, or when bForceClose is set. RenderName uses the alpha
 * Render last computed, so calling it after Render keeps the plate fading with the bar.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace SoG
{
    /// <summary>
    /// A specialized HP bar with a shield bar and a name plate
    /// </summary>
    public class BraazletHPRenderComponent : RenderComponent
    {
        public Enemy xEnemy;
        /// <summary>
        /// Fraction of health the trailing segment still shows, from 0 to 1. It lags behind current
        /// health after a loss, and it decides when the bar may fade out at zero HP.
        /// </summary>
        public float fPreviousStop = 1f;
        public Microsoft.Xna.Framework.Graphics.Texture2D txBar;
        public Microsoft.Xna.Framework.Graphics.Texture2D txHP1px;
        /// <summary>
        /// Width in pixels of a full health or shield fill; the constructor replaces this default
        /// with iWidth.
        /// </summary>
        public int iBarLength = 221;
        /// <summary>
        /// Counts Render calls; the first 60 drive the fill-in and fade-in.
        /// </summary>
        public int iCounter;
        /// <summary>
        /// Frames since the last hit or drop; the trailing segment only starts draining once this
        /// passes 45.
        /// </summary>
        public int iFadedHealthCounter;
        /// <summary>
        /// Remaining shake frames; OnHit sets 50 and Render counts down one per call.
        /// </summary>
        public int iShaker;
        /// <summary>
        /// Remaining white-flash frames, counted down at the end of each Render; the flash dims
        /// over its last 10.
        /// </summary>
        public int iFlash;
        public Microsoft.Xna.Framework.Graphics.Texture2D txShieldHP1px;
        public Microsoft.Xna.Framework.Graphics.Texture2D txNameLeft;
        public Microsoft.Xna.Framework.Graphics.Texture2D txNameMid;
        public Microsoft.Xna.Framework.Graphics.Texture2D txNameRight;
        /// <summary>
        /// When empty, the enemy description's full name is shown instead.
        /// </summary>
        public string sNameOverride = "";
        public bool bForceClose = false;
        public bool bDisappearWhenAtZero = true;
        /// <summary>
        /// Frames spent fading out; the bar is fully transparent from 60 on.
        /// </summary>
        public int iByeByeCounter;

        public Microsoft.Xna.Framework.Graphics.Texture2D txNameLeft_Large;
        public Microsoft.Xna.Framework.Graphics.Texture2D txNameMid_Large;
        public Microsoft.Xna.Framework.Graphics.Texture2D txNameRight_Large;

        protected Microsoft.Xna.Framework.Graphics.SpriteFont font;
        public bool bNameOverrideTranslated = false;
        public bool bOverrideFont = false;
        
        public List<PartHPRenderer> lxHPChunks = new List<PartHPRenderer>();
        /// <summary>
        /// Constructor
        /// </summary>
        public BraazletHPRenderComponent(Enemy p_xEnemy, Microsoft.Xna.Framework.Content.ContentManager Content, int iWidth = 211)
        {
            // The Content argument is replaced by the global content manager, so every texture
            // below comes from CAS.GlobalContent whatever the caller passes.
            Content = CAS.GlobalContent;
            this.iBarLength = iWidth;


            xEnemy = p_xEnemy;
            txBar = Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("GUI/HUD/MinibossHP/Braazlet/braceletbar");
            txHP1px = Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("GUI/HUD/MinibossHP/Braazlet/ShieldHP1px");
            txShieldHP1px = Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("GUI/HUD/ShieldHP1px");
            txNameLeft = Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("GUI/HUD/MinibossHP/name_left");
            txNameMid = Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("GUI/HUD/MinibossHP/name_mid");
            txNameRight = Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("GUI/HUD/MinibossHP/name_right");

            txNameLeft_Large = Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("GUI/HUD/MinibossHP/translation_left");
            txNameMid_Large = Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("GUI/HUD/MinibossHP/translation_mid");
            txNameRight_Large = Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("GUI/HUD/MinibossHP/translation_right");
            // Default font; RenderName may swap it for the SmallTitle category font.
            this.font = FontManager.Reg7;
        }
        /// <summary>
        /// Makes the object react to hurt
        /// </summary>

        public void OnHit()
        {
            // Gives fifty frames of shake and restarts the trailing segment's 45-frame delay, so
            // rapid hits keep it from draining until they stop.
            iShaker = 50;
            iFadedHealthCounter = 0;
        }


        /// <summary>
        /// Renders the boss name, top right corner
        /// </summary>
        public void RenderName(Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch, int iBarLengthInPixels, Microsoft.Xna.Framework.Vector2 v2RenderPos)
        {
            // The large outlined plate is chosen when the override is flagged as translated, or
            // when there is no override and an Enemies translation exists for this enemy; it also
            // needs a SmallTitle font. Nothing here clears bOverrideFont once it is set, so later
            // calls keep the large plate.
            if ((bNameOverrideTranslated) || (sNameOverride == "" && CAS.TranslationExists("Enemies", xEnemy.xEnemyDescription.sNameLibraryHandle)))
            {

                if (FontManager.dsxCategoryFonts.ContainsKey("SmallTitle"))
                {
                    bOverrideFont = true;
                    this.font = FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Reg7);
                }
            }

            
            string text = sNameOverride;
            if (text == "")
            {
                //Normal full name
                text = xEnemy.xEnemyDescription.sFullName;
            }

            // Center of the small plate: 10 plus half the bar length to the right of the render
            // position, and 18 down.
            Microsoft.Xna.Framework.Vector2 v2Offset = new Vector2(10 + iBarLengthInPixels / 2, 18f);

            float x = font.MeasureString(text).X;

            // The plate is the text width plus 10 pixels on each side. With text 80 pixels wide,
            // iStretch is 100 and the plate starts 50 left of the center.
            int iStretch = (int)x + 20;
            Microsoft.Xna.Framework.Vector2 v2Pos = v2RenderPos + v2Offset - new Microsoft.Xna.Framework.Vector2(iStretch / 2, 0f);

            // Rounding to whole pixels keeps the three plate pieces and the text aligned.
            v2Pos = Utility.Vector2_ToInts(v2Pos);

            if(!bOverrideFont)
            { 
            // The caps use origins (17, 2) and (6, 2) so they overhang both ends of the middle
            // piece, which is cut to iStretch by 15 from its texture.
            spriteBatch.Draw(txNameLeft, v2Pos, null, Color.White * fAlpha, 0f, new Vector2(17f, 2f), 1f, SpriteEffects.None, 0f);
            spriteBatch.Draw(txNameMid, v2Pos, new Microsoft.Xna.Framework.Rectangle?(new Microsoft.Xna.Framework.Rectangle(0, 0, iStretch, 15)), Color.White * fAlpha);
            spriteBatch.Draw(txNameRight, v2Pos + new Microsoft.Xna.Framework.Vector2(iStretch, 0f), null, Color.White * fAlpha, 0f, new Vector2(6f, 2f), 1f, SpriteEffects.None, 0f);

            // Text is centered on the plate center, 7 pixels lower, by using half its measured
            // size as the origin.
            spriteBatch.DrawString(font,
       text,
       v2RenderPos + v2Offset + new Vector2(0, 7),
       Color.White * fAlpha,
       0f,
       Utility.Vector2_ToInts(font.MeasureString(text) / 2),
       1f,
        SpriteEffects.None, 0f);
            }
            else
            {
                // The large plate ignores v2Offset and ends at the bar's left edge. With text 80
                // wide, x becomes 70 and the plate starts 82 left of v2RenderPos.X + 1.
                v2Pos = v2RenderPos + new Vector2(1, -4);
                x -=10;
                
                v2Pos.X -= (12 + (int)x);
                spriteBatch.Draw(txNameLeft_Large, v2Pos, null, Color.White * fAlpha, 0f, new Vector2(0f, 0f), 1f, SpriteEffects.None, 0f);
                // The middle piece sits 11 pixels in from the left cap and is x wide; the right
                // cap follows straight after at 11 + x.
                spriteBatch.Draw(txNameMid_Large, v2Pos + new Vector2(11f, 2f), new Microsoft.Xna.Framework.Rectangle?(new Microsoft.Xna.Framework.Rectangle(0, 0, (int)x, 27)), Color.White * fAlpha);
                spriteBatch.Draw(txNameRight_Large, v2Pos + new Microsoft.Xna.Framework.Vector2(11 + (int)x, 0f), null, Color.White * fAlpha, 0f, new Vector2(0f, 0f), 1f, SpriteEffects.None, 0f);


                // Text is centered over the middle piece at x / 2 + 10, drawn white with a black
                // outline.
                Program.game._RenderMaster_RenderTextWithOutline(font,
       text, v2Pos + new Microsoft.Xna.Framework.Vector2(((int)x) / 2 +10, 17),
       Utility.Vector2_ToInts(font.MeasureString(text) / 2),
           1f, Microsoft.Xna.Framework.Color.White * fAlpha, Microsoft.Xna.Framework.Color.Black * fAlpha, false);


            }
        }

        /// <summary>
        /// Renders the black bars
        /// </summary>
        public override void Render(SpriteBatch spriteBatch)
        {
            // Unlike the Elmevo bar, this fill shows the health that remains and is measured from
            // the left edge.
            Microsoft.Xna.Framework.Vector2 v2RenderPos = new Vector2(320 - iBarLength / 2, 320f);

            // The inherited offset is added before shake, so callers can move the whole bar.
            v2RenderPos += v2OffsetRenderPos;

            iCounter++;
            // Health fills from the left. At 150 of 200 HP on a 211-pixel bar, the fill is
            // (int)(211 * 0.75) = 158 pixels. Shield uses the same math on its own maxima.
            float fHealth = xEnemy.xBaseStats.iHP / (float)xEnemy.xBaseStats.iMaxHP;
            int iLength_Red = (int)(iBarLength * fHealth);
            // Negative HP would give a negative width, so the width is floored at 0.
            if (iLength_Red < 0)
            {
                iLength_Red = 0;
            }

            float fShield = xEnemy.xBaseStats.iShieldHP / (float)xEnemy.xBaseStats.iShieldMaxHP;
            int iLength_Shield = (int)(iBarLength * fShield);
            if (iLength_Shield < 0)
            {
                iLength_Shield = 0;
            }

            fAlpha = 1f;
            if (iShaker > 0)
            {
                // Shake range per axis is iShaker / 50 * 3.5 pixels, centered on zero. It starts
                // at ±1.75 after a hit and shrinks each frame.
                float fShakePower = iShaker / 50f;

                fShakePower *= 3.5f;

                v2RenderPos += new Vector2(fShakePower* ((float)Program.GetTheGame().randomInVisual.NextDouble() - 0.5f),
                               fShakePower * ((float)Program.GetTheGame().randomInVisual.NextDouble() - 0.5f));

                iShaker--;


            }
            // While flashing, the current batch is ended and restarted with the FlashWhite effect,
            // so a batch must already be open. It is closed and reopened plain after drawing.
            if (iFlash > 0)
            {
                //Shader here
                spriteBatch.End();

                float fHeight = 1f;
                // WhiteGrade stays at 1 and fades over the last 10 frames: iFlash 5 gives 0.5.
                if (iFlash <= 10)
                {
                    fHeight = iFlash / 10f;
                }
                Program.GetTheGame().dsxEffects["FlashWhite"].xEffect.Parameters["WhiteGrade"].SetValue(fHeight);
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null, Program.GetTheGame().dsxEffects["FlashWhite"].xEffect);
            }

            // The fade-out waits until the trailing segment has also reached zero, so the last
            // loss is seen draining before the bar goes; bForceClose skips that wait.
            if ((bDisappearWhenAtZero && xEnemy.xBaseStats.iHP <= 0 && fPreviousStop <= 0) || bForceClose == true)
            {
                iByeByeCounter++;
                if (iByeByeCounter < 60)
                {
                    fAlpha = 1f- (iByeByeCounter / 60f);
                }
                else
                {
                    fAlpha = 0f; //We are gone
                }
            }

            // During the first 60 frames the trailing segment is pinned to current health and the
            // fill grows with the frame count. At frame 30, a 158-pixel fill draws as 79 pixels at
            // alpha 0.5. This alpha also overrides any fade-out alpha.
            if (iCounter < 60)
            {
                // Keeping this equal to iCounter means the drain delay is already used up when the
                // intro ends.
                iFadedHealthCounter = iCounter;

                fPreviousStop = fHealth;
                iLength_Red = (int)(iLength_Red * (iCounter / 60f));


                //Fade in
                if (iCounter < 60)
                {
                    fAlpha = (iCounter / 60f);
                }
            }
            else if (fHealth < fPreviousStop)
            {

                // After a loss the trailing segment waits 45 frames, then drops 0.003 per frame. A
                // gap of 0.1 takes about 34 more frames to close.
                iFadedHealthCounter++;
                if (iFadedHealthCounter > 45)
                {                    
                    fPreviousStop -= 0.003f;
                }
                if (fPreviousStop <= fHealth)
                {
                    // Once caught up, the trailing segment snaps to health and the delay counter
                    // restarts.
                    fPreviousStop = fHealth;
                    iFadedHealthCounter = 0;
                }
                else
                {
                    int iFadedLength = (int)(iBarLength * fPreviousStop);

                    // Drawn first at half opacity, so the solid fill covers its left part and only
                    // the lost slice shows.
                    spriteBatch.Draw(txHP1px, v2RenderPos + new Microsoft.Xna.Framework.Vector2(23, 9), new Microsoft.Xna.Framework.Rectangle?(new Microsoft.Xna.Framework.Rectangle(0, 0, iFadedLength, 7)), Color.White * 0.5f * fAlpha);
                }


            }
            else
            {
                // When health is at or above the trailing value (healing or no change), the
                // trailing segment moves straight to it.
                fPreviousStop = fHealth;
                iFadedHealthCounter = 0;
            }
            

            //Health
            spriteBatch.Draw(txHP1px, v2RenderPos + new Microsoft.Xna.Framework.Vector2(23, 9), new Microsoft.Xna.Framework.Rectangle?(new Microsoft.Xna.Framework.Rectangle(0, 0, iLength_Red, 7)), Color.White * fAlpha * (iLength_Shield > 0 ? 1 : 1));

            // Shield is drawn over the same row from the left edge, on top of health.
            if (iLength_Shield > 0)
            {
                //Shield
                spriteBatch.Draw(txShieldHP1px, v2RenderPos + new Microsoft.Xna.Framework.Vector2(23, 9), new Microsoft.Xna.Framework.Rectangle?(new Microsoft.Xna.Framework.Rectangle(0, 0, iLength_Shield, 7)), Color.White * fAlpha);
            }
            //Bar
            spriteBatch.Draw(txBar, v2RenderPos, Color.White * fAlpha);

            // Restores a plain batch after a flash and spends one flash frame.
            if (iFlash > 0)
            {
                spriteBatch.End();
                
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);
                iFlash--;
            }
        }

        /// <summary>
        /// Holds a chunk's start percent, size and speed from its constructor, with iCounter
        /// starting at zero.
        /// </summary>
        public class PartHPRenderer
        {
            public float fStartAtPercent;
            public float fChunkSize;

            public int iCounter;
            public float fMoveSpeed;


            public PartHPRenderer(float fStartAt, float fChunkSize, float fMoveSpeed)
            {
                this.fStartAtPercent = fStartAt;
                this.fChunkSize = fChunkSize;
                this.fMoveSpeed = fMoveSpeed;
            }


        }
    }
}
