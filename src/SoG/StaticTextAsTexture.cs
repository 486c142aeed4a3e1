using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
#if PC_VERSION
using System.Windows.Forms;
#endif

namespace SoG
{
    /// <summary>
    /// Have a texture asset that is actually just made out of text.
    /// You can set the offset at which to begin from, if you need to.
    /// </summary>
    public class StaticTextAsTexture : DerivedTexture
    {
        // Have the secondary render targets too.
        private RenderTarget2D rt2dA;
        private RenderTarget2D rt2dB;
        private RenderTarget2D rt2dC;

        public Vector2 v2Offset;

        public enum TextType { Normal, Shaded, Outlined };
        public Texture2D txGradientTexture;
        public TextType enOutlineType = TextType.Normal;

        public FontManager.FontType enFont;
        private string sSourceString;
        public string sText;

        public Color cLineColor;
        public float fLineAlpha;

        private float fTextScale;

        // Override the font's normal spacing
        private int iOverrideFontSpacing = -100;

        public int Height
        {
            get 
            { 
                return this.GetRenderTexture().Height; 
            }
        }

        public int Width
        {
            get
            {
                return this.GetRenderTexture().Width;
            }
        }

        public float fAAThreshold = 1.0f;
        public float fAADiscardThreshold = 0.50f;

        /// <summary>
        /// Get the raw un-gradiented texture (for ingame text effects that apply color using the alphas)
        /// </summary>
        public Texture2D GetMos()
        {
            return this.rt2dB;
        }

