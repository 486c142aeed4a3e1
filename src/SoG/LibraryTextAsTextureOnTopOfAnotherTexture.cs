/*
 * Bakes a localized text string onto a base texture as a render target that is drawn like a
 * sprite. The constructor and ReLocalize fetch the text from the game's text library and call
 * Setup. Setup measures the text, allocates four render targets and queues the object for
 * prerendering. PreRender draws the text through the FrackingAA effect into A, recolours A with
 * the gradient into B, draws a shadow or outline copy of A into C, and stacks the base texture, C
 * and B into rt2dFinal. It then disposes A, B and C and leaves the queue, so Render only draws
 * rt2dFinal.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
namespace SoG
{
    /// <summary>
    /// Hardware-Rendered Text, using a combination of other text as textures instances and 'fracking AA' methods.
    /// </summary>
    public class LibraryTextAsTextureOnTopOfAnotherTexture : DerivedTexture
    {
        // Editor Settings (Any Setup)
        public Vector2 v2Offset = Vector2.Zero;
        /// <summary>
        /// Set from the constructor's v2RenderTextAt. Setup adds it to the measured size so the
        /// target is large enough, and the first PreRender pass draws the string at this position.
        /// </summary>
        public Vector2 v2TextOffset = Vector2.Zero;                                 // Baked in offset from the original orientation
        /// <summary>
        /// Passed to the FrackingAA effect as alphaThreshold in the first PreRender pass, with
        /// fAADiscardThreshold passed as discardAlpha.
        /// </summary>
        public float fAAThreshold = 1.0f;
        public float fAADiscardThreshold = 0.5f;

        // Hardware 2D Render Targets
        RenderTarget2D rt2dA, rt2dB, rt2dC;

        // Misc Resources
        public Texture2D txBaseTexture, txGradientTexture;
        /// <summary>
        /// Picks the extra padding of C and rt2dFinal (0, 1 or 2 pixels) and which copies of the
        /// text PreRender draws into C.
        /// </summary>
        public TextType enOutlineType;
        public SpriteFont font;
        public FontManager.FontType enFont;

        /// <summary>
        /// The text last given to Setup. Every PreRender pass measures it again, so it must stay in
        /// step with font and fTextScale.
        /// </summary>
        private string sSourceString;

        /// <summary>
        /// Keys for both the text library lookup and the optional override-font lookup in Setup.
        /// </summary>
        public string sTextCategory, sTextID;

        // Graphics
        public Color cLineColor;
        /// <summary>
        /// Multiplies the opacity of the shadow or outline layer C when it is stacked into
        /// rt2dFinal.
        /// </summary>
        public float fLineAlpha;
        /// <summary>
        /// Scales both the measured size in Setup and the string drawn into A. The later passes
        /// copy A at scale 1, since A already holds scaled text.
        /// </summary>
        float fTextScale;

        /// <summary>
        /// Any value above -100 replaces the font's Spacing only while measuring or drawing.
        /// FontManager.GetOriginalSpacing restores it afterwards, so -100 or lower keeps the font's
        /// own spacing.
        /// </summary>
        int iOverrideFontSpacing = -100;

        #region Constructors
        public LibraryTextAsTextureOnTopOfAnotherTexture(Texture2D txBaseTexture, Vector2 v2RenderTextAt, FontManager.FontType enFont, Texture2D txGradient, string sTextCategory, string sTextID, TextType enType, Color cLineCol, float fLineAlpha, float fScale, int iOverrideFontSpacing = -100)
        {
            this.v2TextOffset = v2RenderTextAt;
            this.txBaseTexture = txBaseTexture;
            this.sTextCategory = sTextCategory;
            this.sTextID = sTextID;
            this.txGradientTexture = txGradient;
            this.enOutlineType = enType;
            this.cLineColor = cLineCol;
            this.fLineAlpha = fLineAlpha;
            this.fTextScale = fScale;
            // Replaces the field default of 0.5 for every instance built through this constructor.
            fAADiscardThreshold = 0.6f;
            this.iOverrideFontSpacing = iOverrideFontSpacing;
            this.enFont = enFont;

            // The text is fetched here once. Setup stores it, sizes the targets from it and queues
            // the first prerender.
            Setup(enType, enFont, Program.game.MiscTextLibrary_GetText(sTextCategory, sTextID), txGradientTexture);

            // Only when this flag is set does the instance join the render master's
            // lxRemakeOnAdapterReset list.
            if (RenderMaster.LocalizedTextures.bAddToList)
            {
                Program.game.xRenderMaster.lxRemakeOnAdapterReset.Add(this);
            }
        }
        #endregion

        /// <summary>
        /// Rebuilds through the same path as a language change, fetching the text again.
        /// </summary>
        public override void Remake()
        {
            ReLocalize();
        }

        /// <summary>
        /// Recreates the texture. Namely used by language changes.
        /// </summary>
        public void ReLocalize()
        {
                // Reuses the stored settings, so only the fetched text and any override font can
                // differ from the previous build.
                Setup(enOutlineType, enFont, Program.game.MiscTextLibrary_GetText(sTextCategory, sTextID), txGradientTexture);
        }

        public void Setup(TextType enType, FontManager.FontType enFont, string sSourceString, Texture2D txGradient)
        {
            #region Font Setup
            // Starting font. It is replaced only when the override collection holds both the
            // category and the ID.
            SpriteFont usedFont = FontManager.GetFont(enFont);
            
            //Get the correct font.
            if (Program.game.xMiscTextGod_Override != null)
            {
                if (Program.game.xMiscTextGod_Override.dsxTextCollections.ContainsKey(sTextCategory))
                {
                    if (Program.game.xMiscTextGod_Override.dsxTextCollections[sTextCategory].dsxTexts.ContainsKey(sTextID))
                    {
                        string fontCat = Program.game.xMiscTextGod_Override.dsxTextCollections[sTextCategory].dsxTexts[sTextID].sOverrideFontCategory;
                        usedFont = FontManager.GetFontByCategory(fontCat, enFont);
                        
                    }
                }
            }
            // The spacing override must be active during measuring so the target width matches
            // what PreRender draws with the same override.
            if (iOverrideFontSpacing > -100) { usedFont.Spacing = iOverrideFontSpacing; }
            // Example: text measuring 100x20 at fTextScale 0.5 with offset (4,2) gives (54,12).
            Vector2 v2A = usedFont.MeasureString(sSourceString) * fTextScale + v2TextOffset;

            // The size is raised to at least the base texture's size so the base is never cropped.
            // For a 64x32 base, (54,12) becomes (64,32).
            if (v2A.X < txBaseTexture.Width)
                v2A.X = txBaseTexture.Width;

            if (v2A.Y < txBaseTexture.Height)
                v2A.Y = txBaseTexture.Height;

            // Restores the spacing right after measuring, so the font's Spacing is changed only
            // for this call.
            if (iOverrideFontSpacing > -100) { usedFont.Spacing = FontManager.GetOriginalSpacing(usedFont); }

            // Stays false until PreRender has filled rt2dFinal for the current text.
            bFinalRendered = false;

            #endregion

            #region RenderTarget Declarations and Setup

            //Get rid of the old resource
            if (this.rt2dFinal != null)
            {
                // The final target is released here; A, B and C are disposed at the end of
                // PreRender, or below if an earlier Setup left them undrawn.
                rt2dFinal.Dispose();
            }
            if (rt2dA != null) { rt2dA.Dispose(); }
            if (rt2dB != null) { rt2dB.Dispose(); }
            if (rt2dC != null) { rt2dC.Dispose(); }

            //Create new 2d render target, take size of the string...
            rt2dA = new RenderTarget2D(Program.game.GraphicsDevice, (int)v2A.X, (int)v2A.Y, false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);
            // A and B share the unpadded size. B receives a copy of A in the gradient pass.
            rt2dB = new RenderTarget2D(Program.game.GraphicsDevice, (int)v2A.X, (int)v2A.Y, false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);
            // Padding for the line layer: a shadow is drawn shifted by (1,1), and an outline
            // reaches (2,2). With a 64x32 size, Outlined gives C and rt2dFinal 66x34.
            int iSizeMod = 0;
            if (enType == TextType.Shaded) { iSizeMod = 1; }
            else if (enType == TextType.Outlined) { iSizeMod = 2; }
            rt2dC = new RenderTarget2D(Program.game.GraphicsDevice, (int)v2A.X + iSizeMod, (int)v2A.Y + iSizeMod, false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);

            // rt2dFinal matches C so the padded shadow or outline survives the final composite.
            rt2dFinal = new RenderTarget2D(Program.game.GraphicsDevice, (int)v2A.X + iSizeMod, (int)v2A.Y + iSizeMod, false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);

            #endregion

            #region Internal Setup Variables Assign
            this.font = usedFont;
            this.enOutlineType = enType;
            this.sSourceString = sSourceString;
            // PreRender takes the object off this queue once it has run, so each Setup produces
            // one prerender.
            Program.game.xRenderMaster.AddToPrerenderQueue(this);
            #endregion
        }

        /// <summary>
        /// Returns the gradient-coloured text target. PreRender disposes rt2dB and sets it to null,
        /// so this returns null once prerendering is done.
        /// </summary>
        public Texture2D GetMos() { return rt2dB; }

        public override void FreeResources()
        {
            // The null checks below are needed because PreRender has usually disposed and nulled
            // A, B and C already.
            base.FreeResources();
            if (rt2dA != null)
            {
                rt2dA.Dispose();
                rt2dA = null;
            }
            if (rt2dB != null)
            {
                rt2dB.Dispose();
                rt2dB = null;
            }
            if (rt2dC != null)
            {
                rt2dC.Dispose();
                rt2dC = null;
            }


        }


        /// <summary>
        /// Without an effect, rt2dFinal is drawn straight into the caller's batch. With an effect,
        /// the batch must be ended and begun again, because a SpriteBatch effect is fixed at Begin.
        /// </summary>
        public override void Render(SpriteBatch spriteBatch)
        {
            // if effect is null, don't do anything fancy
            if (this.xEffectWrapper == null)
            {
                spriteBatch.Draw(this.rt2dFinal, Utility.Vector2_ToInts(xTransform.v2Pos), null, cColor * fAlpha, fRotation, v2Offset, v2Scale, this.enSpriteEffect, 0.0f);
                return;
            }

            spriteBatch.End();


            foreach (KeyValuePair<string, float> current in this.dsfFloatShaderParameters)
            {
                // Each stored float is written to the effect parameter of the same name before the
                // effect batch begins.
                this.xEffectWrapper.xEffect.Parameters[current.Key].SetValue(current.Value);
            }


            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null, this.xEffectWrapper.xEffect);
            spriteBatch.Draw(this.rt2dFinal, Utility.Vector2_ToInts(xTransform.v2Pos), null, cColor * fAlpha, fRotation, v2Offset, v2Scale, this.enSpriteEffect, 0.0f);
            spriteBatch.End();
            // Reopens a batch so the caller can keep drawing. It uses Deferred, AlphaBlend,
            // PointClamp and no effect, whatever settings the caller's batch had.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);
        }
        
        /// <summary>
        /// The passes must run in this order: B and C read A, and the final pass reads B and C.
        /// </summary>
        public override void PreRender(SpriteBatch spriteBatch, GraphicsDevice graphics)
        {
            {
                graphics.SetRenderTarget(rt2dA);
                graphics.Clear(Color.Transparent);

                // Applies the same spacing override Setup measured with, so the drawn text fits
                // the target.
                if (iOverrideFontSpacing > -100) { font.Spacing = iOverrideFontSpacing; }
                Program.game.dsxEffects["FrackingAA"].xEffect.Parameters["alphaThreshold"].SetValue(fAAThreshold);
                Program.game.dsxEffects["FrackingAA"].xEffect.Parameters["discardAlpha"].SetValue(fAADiscardThreshold);

                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend,
                    SamplerState.PointClamp, DepthStencilState.Default, null, 
                    Program.game.dsxEffects["FrackingAA"].xEffect);

                Vector2 v2A = font.MeasureString(sSourceString) / 2;
                v2A = Utility.Vector2_ToInts(v2A);
                // The text is drawn with cColor at v2TextOffset and fTextScale. All later passes
                // copy A rather than redrawing the string.
                spriteBatch.DrawString(font, sSourceString, new Vector2(0, 0) + this.v2TextOffset, cColor, 0f, Vector2.Zero, fTextScale, 0, 0);
                spriteBatch.End();

                if (iOverrideFontSpacing > -100) { font.Spacing = FontManager.GetOriginalSpacing(font); }
            }

            {
                graphics.SetRenderTarget(rt2dB);
                graphics.Clear(Color.Transparent);

                // The GradientOverlay effect reads the gradient from sampler slot 1. SpriteBatch
                // binds A itself as the drawn texture.
                graphics.Textures[1] = txGradientTexture;
                graphics.SamplerStates[1] = SamplerState.PointClamp;
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend,
                    SamplerState.PointClamp, DepthStencilState.Default, null,
                    Program.game.dsxEffects["GradientOverlay"].xEffect);

                Vector2 v2A = font.MeasureString(sSourceString) / 2f;
                v2A = Utility.Vector2_ToInts(v2A);
                // The origin is half the unscaled text size, so A's content shifts up and left by
                // that much. For text measuring 100x20, A is moved by (50,10).
                spriteBatch.Draw(rt2dA, Vector2.Zero, null, Color.White, 0, v2A, 1f, enSpriteEffect, 0f);
                
                spriteBatch.End();
            }

            {
                // C receives copies of A drawn through RenderAsColor with cLineColor. It stays
                // transparent for TextType.Normal.
                graphics.SetRenderTarget(rt2dC);
                graphics.Clear(Color.Transparent);
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend,
                    SamplerState.PointClamp, DepthStencilState.Default, null,
                    Program.game.dsxEffects["RenderAsColor"].xEffect);

                Vector2 v2A = font.MeasureString(sSourceString) / 2;
                v2A = Utility.Vector2_ToInts(v2A);

                //Actual shadow
                if (enOutlineType == TextType.Shaded)
                {
                    // A single copy shifted one pixel right and down forms the drop shadow.
                    spriteBatch.Draw(rt2dA, new Vector2(1, 1), null, cLineColor, 0f, v2A, 1f, enSpriteEffect, 0f);
                }

                //Outline
                else if (enOutlineType == TextType.Outlined)
                {
                    // Four copies at (1,0), (2,1), (0,1) and (1,2) ring the text position (1,1) by
                    // one pixel on each side.
                    spriteBatch.Draw(rt2dA, new Vector2(1, 0), null, cLineColor, 0f, v2A, 1f, enSpriteEffect, 0f);
                    spriteBatch.Draw(rt2dA, new Vector2(2, 1), null, cLineColor, 0f, v2A, 1f, enSpriteEffect, 0f);
                    spriteBatch.Draw(rt2dA, new Vector2(0, 1), null, cLineColor, 0f, v2A, 1f, enSpriteEffect, 0f);
                    spriteBatch.Draw(rt2dA, new Vector2(1, 2), null, cLineColor, 0f, v2A, 1f, enSpriteEffect, 0f);
                }

                spriteBatch.End();
            }

            graphics.SetRenderTarget(rt2dFinal);
            graphics.Clear(Color.Transparent);

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend,
                    SamplerState.PointClamp, DepthStencilState.Default, null, null);

            Vector2 v2Offset = Vector2.Zero;
            // Painter's order: base texture first, then the line layer, then the coloured text on
            // top.
            spriteBatch.Draw(txBaseTexture, Vector2.Zero, null, Color.White);
            if (enOutlineType == TextType.Outlined)
            {
                // An outline is centred on (1,1), so B is moved by (1,1) to sit inside it. A
                // shadow leaves B at (0,0) so the shadow shows one pixel right and down.
                v2Offset = new Vector2(1f, 1f);
                spriteBatch.Draw(rt2dC, Vector2.Zero, null, Color.White * fLineAlpha, 0f, Vector2.Zero, 1f, enSpriteEffect, 0f);
            }
            else if (enOutlineType == TextType.Shaded)
            {
                spriteBatch.Draw(rt2dC, Vector2.Zero, null, Color.White * fLineAlpha, 0f, Vector2.Zero, 1f, enSpriteEffect, 0f);
            }
            spriteBatch.Draw(rt2dB, v2Offset, null, Color.White, 0f, Vector2.Zero, 1f, enSpriteEffect, 0);

            spriteBatch.End();
            
            // Marks the result ready and dequeues the object, so the passes run once per Setup.
            bFinalRendered = true;
            Program.game.xRenderMaster.RemoveFromPrerenderQueue(this);

            //Dispose
            rt2dA.Dispose();
            // Setting the fields to null afterwards keeps Setup and FreeResources from disposing
            // these targets again.
            rt2dB.Dispose();
            rt2dC.Dispose();
            rt2dA = null;
            rt2dB = null;
            rt2dC = null;
        }

        /// <summary>
        /// Normal adds no padding and no line layer. Shaded adds one pixel and Outlined two.
        /// </summary>
        public enum TextType { Normal, Shaded, Outlined }
    }
}
