/*
 * Draws a boss health bar with a shield layer drawn over the HP fill, a trailing marker that shows
 * recent damage, and a name plate. The plate is small and centred above the bar, or large and
 * placed to its left when a translated category font is in use. The constructor queues the
 * component for a single PreRender pass, which draws the bar once through the Desaturate effect
 * into rt2dDesaturatedVersion and then leaves the queue. During normal rendering, RenderName
 * overlays the left fSpellProgress share of that grey copy on the bar and spawns particles along
 * its edge. Those particles use acolBarShape, which the parameterless Render copies from the
 * render target once 60 frames have passed. bInPreRender is the flag that tells the shared drawing
 * code which pass it is in.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;
#endregion

namespace SoG
{
    public class ZhamlaTaiMingHPRenderComponent : RenderComponent, IPreRenderable
    {
        public Enemy xEnemy;
        public Texture2D txBar, txHP1px, txShieldHP1px, txNameLeft, txNameMid, txNameRight, txNameLeft_Large, txNameMid_Large, txNameRight_Large;
        public float fPreviousStop = 1;//this one shows how much you got back from a hit
        /// <summary>
        /// This is the share of the render target's width that is overlaid in grey: 0 shows none
        /// and 1 shows all. Particles are spawned only while it is below 1.
        /// </summary>
        public float fSpellProgress = .5f;
        public RenderTarget2D rt2dDesaturatedVersion;

        /// <summary>
        /// An empty override means the enemy's sFullName is shown.
        /// </summary>
        public string sNameOverride = "";

        protected SpriteFont font;
        /// <summary>
        /// Once either GetTotalBarLength or RenderName sets bOverrideFont, nothing shown here
        /// clears it again.
        /// </summary>
        public bool bNameOverrideTranslated, bOverrideFont;


        /// <summary>
        /// Textures always come from CAS.GlobalContent, whatever manager is passed in. The width
        /// defaults to 211 and replaces the field's initial 221.
        /// </summary>
        public ZhamlaTaiMingHPRenderComponent(Enemy p_xEnemy, ContentManager Content, int iWidth = 211)
        {
            fSpellProgress = 0;

            Content = CAS.GlobalContent;

            iBarLength = iWidth;

            xEnemy = p_xEnemy;
            
            //---
            txBar = Content.Load<Texture2D>("GUI/HUD/MinibossHP/Bar");
            txHP1px = Content.Load<Texture2D>("GUI/HUD/HP1px");
            txShieldHP1px = Content.Load<Texture2D>("GUI/HUD/ShieldHP1px");
            //---
            txNameLeft = Content.Load<Texture2D>("GUI/HUD/MinibossHP/name_left");
            txNameMid = Content.Load<Texture2D>("GUI/HUD/MinibossHP/name_mid");
            txNameRight = Content.Load<Texture2D>("GUI/HUD/MinibossHP/name_right");
            //---
            txNameLeft_Large = Content.Load<Texture2D>("GUI/HUD/MinibossHP/translation_left");
            txNameMid_Large = Content.Load<Texture2D>("GUI/HUD/MinibossHP/translation_mid");
            txNameRight_Large = Content.Load<Texture2D>("GUI/HUD/MinibossHP/translation_right");
            //---

            font = FontManager.Reg7;

            // The target is sized by GetTotalBarLength, which needs xEnemy and also picks the
            // font, so it must run after the enemy is assigned. Queuing the component here gives
            // it its one PreRender pass.
            rt2dDesaturatedVersion = new RenderTarget2D(Program.game.GraphicsDevice, GetTotalBarLength(), 60, false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);
            Program.game.xRenderMaster.AddToPrerenderQueue(this);
        }
        
        /// <summary>
        /// xEnemy takes a hit. Start the shaking!
        /// </summary>
        public void OnHit()
        {
            // The bar jitters for 50 frames. Resetting the fade counter makes the trailing marker
            // wait another 45 frames before it drains.
            iShaker = 50;
            iFadedHealthCounter = 0;
        }

        /// <summary>
        /// The default width is iBarLength + 18, matching the three frame slices of 10 +
        /// (iBarLength - 2) + 10. A 211 bar gives 229. With the large font, room for the name plus
        /// 20 pixels is added on the left.
        /// </summary>
        public int GetTotalBarLength()
        {
            // && binds tighter than ||, so the large font applies when the override is flagged as
            // translated, or when there is no override and the enemy name has a translation. In
            // either case the SmallTitle category font must also exist.
            if (bNameOverrideTranslated || sNameOverride == "" && CAS.TranslationExists("Enemies", xEnemy.xEnemyDescription.sNameLibraryHandle))
            {
                if (FontManager.dsxCategoryFonts.ContainsKey("SmallTitle"))
                {
                    bOverrideFont = true;
                    font = FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Reg7);
                }
            }
            if (!bOverrideFont)
            {
                return iBarLength + 18;
            }
            else
            {
                string sLineToTest = sNameOverride;
                if (sLineToTest == "")
                {
                    sLineToTest = xEnemy.xEnemyDescription.sFullName;
                }
                float fTextWidth = font.MeasureString(sLineToTest).X;
                int iNameLength = (int)fTextWidth + 20;

                return iNameLength + iBarLength;
            }
        }

        /// <summary>
        /// The font choice repeats GetTotalBarLength's so that a change seen only at draw time
        /// still switches the layout.
        /// </summary>
        public void RenderName(SpriteBatch spriteBatch, int iBarLengthInPixels, Vector2 v2RenderPos)
        {
            if (bNameOverrideTranslated || sNameOverride == "" && CAS.TranslationExists("Enemies", xEnemy.xEnemyDescription.sNameLibraryHandle))
            {
                if (FontManager.dsxCategoryFonts.ContainsKey("SmallTitle"))
                {
                    bOverrideFont = true;
                    font = FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Reg7);
                }
            }


            string sLineToTest = sNameOverride;
            if (sLineToTest == "")
            {
                sLineToTest = xEnemy.xEnemyDescription.sFullName;
            }
            // The small plate is centred over the bar. For a 211 bar and an 80-pixel name, the
            // plate is 100 wide and starts 65 pixels right of and 18 below the bar origin.
            Vector2 v2HalfLength = new Vector2(10 + (iBarLengthInPixels / 2), 18);
            float fTextWidth = font.MeasureString(sLineToTest).X;
            int iNameLength = (int)fTextWidth + 20;

            Vector2 v2NameStartPos = v2RenderPos + v2HalfLength - new Vector2(iNameLength / 2, 0);
            v2NameStartPos = Utility.Vector2_ToInts(v2NameStartPos);
            if (!bOverrideFont)
            {
                spriteBatch.Draw(txNameLeft, v2NameStartPos, null, Color.White * fAlpha, 0f, new Vector2(17, 2), 1f, SpriteEffects.None, 0f);
                spriteBatch.Draw(txNameMid, v2NameStartPos, new Rectangle(0, 0, iNameLength, 15), Color.White * fAlpha);
                spriteBatch.Draw(txNameRight, v2NameStartPos + new Vector2(iNameLength, 0), null, Color.White * fAlpha, 0f, new Vector2(6, 2), 1f, SpriteEffects.None, 0f);
                spriteBatch.DrawString(font, sLineToTest, v2RenderPos + v2HalfLength + new Vector2(0, 7), (!bInPreRender ? Color.White : Color.DarkGray) * fAlpha, 0f, Utility.Vector2_ToInts(font.MeasureString(sLineToTest) / 2), 1f, SpriteEffects.None, 0f);
            }
            else
            {
                // The large plate ends where the bar begins. A 100-pixel name gives fTextWidth 90,
                // so the plate starts 101 pixels left of the bar and the right cap is drawn at the
                // bar's left edge.
                v2NameStartPos = v2RenderPos + new Vector2(1, -4);
                fTextWidth -= 10;
                v2NameStartPos.X -= 12 + (int)fTextWidth;
                spriteBatch.Draw(txNameLeft_Large, v2NameStartPos, null, Color.White * fAlpha, 0f, new Vector2(0, 0), 1f, SpriteEffects.None, 0f);
                spriteBatch.Draw(txNameMid_Large, v2NameStartPos + new Vector2(11, 2), new Rectangle(0, 0, (int)fTextWidth, 27), Color.White * fAlpha);
                spriteBatch.Draw(txNameRight_Large, v2NameStartPos + new Vector2(11 + (int)fTextWidth, 0), null, Color.White * fAlpha, 0f, new Vector2(0, 0), 1f, SpriteEffects.None, 0f);
                Program.game._RenderMaster_RenderTextWithOutline(font, sLineToTest, v2NameStartPos + new Vector2((int)(fTextWidth / 2) + 10, 17), Utility.Vector2_ToInts(font.MeasureString(sLineToTest) / 2), 1f, (!bInPreRender ? Color.White : Color.DarkGray) * fAlpha, Color.Black * fAlpha, false);
            }



            // The grey overlay and particles belong only to normal rendering. During PreRender the
            // target is the thing being drawn, so it is skipped.
            if (!bInPreRender)
            {
                // The reveal width follows fSpellProgress. A 229-pixel target at 0.5 shows 114
                // columns.
                int iSpellExtract = (int)(rt2dDesaturatedVersion.Width * fSpellProgress);

                Vector2 v2FinalRenderPos;
                // With the small plate, the overlay is drawn at the bar's default screen spot,
                // which excludes the shake and v2OffsetRenderPos. With the large plate, it is
                // drawn from the plate's start.
                if (!bOverrideFont)
                {
                    v2FinalRenderPos = new Vector2(320 - iBarLength / 2, 320);
                    spriteBatch.Draw(rt2dDesaturatedVersion, v2FinalRenderPos, new Rectangle(0, 0, iSpellExtract, rt2dDesaturatedVersion.Height), Color.White);
                }
                else
                {
                    v2FinalRenderPos = v2NameStartPos;
                    spriteBatch.Draw(rt2dDesaturatedVersion, v2FinalRenderPos, new Rectangle(0, 0, iSpellExtract, rt2dDesaturatedVersion.Height), Color.White);
                }


                // Up to 21 random rows in the revealed edge column are tried. Next(Height - 10) +
                // 5 keeps rows at least 5 pixels from the top and bottom, which is 5 to 54 for a
                // height of 60. The first opaque pixel found becomes a particle.
                if (!Program.game.IsPaused() && fSpellProgress < 1 && acolBarShape != null)
                {
                    Vector2 v2RealPos;

                    bool bOk = false;
                    int i = 0;

                    do
                    {
                        v2RealPos = new Vector2(iSpellExtract, 5 + CAS.RandomInVisual.Next(rt2dDesaturatedVersion.Height - 10));

                        int iFatX = (int)v2RealPos.X;
                        int iFatY = (int)v2RealPos.Y;

                        // The copied pixels are row-major, so the index is the row times the width
                        // plus the column. fSpellProgress below 1 keeps the column inside the
                        // width.
                        Color colAlphaCheck = acolBarShape[(iFatY * rt2dDesaturatedVersion.Width) + iFatX];

                        if (colAlphaCheck.A > 0)
                        {
                            bOk = true;
                        }

                        if (bOk)
                        {
                            break;
                        }

                        i++;
                    }
                    while (i <= 20);

                    // The point is converted from target coordinates to screen coordinates by
                    // adding the overlay's draw position.
                    v2RealPos = v2RealPos + v2FinalRenderPos;
                    if (bOk)
                    {
                        SortedAnimated xNewBit = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2RealPos, SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleMedium, RenderMaster.SubRenderLayer.GUI, Level.WorldRegion.NotLoaded));
                        xNewBit.xRenderComponent.v2OffsetRenderPos = new Vector2(0, 0);
                        xNewBit.xRenderComponent.xCamera = new Camera();
                    }
                }
            }
        }

        public bool bInPreRender;

        /// <summary>
        /// Clears the target to transparent and draws the bar and name through Desaturate at full
        /// strength, with bInPreRender turning the name dark grey. In the large-name layout the bar
        /// is pushed toward the right end, leaving room for the plate on its left. Removing itself
        /// from the queue makes this a one-time pass.
        /// </summary>
        public void PreRender(SpriteBatch spriteBatch, GraphicsDevice graphics)
        {
            bInPreRender = true;

            graphics.SetRenderTarget(rt2dDesaturatedVersion);
            graphics.Clear(Color.Transparent);

            Effect xDesaturate = Program.game.dsxEffects["Desaturate"].xEffect;
            xDesaturate.Parameters["Desaturation"].SetValue(1);

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null, xDesaturate);

            if (bNameOverrideTranslated || sNameOverride == "" && CAS.TranslationExists("Enemies", xEnemy.xEnemyDescription.sNameLibraryHandle))
            {
                Render(spriteBatch, new Vector2(rt2dDesaturatedVersion.Width - 230, 4));
            }
            else
            {
                Render(spriteBatch, new Vector2(0, 0));
            }
            spriteBatch.End();

            Program.game.xRenderMaster.RemoveFromPrerenderQueue(this);

            bInPreRender = false;
        }

        /// <summary>
        /// This is a pixel copy of rt2dDesaturatedVersion, used for the alpha test in RenderName.
        /// It stays null until the parameterless Render fills it.
        /// </summary>
        public Color[] acolBarShape;



        /// <summary>
        /// Counts frames drawn, including the PreRender pass, and drives the 60-frame fade-in.
        /// </summary>
        public int iCounter;

        /// <summary>
        /// Counts frames since HP fell below the trailing marker; the marker drains only after 45.
        /// </summary>
        public int iFadedHealthCounter;
        public int iShaker;
        public int iFlash;
        public bool bForceClose;

        /// <summary>
        /// Counts frames of the 60-frame fade-out.
        /// </summary>
        public int iByeByeCounter;

        /// <summary>
        /// The constructor always overwrites this with its iWidth argument.
        /// </summary>
        public int iBarLength = 221;

        public List<PartHPRenderer> lxHPChunks = new List<PartHPRenderer>();
        public class PartHPRenderer
        {
            /// <summary>
            /// What percentage of the ENTIRE bar should this part grease along from?
            /// </summary>
            public float fStartAtPercent;
            /// <summary>
            /// how much, in % of the bar, should this part be?
            /// </summary>
            public float fChunkSize;

            /// <summary>
            /// Counter. What frame are we on...!
            /// </summary>
            public int iCounter;

            public float fMoveSpeed;

            public PartHPRenderer(float fStartAt, float fChunkSize, float fMoveSpeed)
            {
                this.fStartAtPercent = fStartAt;
                this.fChunkSize = fChunkSize;
                this.fMoveSpeed = fMoveSpeed;
            }
        }

        public override void Render(SpriteBatch spriteBatch)
        {
            // The pixels are copied once, only after 60 frames have been drawn.
            if (acolBarShape == null && iCounter >= 60)
            {
                acolBarShape = new Color[rt2dDesaturatedVersion.Width * rt2dDesaturatedVersion.Height];
                rt2dDesaturatedVersion.GetData(acolBarShape);
            }

            // Vector2.One serves as the marker for the default screen position.
            Render(spriteBatch, Vector2.One);
        }

        public void Render(SpriteBatch spriteBatch, Vector2 v2OverridePos)
        {
            Vector2 v2RenderPos = new Vector2(320 - iBarLength / 2, 320);
            // Because (1, 1) is the marker, a caller cannot use it as a real override position.
            if (v2OverridePos != Vector2.One)
            {
                v2RenderPos = v2OverridePos;
            }
            v2RenderPos = v2RenderPos + v2OffsetRenderPos;
            iCounter++;

            // HP fraction times bar length gives the fill. 300 of 1000 HP on a 211 bar gives 63
            // pixels.
            float fGreaseLength = xEnemy.xBaseStats.iHP / (float)xEnemy.xBaseStats.iMaxHP;
            int iBarLengthFinal = iBarLength;


            int iRealHealthBar = (int)(iBarLengthFinal * fGreaseLength);
            if (iRealHealthBar < 0)
            {
                iRealHealthBar = 0;
            }

            //--------------------------------------------------------------------
            // also shield
            float fGreaseLength2 = xEnemy.xBaseStats.iShieldHP / (float)xEnemy.xBaseStats.iShieldMaxHP;
            int iBarLengthFinal2 = iBarLength;


            // The shield fill is computed the same way and starts at the same left edge, drawn
            // over the HP fill. Half a shield on a 211 bar covers 105 pixels.
            int iRealHealthBar2 = (int)(iBarLengthFinal2 * fGreaseLength2);
            if (iRealHealthBar2 < 0)
            {
                iRealHealthBar2 = 0;
            }
            //--------------------------------------------------------------------



            fAlpha = 1;

            // The jitter starts at up to ±1.75 pixels on each axis and shrinks to nothing as
            // iShaker counts down from 50.
            if (iShaker > 0)
            {
                float fShake = (iShaker / 50f);
                fShake *= 3.5f;
                v2RenderPos = v2RenderPos + new Vector2((((float)Program.GetTheGame().randomInVisual.NextDouble()) - 0.5f) * fShake, (((float)Program.GetTheGame().randomInVisual.NextDouble()) - 0.5f) * fShake);
                iShaker--;
            }

            // The fade-out is set before the intro check, so during the first 60 frames the intro
            // alpha below takes over.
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


            // During the intro the marker tracks HP exactly, and the fill and alpha grow with the
            // frame count. At frame 30 that is half width at alpha 0.5.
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
                // While the marker is above HP, the bar up to the marker is drawn at half alpha
                // behind the real fill, so the lost part shows as a fainter stretch. A drop from
                // 1.0 to 0.6 drains in about 133 frames after the 45-frame wait.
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
                    else
                    {
                        int iFadeLength = (int)(fPreviousStop * iBarLengthFinal);
                        spriteBatch.Draw(txHP1px, v2RenderPos + new Vector2(9, 8), new Rectangle(0, 0, iFadeLength, 7), (Color.White) * 0.5f * fAlpha);
                    }
                }
                else
                {
                    fPreviousStop = fGreaseLength;
                    iFadedHealthCounter = 0;
                }
            }

            // HP is drawn first and the shield over it, both 8 pixels down and 9 pixels in from
            // the frame's corner.
            spriteBatch.Draw(txHP1px, v2RenderPos + new Vector2(9, 8), new Rectangle(0, 0, iRealHealthBar, 7), (Color.White) * fAlpha * (iRealHealthBar2 > 0 ? 1f : 1f));
            if (iRealHealthBar2 > 0)
            {
                spriteBatch.Draw(txShieldHP1px, v2RenderPos + new Vector2(9, 8), new Rectangle(0, 0, iRealHealthBar2, 7), (Color.White) * fAlpha);
            }


            // The frame is built from three slices: a 10-pixel left cap, a middle of iBarLength -
            // 2 pixels, and a right cap taken from texture column 229. Together they span the
            // iBarLength + 18 that GetTotalBarLength assumes.
            spriteBatch.Draw(txBar, v2RenderPos, new Rectangle(0, 0, 10, 21), Color.White * fAlpha);
            spriteBatch.Draw(txBar, v2RenderPos + new Vector2(10, 0), new Rectangle(10, 0, iBarLengthFinal - 2, 21), Color.White * fAlpha);
            spriteBatch.Draw(txBar, v2RenderPos + new Vector2(10 + iBarLengthFinal - 2, 0), new Rectangle(229, 0, 10, 21), Color.White * fAlpha);




            // The name goes last, after the frame, so the plate is drawn over it.
            RenderName(spriteBatch, iBarLengthFinal, v2RenderPos);
        }
    }
}