        /// <summary>
        /// Get rid of the prerendered render_target2ds
        /// </summary>
        public override void FreeResources()
        {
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
        /// Draw
        /// </summary>
        public override void Render(SpriteBatch spriteBatch)
        {
            if (xEffectWrapper == null)
            {
                spriteBatch.Draw(this.rt2dFinal, Utility.Vector2_ToInts(this.xTransform.v2Pos), null, this.cColor * this.fAlpha, fRotation, v2Offset, this.v2Scale, enSpriteEffect, 0);
            }
            else
            {
                spriteBatch.End();

                foreach (KeyValuePair<string, float> kvp in this.dsfFloatShaderParameters)
                {
                    this.xEffectWrapper.xEffect.Parameters[kvp.Key].SetValue(kvp.Value);
                }

                spriteBatch.Begin(0, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null, this.xEffectWrapper.xEffect);
                spriteBatch.Draw(this.rt2dFinal, Utility.Vector2_ToInts(this.xTransform.v2Pos), null, this.cColor * this.fAlpha, fRotation, v2Offset, this.v2Scale, enSpriteEffect, 0);
                spriteBatch.End();

                spriteBatch.Begin(0, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);
            }
        }

        /// <summary>
        /// The meat and potatoes of this class.
        /// Instead of drawing things normally, we will first draw things to a render target,
        /// then we will pick that up and draw it specially on a second target.
        /// </summary>
        public override void PreRender(SpriteBatch spriteBatch, GraphicsDevice graphics)
        {
            SpriteFont font = FontManager.GetFont(enFont);

            // Override the standard spacing.
            graphics.SetRenderTarget(this.rt2dA);
            graphics.Clear(Color.Transparent);
            if (iOverrideFontSpacing > -100)
            {
                font.Spacing = iOverrideFontSpacing;
            }

            Program.game.dsxEffects["FrackingAA"].xEffect.Parameters["alphaThreshold"].SetValue(fAAThreshold);
            Program.game.dsxEffects["FrackingAA"].xEffect.Parameters["discardAlpha"].SetValue(fAADiscardThreshold);

            spriteBatch.Begin(0, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null, Program.game.dsxEffects["FrackingAA"].xEffect);
            spriteBatch.DrawString(font, sSourceString, new Vector2(0, 0), cColor, 0, Vector2.Zero, fTextScale, SpriteEffects.None, 0);
            spriteBatch.End();

            if (iOverrideFontSpacing > -100)
            {
                font.Spacing = FontManager.GetOriginalSpacing(font);
            }

            // First stage, render the gradient.
            graphics.SetRenderTarget(this.rt2dB);
            graphics.Clear(Color.Transparent);
            graphics.Textures[1] = this.txGradientTexture;
            graphics.SamplerStates[1] = SamplerState.PointClamp;

            spriteBatch.Begin(0, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null, Program.game.dsxEffects["GradientOverlay"].xEffect);
                spriteBatch.Draw(this.rt2dA, Vector2.Zero, null, Color.White, 0, Vector2.Zero, 1.0f, enSpriteEffect, 0);
            spriteBatch.End();

            // Second stage, render a color version.
            graphics.SetRenderTarget(this.rt2dC);
            graphics.Clear(Color.Transparent);
            spriteBatch.Begin(0, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null, Program.game.dsxEffects["RenderAsColor"].xEffect);

            if ( enOutlineType == TextType.Shaded )
            {
                spriteBatch.Draw(this.rt2dA, new Vector2(1,1), null, cLineColor, 0, Vector2.Zero, 1.0f, enSpriteEffect, 0);
            }
            else if ( enOutlineType == TextType.Outlined )
            {
                spriteBatch.Draw(this.rt2dA, new Vector2(1,0), null, cLineColor, 0, Vector2.Zero, 1.0f, enSpriteEffect, 0);
                spriteBatch.Draw(this.rt2dA, new Vector2(2,1), null, cLineColor, 0, Vector2.Zero, 1.0f, enSpriteEffect, 0);
                spriteBatch.Draw(this.rt2dA, new Vector2(0,1), null, cLineColor, 0, Vector2.Zero, 1.0f, enSpriteEffect, 0);
                spriteBatch.Draw(this.rt2dA, new Vector2(1,2), null, cLineColor, 0, Vector2.Zero, 1.0f, enSpriteEffect, 0);
            }

            spriteBatch.End();

            // Final stage: Just plop down the white and the color.
            graphics.SetRenderTarget(this.rt2dFinal);
            graphics.Clear(Color.Transparent);
            spriteBatch.Begin(0, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);

            Vector2 v2Addition = Vector2.Zero;
            if ( enOutlineType == TextType.Outlined )
            {
                v2Addition = new Vector2(1,1);
                spriteBatch.Draw(this.rt2dC, Vector2.Zero, null, Color.White * fLineAlpha, 0, Vector2.Zero, 1.0f, enSpriteEffect, 0);
            }
            else if ( enOutlineType == TextType.Shaded )
            {
                spriteBatch.Draw(this.rt2dC, Vector2.Zero, null, Color.White * fLineAlpha, 0, Vector2.Zero, 1.0f, enSpriteEffect, 0);
            }

            spriteBatch.Draw(this.rt2dB, v2Addition, null, Color.White, 0, Vector2.Zero, 1.0f, enSpriteEffect, 0);
            spriteBatch.End();

            bFinalRendered = true;

            // Remove this from the pre-render queue.
            Program.game.xRenderMaster.RemoveFromPrerenderQueue(this);

            // Get rid of the render targets to save memory use.  These are re-made when necessary.
            rt2dA.Dispose();
            rt2dB.Dispose();
            rt2dC.Dispose();
            rt2dA = null;
            rt2dB = null;
            rt2dC = null;
        }

        /// <summary>
        /// Constructor!
        /// </summary>
        public StaticTextAsTexture(
            FontManager.FontType font,
            Texture2D txGradient,
            string sText) :
            this(font, txGradient, sText, TextType.Normal, Color.Black, 0.6f)
        {
        }

        public StaticTextAsTexture(
            FontManager.FontType font, 
            Texture2D txGradient, 
            string sText,
            TextType enType,
            Color cLineCol, float fLineAlpha) :
            this(font, txGradient, sText, enType, cLineCol, fLineAlpha, 1.0f, -100)
        {
        }

        public StaticTextAsTexture(
            FontManager.FontType font,
            Texture2D txGradient,
            string sText,
            TextType enType,
            Color cLineCol, float fLineAlpha, float fScale, int iOverrideFontSpacing = -100)
        {
            this.sText = sText;
            this.txGradientTexture = txGradient;
            this.enOutlineType = enType;
            this.cLineColor = cLineCol;
            this.fLineAlpha = fLineAlpha;
            this.iOverrideFontSpacing = iOverrideFontSpacing;
            this.fTextScale = fScale;
            this.fAADiscardThreshold = 0.6f;

            this.xTransform = new TransformComponent(Vector2.Zero);
            this.Setup(enType, font, sText, txGradientTexture);

            if (RenderMaster.LocalizedTextures.bAddToList)
                Program.game.xRenderMaster.lxRemakeOnAdapterReset.Add(this);
        }

        public override void Remake()
        {
            this.ReLocalize();
        }

        public void ReLocalize()
        {
            this.Setup(this.enOutlineType, this.enFont, this.sText, this.txGradientTexture);
        }

        public void Setup(
            TextType enType, 
            FontManager.FontType enFont,
            string sSourceString,
            Texture2D txGradient)
        {
            SpriteFont font = FontManager.GetFont(enFont);
            if (iOverrideFontSpacing > -100)
            {
                font.Spacing = iOverrideFontSpacing;
            }
            Vector2 v2WidthHeight = font.MeasureString(sSourceString) * fTextScale;
            if ( iOverrideFontSpacing > -100 )
            {
                font.Spacing = FontManager.GetOriginalSpacing(font);
            }

            this.bFinalRendered = false;
            if ( this.rt2dFinal != null ) this.rt2dFinal.Dispose();
            if ( this.rt2dA != null ) this.rt2dA.Dispose();
            if ( this.rt2dB != null ) this.rt2dB.Dispose();
            if ( this.rt2dC != null ) this.rt2dC.Dispose();

            this.rt2dA = new RenderTarget2D(
                Program.game.GraphicsDevice, (int)v2WidthHeight.X, (int)v2WidthHeight.Y,
                false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);
            this.rt2dB = new RenderTarget2D(
                Program.game.GraphicsDevice, (int)v2WidthHeight.X, (int)v2WidthHeight.Y,
                false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);

            int unOne = 0;
            if (enType == TextType.Shaded) unOne = 1;
            else if (enType == TextType.Outlined) unOne = 2;
            this.rt2dC = new RenderTarget2D(
                Program.game.GraphicsDevice, 
                (int)v2WidthHeight.X + unOne, 
                (int)v2WidthHeight.Y + unOne,
                false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);
            this.rt2dFinal = new RenderTarget2D(
                Program.game.GraphicsDevice,
                (int)v2WidthHeight.X + unOne,
                (int)v2WidthHeight.Y + unOne,
                false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);

            this.enFont = enFont;

            this.enOutlineType = enType;
            this.sSourceString = sSourceString;

            Program.game.xRenderMaster.AddToPrerenderQueue(this);
        }
    }
}
