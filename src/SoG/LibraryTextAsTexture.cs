/*
 * Renders one text library entry into a texture through several off-screen passes. Setup measures
 * the string with the chosen font, which an entry in the override text collection can replace,
 * then sizes the intermediate render targets and the final one to match and queues the object for
 * prerendering. PreRender draws the raw text through an antialiasing effect, overlays a gradient,
 * draws shadow or outline copies, and composites everything into rt2dFinal, then disposes the
 * intermediates. Render draws rt2dFinal each frame, optionally through a custom effect. Remake and
 * ReLocalize rerun Setup, so each text or font change needs a new Setup before the next PreRender.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace SoG
{
    public class LibraryTextAsTexture : DerivedTexture
    {
        /// <summary>
        /// Raw text drawn through the antialiasing effect; the gradient pass and the shadow/outline
        /// pass both read from it. Exists only from Setup until PreRender finishes.
        /// </summary>
        RenderTarget2D rt2dA;
        /// <summary>
        /// Text with the gradient overlay applied, composited into the final texture.
        /// </summary>
        RenderTarget2D rt2dB;
        /// <summary>
        /// Holds the shadow or outline copies, tinted with cLineColor; sized larger than rt2dA by
        /// the outline padding so shifted copies fit.
        /// </summary>
        RenderTarget2D rt2dC;
        /// <summary>
        /// Origin passed to Draw in Render, so rotation and scaling pivot around this point of the
        /// final texture.
        /// </summary>
        public Vector2 v2Offset = Vector2.Zero;
        public Texture2D txGradientTexture;
        public LibraryTextAsTexture.TextType enOutlineType;
        /// <summary>
        /// Filled only by CalculateTrim when bCalculateTrim is set; stays Empty otherwise.
        /// </summary>
        public Rectangle recActualRenderSpace = Rectangle.Empty;
        public FontManager.FontType enFont;
        private string sSourceString;
        public string sTextCategory;
        public string sTextID;
        /// <summary>
        /// Set through the out parameter in Setup, and only when an override entry exists for this
        /// category and ID.
        /// </summary>
        public bool bUsesCustomFont = false;
        public Color cLineColor;
        public float fLineAlpha;
        /// <summary>
        /// Sent to the FrackingAA effect as alphaThreshold, and fAADiscardThreshold as
        /// discardAlpha, before the first pass in PreRender.
        /// </summary>
        public float fAAThreshold = 1f;
        public float fAADiscardThreshold = 0.5f;
        /// <summary>
        /// Multiplies both the measured size in Setup and the DrawString scale in PreRender, so the
        /// targets match the scaled text.
        /// </summary>
        private float fTextScale = 1f;
        /// <summary>
        /// Any value above -100 is written into the shared font only while measuring or drawing,
        /// then restored with FontManager.GetOriginalSpacing.
        /// </summary>
        private int iOverrideFontSpacing = -100; //Negative default = use font default
        public bool bCalculateTrim = false;

        /// <summary>
        /// Normal draws no line layer, Shaded draws one copy offset by (1,1), Outlined draws four
        /// copies around a (1,1) centre.
        /// </summary>
        public enum TextType
        {
            Normal,
            Shaded,
            Outlined
        }

        /// <summary>
        /// Returns the gradient pass target; it is null once PreRender has finished.
        /// </summary>
        public Texture2D GetMos()
        {
            return rt2dB;
        }

        // Calculates the *actual* post-render dimensions of the text
        private void CalculateTrim()
        {
            // Reads the final texture back to the CPU and scans inward from each side. For each
            // column (or row) it counts pixels with alpha above zero and stops at the first whose
            // count exceeds 15% of the height (or width). Example: a texture 40 pixels high needs
            // more than 6 such pixels in a column, so a column with 6 is still trimmed.
            Texture2D txToCheck = GetRenderTexture();
            // GetData needs an array of exactly Width * Height entries; pixels are indexed
            // row-major as x + y * Width.
            Color[] cFrontRaw = new Color[txToCheck.Width * txToCheck.Height];
            txToCheck.GetData(cFrontRaw);

            int xStart = 0;
            int yStart = 0;
            // xEnd and yEnd are exclusive bounds, decremented once for each trimmed column or row
            // from the right or bottom.
            int xEnd = txToCheck.Width;
            int yEnd = txToCheck.Height;

            int numEmptyPixelsInCurrentRow = 0;

            // LEFT EDGE
            for (int x = 0; x < txToCheck.Width; x++)
            {
                numEmptyPixelsInCurrentRow = 0;
                for (int y = 0; y < txToCheck.Height; y++)
                {
                    if (cFrontRaw[x + y * txToCheck.Width].A > 0)
                    {
                        numEmptyPixelsInCurrentRow++;
                    }
                }
                // The count must exceed the threshold strictly; reaching it is not enough to end
                // the scan.
                if (numEmptyPixelsInCurrentRow > txToCheck.Height * 0.15f)
                {
                    break;
                }
                xStart++;
            }

            // RIGHT EDGE
            for (int x = txToCheck.Width - 1; x > 0; x--)
            {
                numEmptyPixelsInCurrentRow = 0;
                for (int y = 0; y < txToCheck.Height; y++)
                {
                    if (cFrontRaw[x + y * txToCheck.Width].A > 0)
                    {
                        numEmptyPixelsInCurrentRow++;
                    }
                }
                if (numEmptyPixelsInCurrentRow > txToCheck.Height * 0.15f)
                {
                    break;
                }
                // The right-edge loop runs while x > 0, so column 0 is never examined from this
                // side.
                xEnd--;
            }

            // TOP EDGE
            for (int y = 0; y < txToCheck.Height; y++)
            {
                numEmptyPixelsInCurrentRow = 0;
                for (int x = 0; x < txToCheck.Width; x++)
                {
                    if (cFrontRaw[x + y * txToCheck.Width].A > 0)
                    {
                        numEmptyPixelsInCurrentRow++;
                    }
                }
                if (numEmptyPixelsInCurrentRow > txToCheck.Width * 0.15f)
                {
                    break;
                }
                yStart++;
            }

            // BOTTOM EDGE
            for (int y = txToCheck.Height - 1; y > 0; y--)
            {
                numEmptyPixelsInCurrentRow = 0;
                for (int x = 0; x < txToCheck.Width; x++)
                {
                    if (cFrontRaw[x + y * txToCheck.Width].A > 0)
                    {
                        numEmptyPixelsInCurrentRow++;
                    }
                }
                if (numEmptyPixelsInCurrentRow > txToCheck.Width * 0.15f)
                {
                    break;
                }
                yEnd--;
            }

            // Example: width 100, xStart 3, xEnd 95 gives X = 3 and Width = 92.
            recActualRenderSpace = new Rectangle(xStart, yStart, xEnd - xStart, yEnd - yStart);
        }

        /// <summary>
        /// Bounds come from the final texture, so they include the shadow/outline padding and
        /// ignore recActualRenderSpace.
        /// </summary>
        public override Rectangle GetBounds()
        {
            return GetRenderTexture().Bounds;
        }

        /// <summary>
        /// The intermediates are still allocated only if PreRender has not run since the last
        /// Setup.
        /// </summary>
        public override void FreeResources()
        {
            base.FreeResources();
            if (rt2dA != null) { rt2dA.Dispose(); rt2dA = null; }
            if (rt2dB != null) { rt2dB.Dispose(); rt2dB = null; }
            if (rt2dC != null) { rt2dC.Dispose(); rt2dC = null; }
        }
        
        /// <summary>
        /// Draws this object based on current transform, scale, and rotation info
        /// </summary>
        /// <param name="spriteBatch">The Spritebatch object to use for rendering</param>
        public override void Render(SpriteBatch spriteBatch)
        {
            // Without an effect the texture is drawn inside the caller's already started batch,
            // with the position passed through Utility.Vector2_ToInts.
            if (xEffectWrapper == null)
            {
                spriteBatch.Draw(rt2dFinal, Utility.Vector2_ToInts(xTransform.v2Pos), null, cColor * fAlpha, fRotation, v2Offset, v2Scale, enSpriteEffect, 0);
                return;
            }

            // An effect can only be bound at Begin, so the caller's batch is ended, the float
            // parameters are copied into the effect, and the draw gets its own batch.
            spriteBatch.End();
            foreach (KeyValuePair<string, float> kvPair in this.dsfFloatShaderParameters)
            {
                xEffectWrapper.xEffect.Parameters[kvPair.Key].SetValue(kvPair.Value);
            }

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null, xEffectWrapper.xEffect);
            spriteBatch.Draw(rt2dFinal, Utility.Vector2_ToInts(xTransform.v2Pos), null, cColor * fAlpha, fRotation, v2Offset, v2Scale, enSpriteEffect, 0);
            spriteBatch.End();

            // The batch is reopened with Deferred, AlphaBlend, PointClamp and no effect, whatever
            // settings the caller had begun with.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);
        }

        /// <summary>
        /// Prepares this texture for rendering during this frame
        /// </summary>
        /// <param name="spriteBatch">The Spritebatch object to use for preparing</param>
        /// <param name="graphics">The GraphicsDevice object to use for preparing</param>
        public override void PreRender(SpriteBatch spriteBatch, GraphicsDevice graphics)
        {
            // Pass 1: plain text into rt2dA, cleared to transparent so stale pixels from a reused
            // target never show.
            graphics.SetRenderTarget(rt2dA);
            graphics.Clear(Color.Transparent);

            SpriteFont fontToUse = FontManager.GetFont(enFont);

            // Repeats the override lookup from Setup so the font drawn here is the same one whose
            // measurements sized the targets.
            if (Program.game.xMiscTextGod_Override != null && Program.game.xMiscTextGod_Override.dsxTextCollections.ContainsKey(sTextCategory.ToString()) && Program.game.xMiscTextGod_Override.dsxTextCollections[sTextCategory.ToString()].dsxTexts.ContainsKey(sTextID))
            {
                String sFinalCatText_Override = Program.game.xMiscTextGod_Override.dsxTextCollections[sTextCategory.ToString()].dsxTexts[sTextID].sOverrideFontCategory;
                fontToUse = FontManager.GetFontByCategory(sFinalCatText_Override, enFont);
            }

            // The font object is shared, so spacing is changed only around the DrawString and
            // restored right after; other text using this font keeps its spacing.
            if (iOverrideFontSpacing > -100)
            {
                fontToUse.Spacing = iOverrideFontSpacing;
            }

            // Parameters must be set before Begin, which binds the effect for the whole batch.
            Program.game.dsxEffects["FrackingAA"].xEffect.Parameters["alphaThreshold"].SetValue(fAAThreshold);
            Program.game.dsxEffects["FrackingAA"].xEffect.Parameters["discardAlpha"].SetValue(fAADiscardThreshold);
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null, Program.game.dsxEffects["FrackingAA"].xEffect);
            spriteBatch.DrawString(fontToUse, sSourceString, new Vector2(0, 0), cColor, 0f, Vector2.Zero, fTextScale, SpriteEffects.None, 0);
            spriteBatch.End();

            if (iOverrideFontSpacing > -100)
            {
                fontToUse.Spacing = FontManager.GetOriginalSpacing(fontToUse);
            }

            // Pass 2: the gradient goes into texture slot 1 with its own PointClamp sampler, since
            // slot 0 receives the sprite texture drawn by the batch.
            graphics.SetRenderTarget(rt2dB);
            graphics.Clear(Color.Transparent);
            graphics.Textures[1] = txGradientTexture;
            graphics.SamplerStates[1] = SamplerState.PointClamp;
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null, Program.game.dsxEffects["GradientOverlay"].xEffect);
            spriteBatch.Draw(rt2dA, Vector2.Zero, null, Color.White, 0, Vector2.Zero, 1, enSpriteEffect, 0);
            spriteBatch.End();

            // Pass 3: RenderAsColor draws copies of rt2dA tinted with cLineColor. For Normal text
            // nothing is drawn and rt2dC stays transparent.
            graphics.SetRenderTarget(rt2dC);
            graphics.Clear(Color.Transparent);
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null, Program.game.dsxEffects["RenderAsColor"].xEffect);
            if (enOutlineType == TextType.Shaded)
            {
                spriteBatch.Draw(rt2dA, new Vector2(1, 1), null, cLineColor, 0, Vector2.Zero, 1, enSpriteEffect, 0);
            }
            else if (enOutlineType == TextType.Outlined)
            {
                // The four copies sit one pixel around (1,1). Example: 50-pixel-wide text gets a
                // 52-wide rt2dC, and the copy at x = 2 spans columns 2 through 51.
                spriteBatch.Draw(rt2dA, new Vector2(1, 0), null, cLineColor, 0, Vector2.Zero, 1, enSpriteEffect, 0);
                spriteBatch.Draw(rt2dA, new Vector2(2, 1), null, cLineColor, 0, Vector2.Zero, 1, enSpriteEffect, 0);
                spriteBatch.Draw(rt2dA, new Vector2(0, 1), null, cLineColor, 0, Vector2.Zero, 1, enSpriteEffect, 0);
                spriteBatch.Draw(rt2dA, new Vector2(1, 2), null, cLineColor, 0, Vector2.Zero, 1, enSpriteEffect, 0);
            }

            spriteBatch.End();

            //final pass to combine the text and outline
            graphics.SetRenderTarget(rt2dFinal);
            graphics.Clear(Color.Transparent); 
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null); 

            // Final pass: the line layer goes first at fLineAlpha, so the text lands on top of it.
            // Outlined text is placed at (1,1) to sit centred inside its outline; Shaded text
            // stays at the origin so the shadow falls down and right.
            Vector2 v2TextDest = Vector2.Zero;
            if (enOutlineType == TextType.Outlined)
            {
                v2TextDest = new Vector2(1, 1);
                spriteBatch.Draw(rt2dC, Vector2.Zero, null, Color.White * fLineAlpha, 0, Vector2.Zero, 1, enSpriteEffect, 0);
            }
            else if (enOutlineType == TextType.Shaded)
            {
                spriteBatch.Draw(rt2dC, Vector2.Zero, null, Color.White * fLineAlpha, 0, Vector2.Zero, 1, enSpriteEffect, 0);
            }
            spriteBatch.Draw(rt2dB, v2TextDest, null, Color.White, 0, Vector2.Zero, 1, enSpriteEffect, 0);

            spriteBatch.End();
            // Marks the result as ready and leaves the prerender queue, so these passes run once
            // per Setup rather than every frame.
            bFinalRendered = true;
            Program.game.xRenderMaster.RemoveFromPrerenderQueue(this);

            // Only rt2dFinal survives. Running PreRender again requires a new Setup to recreate
            // the intermediates.
            rt2dA.Dispose();
            rt2dB.Dispose();
            rt2dC.Dispose();

            rt2dA = null;
            rt2dB = null;
            rt2dC = null;

            if (bCalculateTrim)
            {
                // Unbinds rt2dFinal as the output before its pixels are read back in
                // CalculateTrim.
                graphics.SetRenderTarget(null);
                CalculateTrim();
            }
        }

        /// <summary>
        /// Generates a LibraryTextAsTexture with no outline.
        /// </summary>
        /// <param name="font">Font to use for generation</param>
        /// <param name="txGradient">Gradient texture overlaid on the text</param>
        /// <param name="sTextCategory">Category of text to get</param>
        /// <param name="sTextID">ID of text to render</param>
        public LibraryTextAsTexture(FontManager.FontType font, Texture2D txGradient, String sTextCategory, String sTextID)
            : this(font, txGradient, sTextCategory, sTextID, TextType.Normal, Color.Black, .6f)
        {

        }


        /// <summary>
        /// Generates a LibraryTextAsTexture with an outline.
        /// </summary>
        /// <param name="font">Font to use for generation</param>
        /// <param name="txGradient">Gradient texture overlaid on the text</param>
        /// <param name="sTextCategory">Category of text to get</param>
        /// <param name="sTextID">ID of text to render</param>
        /// <param name="enType">Controls which kind of outline is drawn</param>
        public LibraryTextAsTexture(FontManager.FontType font, Texture2D txGradient, String sTextCategory, String sTextID, TextType enType, Color cLineCol, float fLineAlpha)
            : this(font, txGradient, sTextCategory, sTextID, enType, cLineCol, fLineAlpha, 1f)
        {

        }


        ///<summary>
        ///Generates a LibraryTextAsTexture with an outline.
        ///</summary>
        /// <param name="font">Font to use for generation</param>
        /// <param name="txGradient">Gradient texture overlaid on the text</param>
        /// <param name="sTextCategory">Category of text to get</param>
        /// <param name="sTextID">ID of text to render</param>
        /// <param name="enType">Controls which kind of outline is drawn</param>
        /// <param name="fScale">Scale at which to render</param>
        public LibraryTextAsTexture(FontManager.FontType font, Texture2D txGradient, String sTextCategory, String sTextID, TextType enType, Color cLineCol, float fLineAlpha, float fScale, int iOverrideFontSpacing = -100)
        {
            // Every constructor chains here, so each one gets these assignments, the Setup call
            // and the optional registration.
            this.sTextCategory = sTextCategory;
            this.sTextID = sTextID;

            txGradientTexture = txGradient;
            enOutlineType = enType;
            cLineColor = cLineCol;
            this.fLineAlpha = fLineAlpha;
            fTextScale = fScale;
            // Replaces the field default of 0.5 for every instance built through these
            // constructors.
            fAADiscardThreshold = 0.6f;
            this.iOverrideFontSpacing = iOverrideFontSpacing;

            // Fetches the text by category and ID, then sizes the targets and queues the first
            // PreRender.
            Setup(enType, font, Program.game.MiscTextLibrary_GetText(sTextCategory, sTextID), txGradientTexture);

            // Registered instances are rebuilt through Remake after a graphics adapter reset.
            if (RenderMaster.LocalizedTextures.bAddToList)
            {
                Program.game.xRenderMaster.lxRemakeOnAdapterReset.Add(this);
            }
        }

        /// <summary>
        /// Rebuilding and re-localizing are the same work: recreate every target and queue a new
        /// PreRender.
        /// </summary>
        public override void Remake()
        {
            ReLocalize();
        }

        public void ReLocalize()
        {
            // Fetches the text again from the library, so the current text for this category and
            // ID is used, along with the font and outline type stored by the previous Setup.
            Setup(enOutlineType, enFont, Program.game.MiscTextLibrary_GetText(sTextCategory, sTextID), txGradientTexture);
        }


        /// <summary>
        /// Prepares this texture for rendering.
        /// </summary>
        /// <param name="enType">Kind of outline to draw</param>
        /// <param name="enFont">Font to use for text</param>
        /// <param name="sSourceString">String of text to use</param>
        /// <param name="txGradient">Gradient texture overlaid on the text</param>
        public virtual void Setup(TextType enType, FontManager.FontType enFont, String sSourceString, Texture2D txGradient)
        {
            // GET THE DIMENSIONS OF ALL THIS CRAP
            SpriteFont font = FontManager.GetFont(enFont);

            
            // An override entry for this category and ID swaps in a font by its override category,
            // and bUsesCustomFont records whether a custom font was chosen.
            if (Program.game.xMiscTextGod_Override != null && Program.game.xMiscTextGod_Override.dsxTextCollections.ContainsKey(sTextCategory.ToString()) && Program.game.xMiscTextGod_Override.dsxTextCollections[sTextCategory.ToString()].dsxTexts.ContainsKey(sTextID))
            {
                String sFinalCatText_Override = Program.game.xMiscTextGod_Override.dsxTextCollections[sTextCategory.ToString()].dsxTexts[sTextID].sOverrideFontCategory;
                font = FontManager.GetFontByCategory(sFinalCatText_Override, enFont, out bUsesCustomFont);
            }

            if (iOverrideFontSpacing > -100)
            {
                font.Spacing = iOverrideFontSpacing;
            }

            // Measured with the overridden spacing in place, then scaled by fTextScale, matching
            // how PreRender draws the string.
            Vector2 v2Temp = font.MeasureString(sSourceString);
            v2Temp *= fTextScale;

            if (iOverrideFontSpacing > -100)
            {
                font.Spacing = FontManager.GetOriginalSpacing(font);
            }

            // Cleared here and set again only at the end of PreRender, after the final texture has
            // been composited.
            bFinalRendered = false;
            // The old final target is released before a new one is assigned below.
            if (rt2dFinal != null)
            {
                rt2dFinal.Dispose();
            }

            // Releases intermediates left over from a Setup whose PreRender never ran.
            if (rt2dA != null) { rt2dA.Dispose(); rt2dA = null; }
            if (rt2dB != null) { rt2dB.Dispose(); rt2dB = null; }
            if (rt2dC != null) { rt2dC.Dispose(); rt2dC = null; }

            //creates a rendertaget that is the -exact- size of the text's bounding rectangle
            rt2dA = new RenderTarget2D(Program.game.GraphicsDevice, (int)v2Temp.X, (int)v2Temp.Y, false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);
            rt2dB = new RenderTarget2D(Program.game.GraphicsDevice, (int)v2Temp.X, (int)v2Temp.Y, false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);
            // Padding for the line layer: Shaded adds 1 pixel and Outlined adds 2. Example: text
            // measured at 50.7 by 20 and Outlined gives 50 by 20 for rt2dA and rt2dB, since the
            // casts truncate, and 52 by 22 for rt2dC and rt2dFinal.
            int iOffset = 0;
            if (enType == TextType.Shaded)
            {
                iOffset = 1;
            }
            else if (enType == TextType.Outlined)
            {
                iOffset = 2;
            }
            rt2dC = new RenderTarget2D(Program.game.GraphicsDevice, (int)v2Temp.X + iOffset, (int)v2Temp.Y + iOffset, false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);

            rt2dFinal = new RenderTarget2D(Program.game.GraphicsDevice, (int)v2Temp.X + iOffset, (int)v2Temp.Y + iOffset, false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);

            // Stored for PreRender and ReLocalize, which read these fields rather than the
            // arguments.
            this.enFont = enFont;
            enOutlineType = enType;
            this.sSourceString = sSourceString;

            // The targets hold nothing until the render master runs PreRender on this object.
            Program.game.xRenderMaster.AddToPrerenderQueue(this);          
        }
    }
}
