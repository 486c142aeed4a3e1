/*
 * Holds render-side helpers for effects: a shader-driven glow trail, a floating text effect, text
 * baked once onto a render target, and a base for textures prerendered into their own target. The
 * glow trail advances its counters in Update; Render then ends the caller's SpriteBatch, draws
 * with the GlowTrailConPost effect, and reopens a plain immediate batch. Effect_FlyingTextureText
 * builds an RC_TextAsTexture, queues it for prerendering and registers it for GUI drawing.
 * PreRender draws the text into its target once and leaves the queue, after which Render draws
 * that target every frame. DerivedTexture consumers get txNullTex until bFinalRendered is set.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;

namespace SoG
{
    /// <summary>
    /// Draws a texture through the GlowTrailConPost shader, relative to the camera's top-left. The
    /// sweep position comes from iCounter and the brightness pulse from iPostCounter.
    /// </summary>
    public class GlowTrailConPostRenderComponent : RenderComponent
    {
        public Texture2D txTexture;
        public string sTextureAsset;
        /// <summary>
        /// Sweep position, kept by Update within 0 to iLoopLength-1; at 0 nothing is drawn.
        /// </summary>
        public int iCounter;
        /// <summary>
        /// Counts every frame and never stops, so the brightness pulse keeps cycling after the
        /// sweep has halted.
        /// </summary>
        public int iPostCounter;

        /// <summary>
        /// Sent to the shader as gleamWidth. Both constructors assign it, so the 0.2 initializer is
        /// always replaced (0.05 unless given).
        /// </summary>
        public float fLength = 0.2f;
        public int iLoopLength = 340;
        /// <summary>
        /// Number of sweeps drawn per frame, spaced evenly around the loop; with 0, Render draws
        /// nothing.
        /// </summary>
        public int iTrails = 1;
        public Color cGlowColor = new Color(191, 255, 241);
        /// <summary>
        /// Pulse phase lengths in frames: hold low (A), ramp up (B), hold high (C), ramp down (D).
        /// Their sum is the pulse period, 120 by default.
        /// </summary>
        public int iPulseA = 30;
        public int iPulseB = 30;
        public int iPulseC = 30;
        public int iPulseD = 30;
        /// <summary>
        /// Lowest downTurn value; fMin + fAdd is the peak.
        /// </summary>
        public float fMin = 0.6f;
        public float fAdd = 0.35f;
        public Vector2 v2Offset;
        /// <summary>
        /// 1 runs the sweep forward toward iLoopLength-1; -1, set by Reverse, runs it back toward
        /// 0.
        /// </summary>
        public int iDirection = 1;
        // Mele attack stuff sometimes plays out of this cycle, we can specify a
        // different position.
        public int iReverseCounterOverride = -1;

        /// <summary>
        /// Switches the sweep to count down. The optional override moves the counter first, so the
        /// reverse starts from the chosen point.
        /// </summary>
        public void Reverse()
        {
            iDirection = -1;
            if (iReverseCounterOverride >= 0)
            {
                iCounter = iReverseCounterOverride;
            }
        }

        /// <summary>
        /// Marks the component as a StaticRenderComponent and mounts it on the given transform,
        /// whose position Render reads each frame.
        /// </summary>
        public GlowTrailConPostRenderComponent(Texture2D p_txTextre, TransformComponent p_xMountTransform, float p_fTrailLength = 0.05f)
        {
            txTexture = p_txTextre;
            enType = ComponentType.StaticRenderComponent;
            xTransform = p_xMountTransform;
            fLength = p_fTrailLength;
        }
        /// <summary>
        /// Same as the other constructor, but it also sets the pulse floor and swing.
        /// </summary>
        public GlowTrailConPostRenderComponent(Texture2D p_txTextre, TransformComponent p_xMountTransform, float fMin, float fAdd, float p_fTrailLength = 0.05f)
        {
            txTexture = p_txTextre;
            enType = ComponentType.StaticRenderComponent;
            xTransform = p_xMountTransform;
            fLength = p_fTrailLength;
            this.fMin = fMin;
            this.fAdd = fAdd;
        }

        /// <summary>
        /// The counter stops at the ends rather than wrapping: forward it holds at iLoopLength-1,
        /// reversed it holds at 0.
        /// </summary>
        public override void Update()
        {
            if (iDirection == 1)
            {
                if (iCounter < iLoopLength - 1)
                    iCounter++;
            }
            else
                if (iCounter > 0)
                    iCounter--;
            iPostCounter++;
        }

        private void RenderLine(SpriteBatch spriteBatch, int iLineNumber)
        {
            // A counter of 0 means the sweep has not started or is fully reversed, so nothing is
            // drawn.
            if (iCounter == 0)
                return;
            int iFrameCounter = iCounter;
            int iSubCounter = iLoopLength / iTrails;
            iFrameCounter += iSubCounter * iLineNumber;
            float fProgress = (iFrameCounter % iLoopLength) * 1.0f /
                (iLoopLength * 1.0f);
            // An effect can only be applied through a Begin call, so the caller's open batch is
            // ended first.
            spriteBatch.End();
            Effect myEffect = Program.GetTheGame().dsxEffects["GlowTrailConPost"].xEffect;
            float downTurn = 0.5f;
            // Position inside the pulse period. With the defaults (period 120, fMin 0.6, fAdd
            // 0.35), iPostCounter 45 gives iMod 45, which falls in the ramp-up phase: 0.6 + 0.35 *
            // 15/30 = 0.775.
            int iMod = iPostCounter % (iPulseA + iPulseB + iPulseC + iPulseD);
            if (iMod < iPulseA)
                downTurn = fMin;
            else if (iMod < iPulseA + iPulseB)
                downTurn = (fMin + fAdd * ((iMod - iPulseA) * 1.0f) / (iPulseB * 1.0f));
            else if (iMod < iPulseA + iPulseB + iPulseC)
                downTurn = fMin + fAdd;
            else
                downTurn = fMin + fAdd - fAdd * ((iMod - iPulseA - iPulseB - iPulseC) * 1.0f) / (iPulseD * 1.0f);
            myEffect.Parameters["downTurn"].SetValue(downTurn);
            myEffect.Parameters["progress"].SetValue(fProgress);
            myEffect.Parameters["gleamWidth"].SetValue(fLength);
            myEffect.Parameters["glowColor"].SetValue(cGlowColor.ToVector4());
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend,
    SamplerState.PointClamp, DepthStencilState.Default, null, myEffect);
            // The position is snapped to whole pixels and shifted by the camera's top-left into
            // screen space.
            spriteBatch.Draw(txTexture, Utility.Vector2_ToInts(xTransform.v2Pos + v2OffsetRenderPos) - xCamera.v2TopLeft, null, cColor * fAlpha, fRotation, v2Offset, fScale, SpriteEffects.None, 0f);

            // Reopens an immediate, alpha-blended, point-clamped batch without the effect, so the
            // caller can keep drawing into an open batch.
            spriteBatch.End();
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend,
    SamplerState.PointClamp, DepthStencilState.Default, null);
        }

        /// <summary>
        /// Each trail gets its own Begin/End pair and its own effect parameters.
        /// </summary>
        public override void Render(SpriteBatch spriteBatch)
        {
            for (int iTrail = 0; iTrail < iTrails; iTrail++)
            {
                RenderLine(spriteBatch, iTrail);
            }
        }
    }

    /// <summary>
    /// Text that flies off from a point, slows its spin, fades and then flags itself for
    /// destruction. It is drawn through an RC_TextAsTexture registered as a GUI component.
    /// </summary>
    public class Effect_FlyingTextureText : IEffect
    {
        public int iCounter;
        public float fRotationSpeed;
        /// <summary>
        /// Added to v2Momentum each frame. With these defaults the vertical speed goes 1, 0.98, and
        /// so on, and reaches 0 after 50 frames; after that the text moves the other way.
        /// </summary>
        public Vector2 v2Gravity = new Vector2(0f, -0.02f);
        public Vector2 v2Momentum = new Vector2(0f, 1f);
        public int iDestroyAt = 120;
        public int iFadeBeforeDestroy = 30;
        /// <summary>
        /// Per-frame multiplier on fRotationSpeed, so the spin decays geometrically.
        /// </summary>
        public float fRotationMod = 0.97f;

        /// <summary>
        /// Returns null rather than a copy.
        /// </summary>
        public override IEffect Clone()
        {
            return null;
        }

        /// <summary>
        /// The origin is set to the target's center right away. This works because
        /// RC_TextAsTexture's constructor allocates the target, so its bounds are known before
        /// anything is drawn into it. Rotation then turns the text about its middle.
        /// </summary>
        public Effect_FlyingTextureText(Vector2 v2Position, 
            RC_TextAsTexture.TextType enType, SpriteFont font, string sSourceString)
        {
            
            this.xTransform = new TransformComponent(v2Position);
            xRenderComponent = new RC_TextAsTexture(enType, font, sSourceString);
            xRenderComponent.xTransform = xTransform;
            var tex = xRenderComponent as RC_TextAsTexture;
            Program.game.xRenderMaster.AddToPrerenderQueue(tex);
            tex.v2Offset = Utility.PointToVector2(tex.rt2dText.Bounds.Center);
            Program.game.xRenderMaster.RegisterGUIRenderComponent(xRenderComponent);
            
        }

        public override void Update()
        {
            iCounter++;
            v2Momentum += v2Gravity;
            xRenderComponent.xTransform.v2Pos += v2Momentum;
            xRenderComponent.fRotation += fRotationSpeed;
            fRotationSpeed *= fRotationMod;
            // Fading starts after frame iDestroyAt - iFadeBeforeDestroy, and the divisor reduces
            // to iFadeBeforeDestroy. With the defaults, fading begins after frame 90; frame 105
            // gives 1 - 15/30 = 0.5 and frame 120 gives 0.
            if (iCounter > iDestroyAt - iFadeBeforeDestroy)
                xRenderComponent.fAlpha = 1f - ((iCounter - (iDestroyAt - iFadeBeforeDestroy)) * 1.0f) /
                    ((iDestroyAt - (iDestroyAt - iFadeBeforeDestroy)) * 1.0f);
            // The comparison is strictly greater, so the flag is set on frame iDestroyAt + 1.
            if (iCounter > iDestroyAt)
                bToBeDestroyed = true;
        }
    }

    /// <summary>
    /// Use this class for rendering big chunks of text that will repeatedly be drawn.
    /// Perform the criminal act of repeatedly calling SpriteBatch.DrawString at your own risk.
    /// </summary>
    public class RC_TextAsTexture : RenderComponent, IPreRenderable
    {
        /// <summary>
        /// Holds the baked text. The constructor sizes it and PreRender fills it once.
        /// </summary>
        public RenderTarget2D rt2dText;
        /// <summary>
        /// Used only by the Outlined type.
        /// </summary>
        public Color cOutlineColor = Color.Black * 0.6f;
        /// <summary>
        /// Used only by the Shaded type, for the copy drawn one pixel down and right.
        /// </summary>
        public Color cShadeColor = Color.Black * 0.6f;
        public Vector2 v2Offset;
        public TextType enType;
        public SpriteFont font;
        public string sSourceString;

        /// <summary>
        /// Draws at the transform's position snapped to whole pixels, with no camera offset
        /// applied.
        /// </summary>
        public override void Render(SpriteBatch spriteBatch)
        {
            // Ordinary rendering.
            if (this.xEffectWrapper == null)
            {
                spriteBatch.Draw(rt2dText, Utility.Vector2_ToInts(this.xTransform.v2Pos), null, this.cColor * this.fAlpha, this.fRotation, this.v2Offset, this.v2Scale, this.enSpriteEffect, 0f);
            }
            // Effect rendering.
            else
            {
                // End the current cycle.
                spriteBatch.End();

                // Pass in the shader parameters
                foreach (KeyValuePair<string, float> fParameter in dsfFloatShaderParameters)
                {
                    xEffectWrapper.xEffect.Parameters[fParameter.Key].SetValue(fParameter.Value);
                }

                // Begin a new cycle.
                spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend,
                    SamplerState.PointClamp, DepthStencilState.Default, null, this.xEffectWrapper.xEffect);

                // Render the text
                spriteBatch.Draw(rt2dText, Utility.Vector2_ToInts(this.xTransform.v2Pos),
                    null, this.cColor * this.fAlpha, this.fRotation, this.v2Offset, this.v2Scale,
                    this.enSpriteEffect, 0f);

                // Finish the cycle
                spriteBatch.End();

                // Return to what the RenderLoop was previously.
                spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend,
                    SamplerState.PointClamp, DepthStencilState.Default, null);
            }
        }

        public enum TextType
        {
            Normal,
            Shaded,
            Outlined
        }

        /// <summary>
        /// The target is the measured text plus room for the extra pixels: 1 for the shade offset,
        /// 2 for the outline. Example: a 40.6 x 12 measurement with Shaded becomes 41.6 x 13, and
        /// the cast truncates it to 41 x 13. Nothing is drawn until PreRender.
        /// </summary>
        public RC_TextAsTexture(TextType enType, SpriteFont font, string sSourceString)
            : base()
        {
            Vector2 v2Size = font.MeasureString(sSourceString);
            Vector2 v2AddSize = Vector2.Zero;
            if (enType == TextType.Shaded)
                v2AddSize = new Vector2(1f, 1f);
            else if (enType == TextType.Outlined)
                v2AddSize = new Vector2(2f, 2f);
            v2Size += v2AddSize;
            this.rt2dText = new RenderTarget2D(Program.game.GraphicsDevice, (int)v2Size.X, (int)v2Size.Y, false,
                Microsoft.Xna.Framework.Graphics.SurfaceFormat.Color,
                             Microsoft.Xna.Framework.Graphics.DepthFormat.Depth24Stencil8);
            this.font = font;
            this.enType = enType;
            this.sSourceString = sSourceString;
        }

        public void PreRender(SpriteBatch spriteBatch, GraphicsDevice graphics)
        {
            graphics.SetRenderTarget(rt2dText);
            // Cleared to transparent so that only the glyphs carry alpha when the target is drawn
            // later.
            graphics.Clear(Color.Transparent);
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, Microsoft.Xna.Framework.Graphics.SamplerState.PointClamp, Microsoft.Xna.Framework.Graphics.DepthStencilState.Default, null, null);
            if (enType == TextType.Shaded)
            {
                // The shade is drawn first so the main text lands on top of it.
                spriteBatch.DrawString(font, sSourceString, new Vector2(1f, 1f), cShadeColor);
                spriteBatch.DrawString(font, sSourceString, new Vector2(0f, 0f), cColor);
            }
            else if (enType == TextType.Outlined)
            {
                // Outlined text goes through the game's outline renderer at offset (1,1), which
                // leaves a pixel of room on the top and left.
                Program.game._RenderMaster_RenderTextWithOutline(font, sSourceString, new Vector2(1f, 1f), Vector2.Zero, 1f, cColor, cOutlineColor, false);
            }
            else
            {
                spriteBatch.DrawString(font, sSourceString, new Vector2(0f, 0f), cColor);
            }
            spriteBatch.End();
            // Leaving the queue means the text is baked once. Later changes to sSourceString, font
            // or colors do not reach the target on their own.
            Program.game.xRenderMaster.RemoveFromPrerenderQueue(this);
        }
    }

    public class QueuableTextTransform
    {
        public QueuableTextTransform() { }
    }

    /// <summary>
    /// Base class for textures pre-rendered on their own render target. 
    /// Does no ACTUAL rendering.
    /// Extension classes must override the prerender to give it the effect.
    /// </summary>
    public abstract class DerivedTexture : RenderComponent, IPreRenderable
    {

        /// <summary>
        /// Filled by a subclass's PreRender. Callers only receive it once bFinalRendered is true.
        /// </summary>
        protected RenderTarget2D rt2dFinal;
        public bool bFinalRendered;

        public abstract void PreRender(SpriteBatch spriteBatch, GraphicsDevice graphics);
        
        /// <summary>
        /// Lets a DerivedTexture be passed wherever a Texture2D is expected. Until bFinalRendered
        /// is set, it yields RenderMaster.txNullTex instead of rt2dFinal.
        /// </summary>
        public static implicit operator Texture2D(DerivedTexture d)
        {
            if (d.bFinalRendered)
            {
                return d.rt2dFinal;
            }
            else
            {
                return RenderMaster.txNullTex;
            }
            
        }

        /// <summary>
        /// Makes the same choice as the implicit conversion, for callers that prefer an explicit
        /// call.
        /// </summary>
        public Texture2D GetRenderTexture()
        {
            if (this.bFinalRendered)
            {
                return this.rt2dFinal;
            }
            else
            {
                return RenderMaster.txNullTex;
            }
            
        }

        /// <summary>
        /// Disposes the target and clears bFinalRendered's backing texture reference, so calling
        /// this twice does nothing the second time. bFinalRendered is cleared as well.
        /// </summary>
        public virtual void FreeResources()
        {
            if (rt2dFinal != null)
            {
                rt2dFinal.Dispose();
                rt2dFinal = null;
            }
            bFinalRendered = false;
        }

        public virtual void Remake() { }
    }
}
