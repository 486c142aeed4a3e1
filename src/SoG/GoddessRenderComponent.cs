/*
 * Builds the goddess portrait off-screen each frame as a chain of render passes over named, cached
 * render targets, and updates the palette blend, pulse counter and hair animation that those
 * passes read. PreRender copies the active body frame and hair frame into their own targets and
 * cuts one-colour masks out of the raw body frame. It turns those masks into two glow layers, then
 * overwrites the body target with a palette-swapped pulse sprite. The final pass stacks hair,
 * body, glows and an on-top colour layer into the composite target. Update advances a frame-based
 * palette lerp, so palette changes seen by the shaders take effect over several updates.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    /// <summary>
    /// Renders the goddess portrait in PreRender and leaves Render empty; the finished frame ends
    /// up in the "ElmevoComposite" target inside dsrt2d.
    /// </summary>
    public class GoddessRenderComponent : AnimatedRenderComponent, IPreRenderable
    {
        /// <summary>
        /// Render target cache keyed by name; GetOrCreateRenderTarget fills it, and every pass in
        /// PreRender looks its targets up here by string.
        /// </summary>
        public Dictionary<string, RenderTarget2D> dsrt2d = new Dictionary<string, RenderTarget2D>();

        /// <summary>
        /// Grows by fHairSpeed on each Update and is passed to the current hair animation, so
        /// fHairSpeed scales how fast the hair animates.
        /// </summary>
        public float fHairCounter = 0;
        public float fHairSpeed = 1;
        public int iPulseCounter = 0;

        public GlowParameters xLargeGlowParams;
        public GlowParameters xSmallGlowParams;

        /// <summary>
        /// Must hold an entry for iCurrentHairAnimation, or the dictionary indexer throws in both
        /// PreRender and Update.
        /// </summary>
        public Dictionary<ushort, Animation> dixHairAnimations = new Dictionary<ushort, Animation>();
        public ushort iCurrentHairAnimation = 0;
        /// <summary>
        /// Vector4 form of lcolCurrentPalette, sent as the ReplacementPalette shader parameter;
        /// SetCurrentPalette keeps the two in step.
        /// </summary>
        public Vector4[] acolPalette;

        /// <summary>
        /// Preset palettes for LerpToPalette or SetCurrentPalette, each with seven entries like
        /// lcolDefaultPalette.
        /// </summary>
        public static List<Color> WhitePalette = new List<Color> { Color.White, Color.White, Color.White, Color.White, Color.White, Color.White, Color.White };
        public static List<Color> GoldenPalette = new List<Color> { new Color(150, 90, 20), new Color(190, 130, 30), new Color(215, 160, 45), new Color(235, 185, 60), new Color(245, 210, 80), new Color(250, 230, 110), new Color(255, 250, 210) };

        public List<Color> lcolDefaultPalette = new List<Color> { new Color(39, 119, 190), new Color(58, 165, 221), new Color(70, 178, 231), new Color(82, 190, 240), new Color(82, 215, 239), new Color(82, 240, 238), new Color(220, 254, 250) };
        public List<Color> lcolCurrentPalette;
        public bool bBlockCleanup;

        /// <summary>
        /// Lerp state: a non-null lcolLerpTo means a blend is running, and Update advances
        /// iLerpCounter toward iLerpFrames.
        /// </summary>
        private List<Color> lcolLerpFrom;
        private List<Color> lcolLerpTo;
        private int iLerpFrames;
        private int iLerpCounter;

        public GoddessRenderComponent(IEntity p_xOwnerObject) : base(p_xOwnerObject)
        {
            SetCurrentPalette(lcolDefaultPalette);
        }

        /// <summary>
        /// Takes over the owner, animations and placement of an existing animated component.
        /// </summary>
        public GoddessRenderComponent(AnimatedRenderComponent xFrom) : this(xFrom.xOwnerObject)
        {
            // Plain field assignments, so the animation dictionary and the other reference-type
            // values are shared with xFrom rather than copied; the chained constructor has already
            // set the default palette.
            dixAnimations = xFrom.dixAnimations;
            iActiveAnimation = xFrom.iActiveAnimation;
            xTransform = xFrom.xTransform;
            fVirtualHeight = xFrom.fVirtualHeight;
            v2OffsetRenderPos = xFrom.v2OffsetRenderPos;
            v2Scale = xFrom.v2Scale;
            fRotation = xFrom.fRotation;
            enSpriteEffect = xFrom.enSpriteEffect;
            cColor = xFrom.cColor;
            fAlpha = xFrom.fAlpha;
        }

        /// <summary>
        /// Uses the palette at once (a copy, so later changes to the list don't carry over).
        /// </summary>
        public void SetCurrentPalette(List<Color> lcolPalette)
        {
            // Clearing the lerp target here means a direct palette set cancels any blend that is
            // still running.
            lcolLerpTo = null;
            lcolCurrentPalette = new List<Color>(lcolPalette);
            acolPalette = lcolCurrentPalette.ConvertAll(c => c.ToVector4()).ToArray();
        }

        /// <summary>
        /// Blends from the current palette to lcolTarget over iFrames updates (0 switches at once).
        /// </summary>
        public void LerpToPalette(List<Color> lcolTarget, int iFrames)
        {
            if (iFrames <= 0)
            {
                SetCurrentPalette(lcolTarget);
                return;
            }
            // Both ends are copied, so changes to the caller's list or to the current palette
            // during the blend do not shift its endpoints.
            lcolLerpFrom = new List<Color>(lcolCurrentPalette);
            lcolLerpTo = new List<Color>(lcolTarget);
            iLerpFrames = iFrames;
            iLerpCounter = 0;
        }

        public void ReturnToDefaultPalette(int iFrames = 0)
        {
            LerpToPalette(lcolDefaultPalette, iFrames);
        }

        /// <summary>
        /// Returns the cached target when the name is already known, so the size and usage
        /// arguments only matter the first time a name is seen.
        /// </summary>
        public RenderTarget2D GetOrCreateRenderTarget(string sIdentifier, int iSizeX = 640, int iSizeY = 360, bool bPreserveContents = false)
        {
            // An empty identifier creates nothing and returns null.
            if (sIdentifier == "") { return null; }

            if (dsrt2d.ContainsKey(sIdentifier)) { return dsrt2d[sIdentifier]; }

            RenderTarget2D xReturn = new RenderTarget2D(Program.game.GraphicsDevice, iSizeX, iSizeY, false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8, 0, bPreserveContents ? RenderTargetUsage.PreserveContents : RenderTargetUsage.DiscardContents);

            dsrt2d[sIdentifier] = xReturn;

            return xReturn;
        }

        public void PreRender(SpriteBatch spriteBatch, GraphicsDevice graphics)
        {
            // These first calls fix the sizes: 260x260 for the body layers and 100x100 for the
            // hair, so the later calls that pass 640x360 get these same targets back.
            RenderTarget2D xBase = GetOrCreateRenderTarget("ElmevoBase", 260, 260);
            RenderTarget2D xGlow_Mask = GetOrCreateRenderTarget("ElmevoGlow_Mask", 260, 260);
            RenderTarget2D xGlow = GetOrCreateRenderTarget("ElmevoGlow", 260, 260);
            RenderTarget2D xGlow2_Mask = GetOrCreateRenderTarget("ElmevoGlow2_Mask", 260, 260);
            RenderTarget2D xGlow2 = GetOrCreateRenderTarget("ElmevoGlow2", 260, 260);
            RenderTarget2D xOnTop = GetOrCreateRenderTarget("ElmevoOnTop", 260, 260);
            RenderTarget2D xHair = GetOrCreateRenderTarget("ElmevosHair", 100, 100);
            RenderTarget2D xComposite = GetOrCreateRenderTarget("ElmevoComposite", 260, 260);

            // ------- remderibg
            graphics.SetRenderTarget(GetOrCreateRenderTarget("ElmevoBase", 640, 360));
            graphics.Clear(Color.Transparent);
            spriteBatch.Begin(SpriteSortMode.Immediate, null, SamplerState.PointClamp, null, null);
            // Copies the raw current frame of the active body animation; the mask passes below
            // read this copy.
            spriteBatch.Draw(dixAnimations[iActiveAnimation].txTexture, Vector2.Zero, dixAnimations[iActiveAnimation].recCurrentFrame, Color.White);
            spriteBatch.End();

            graphics.SetRenderTarget(GetOrCreateRenderTarget("ElmevosHair", 640, 360));
            graphics.Clear(Color.Transparent);
            spriteBatch.Begin(SpriteSortMode.Immediate, null, SamplerState.PointClamp, null, null);
            spriteBatch.Draw(dixHairAnimations[iCurrentHairAnimation].txTexture, Vector2.Zero, dixHairAnimations[iCurrentHairAnimation].recCurrentFrame, Color.White);
            spriteBatch.End();

            graphics.SetRenderTarget(GetOrCreateRenderTarget("ElmevoGlow_Mask", 640, 360));
            graphics.Clear(Color.Transparent);
            // DiscardOrKeepSpecificColor is one shared effect, so its colour and keep flag are set
            // again before each pass that uses it; here only pixels of one exact colour in the raw
            // frame survive, forming the large glow mask.
            CAS.GetShader("DiscardOrKeepSpecificColor").Parameters["ColorToKeepOrDiscard"].SetValue(new Color(85, 240, 238).ToVector4());
            CAS.GetShader("DiscardOrKeepSpecificColor").Parameters["KeepColor"].SetValue(true);
            spriteBatch.Begin(SpriteSortMode.Immediate, null, SamplerState.PointClamp, null, null, CAS.GetShader("DiscardOrKeepSpecificColor"));
            spriteBatch.Draw(GetOrCreateRenderTarget("ElmevoBase", 640, 360), new Vector2(0, 0), null, Color.White * (1f), 0f, new Vector2(0, 0), 1f, SpriteEffects.None, 0f);
            spriteBatch.End();

            graphics.SetRenderTarget(GetOrCreateRenderTarget("ElmevoGlow", 640, 360));
            graphics.Clear(Color.Transparent);
            // The Glow shader is also shared by both glow passes, so the large glow settings must
            // be written just before this pass.
            xLargeGlowParams.SetEffectParameters(CAS.GetShader("Glow"));
            spriteBatch.Begin(SpriteSortMode.Immediate, null, SamplerState.PointClamp, null, null);
            Program.game._RenderMaster_BeginStencil_CustomPartA();
            // Between the two stencil calls, the raw body frame is drawn first, and the mask is
            // then drawn through the Glow shader, both around the same (100, 146) point.
            spriteBatch.Draw(GetOrCreateRenderTarget("ElmevoBase", 640, 360), new Vector2(100, 146), null, Color.White * (1f), 0f, new Vector2(100, 146), 1f, SpriteEffects.None, 0f);
            Program.game._RenderMaster_BeginStencil_CustomPartB(CAS.GetShader("Glow"));
            spriteBatch.Draw(GetOrCreateRenderTarget("ElmevoGlow_Mask", 640, 360), new Vector2(100, 146), null, Color.White * (1f), 0f, new Vector2(100, 146), 1f, SpriteEffects.None, 0f);
            Program.game._RenderMaster_EndStencil();
            spriteBatch.End();

            graphics.SetRenderTarget(GetOrCreateRenderTarget("ElmevoGlow2_Mask", 640, 360));
            graphics.Clear(Color.Transparent);
            // Second mask from a different single colour, feeding the small glow pass below.
            CAS.GetShader("DiscardOrKeepSpecificColor").Parameters["ColorToKeepOrDiscard"].SetValue(new Color(89, 240, 238).ToVector4());
            CAS.GetShader("DiscardOrKeepSpecificColor").Parameters["KeepColor"].SetValue(true);
            spriteBatch.Begin(SpriteSortMode.Immediate, null, SamplerState.PointClamp, null, null, CAS.GetShader("DiscardOrKeepSpecificColor"));
            spriteBatch.Draw(GetOrCreateRenderTarget("ElmevoBase", 640, 360), new Vector2(0, 0), null, Color.White * (1f), 0f, new Vector2(0, 0), 1f, SpriteEffects.None, 0f);
            spriteBatch.End();

            graphics.SetRenderTarget(GetOrCreateRenderTarget("ElmevoGlow2", 640, 360));
            graphics.Clear(Color.Transparent);
            xSmallGlowParams.SetEffectParameters(CAS.GetShader("Glow"));
            spriteBatch.Begin(SpriteSortMode.Immediate, null, SamplerState.PointClamp, null, null);
            Program.game._RenderMaster_BeginStencil_CustomPartA();
            spriteBatch.Draw(GetOrCreateRenderTarget("ElmevoBase", 640, 360), new Vector2(100, 146), null, Color.White * (1f), 0f, new Vector2(100, 146), 1f, SpriteEffects.None, 0f);
            Program.game._RenderMaster_BeginStencil_CustomPartB(CAS.GetShader("Glow"));
            spriteBatch.Draw(GetOrCreateRenderTarget("ElmevoGlow2_Mask", 640, 360), new Vector2(100, 146), null, Color.White * (1f), 0f, new Vector2(100, 146), 1f, SpriteEffects.None, 0f);
            Program.game._RenderMaster_EndStencil();
            spriteBatch.End();

            // ElmevoBase is overwritten here with the palette-swapped pulse body. That is only
            // safe because every earlier pass that reads the raw frame has already run.
            graphics.SetRenderTarget(GetOrCreateRenderTarget("ElmevoBase", 640, 360));
            graphics.Clear(Color.Transparent);
            CAS.GetShader("ColorReplace_ElmevoVer").Parameters["ReplacementPalette"].SetValue(acolPalette);
            spriteBatch.Begin(SpriteSortMode.Immediate, null, SamplerState.PointClamp, null, null, CAS.GetShader("ColorReplace_ElmevoVer"));
            // Frame column is (iPulseCounter / 4 % 6) * 48, so each frame holds for 4 updates and
            // six frames loop every 24: counter 9 gives 2 and x = 96, counter 27 gives 0 and x =
            // 0.
            spriteBatch.Draw(CAS.RegionContent.Load<Texture2D>("Elmevo/DownNoPulse"), new Vector2(100, 146), new Rectangle((iPulseCounter / 4 % 6) * 48, 0, 48, 92), Color.White * (1f), 0f, new Vector2(24, 77), 1f, SpriteEffects.None, 0f);
            spriteBatch.End();

            graphics.SetRenderTarget(GetOrCreateRenderTarget("ElmevoOnTop", 640, 360));
            graphics.Clear(Color.Transparent);
            // Cuts one palette colour out of the recoloured body so it can be drawn again above
            // the glows.
            CAS.GetShader("DiscardOrKeepSpecificColor").Parameters["ColorToKeepOrDiscard"].SetValue(Color.FromNonPremultiplied(58, 165, 221, 255).ToVector4());
            CAS.GetShader("DiscardOrKeepSpecificColor").Parameters["KeepColor"].SetValue(true);
            spriteBatch.Begin(SpriteSortMode.Immediate, null, SamplerState.PointClamp, null, null, CAS.GetShader("DiscardOrKeepSpecificColor"));
            spriteBatch.Draw(GetOrCreateRenderTarget("ElmevoBase", 640, 360), new Vector2(0, 0), null, Color.White * (1f), 0f, new Vector2(0, 0), 1f, SpriteEffects.None, 0f);
            spriteBatch.End();

            graphics.SetRenderTarget(GetOrCreateRenderTarget("ElmevoComposite", 640, 360));
            graphics.Clear(Color.Transparent);
            bool bUseStencil = true;

            // The hair is drawn through ColorReplace_ElmevoVer, which still holds the acolPalette
            // set for the body pass, so hair and body share the same palette.
            spriteBatch.Begin(SpriteSortMode.Immediate, null, SamplerState.PointClamp, null, null, CAS.GetShader("ColorReplace_ElmevoVer"));
            spriteBatch.Draw(GetOrCreateRenderTarget("ElmevosHair", 640, 360), new Vector2(100, 79), null, Color.White, 0f, new Vector2(28, 52), 1f, SpriteEffects.None, 0f);
            spriteBatch.End();

            spriteBatch.Begin(SpriteSortMode.Immediate, null, SamplerState.PointClamp, null, null);
            
            if (bUseStencil)
            {
                spriteBatch.Draw(GetOrCreateRenderTarget("ElmevoBase", 640, 360), Vector2.Zero, null, Color.White);

                // Glow parameters built on the recoloured body target are set before the hair is
                // drawn between the stencil calls, and the body is drawn again through the
                // inverted stencil stage.
                GlowParameters xParams = new GlowParameters(new Color(220, 254, 250, 255), GetOrCreateRenderTarget("ElmevoBase", 640, 360), 1f, 1, new float[] { 1f, 0.5f, 0.25f });
                xParams.SetEffectParameters(CAS.GetShader("Glow"));
                Program.game._RenderMaster_BeginStencil_CustomPartA();
                spriteBatch.Draw(GetOrCreateRenderTarget("ElmevosHair", 640, 360), new Vector2(100, 79), null, Color.White, 0f, new Vector2(28, 52), 1f, SpriteEffects.None, 0f);
                Program.game._RenderMaster_BeginStencil_CustomPartB_Inverted(CAS.GetShader("Glow"));
            }

            spriteBatch.Draw(GetOrCreateRenderTarget("ElmevoBase", 640, 360), Vector2.Zero, null, Color.White);

            if (bUseStencil)
            {
                Program.game._RenderMaster_EndStencil();
            }


            // Later draws land on top, so the order is hair, body, large glow, small glow, then
            // the on-top colour layer.
            spriteBatch.Draw(GetOrCreateRenderTarget("ElmevoGlow", 640, 360), Vector2.Zero, null, Color.White);
            spriteBatch.Draw(GetOrCreateRenderTarget("ElmevoGlow2", 640, 360), Vector2.Zero, null, Color.White);
            spriteBatch.Draw(GetOrCreateRenderTarget("ElmevoOnTop", 640, 360), Vector2.Zero, null, Color.White);

            spriteBatch.End();
        }

        public override void Render(SpriteBatch spriteBatch)
        {
        }

        /// <summary>
        /// Object was updated.
        /// </summary>
        public override void Update()
        {
            base.Update();
            // SetCurrentPalette below clears lcolLerpTo, so the target is held in a local and put
            // back while frames remain.
            if (lcolLerpTo != null)
            {
                iLerpCounter++;
                // With iFrames 4, progress runs 0.25, 0.5, 0.75, 1.0; at counter 4 the target is
                // not put back and the blend stops on the exact target colours.
                float fProgress = (float)iLerpCounter / iLerpFrames;
                List<Color> lcolTarget = lcolLerpTo;
                List<Color> lcolStep = new List<Color>();
                for (int i = 0; i < lcolTarget.Count; i++)
                    lcolStep.Add(Color.Lerp(i < lcolLerpFrom.Count ? lcolLerpFrom[i] : lcolTarget[i], lcolTarget[i], fProgress));
                SetCurrentPalette(lcolStep);
                if (iLerpCounter < iLerpFrames)
                    lcolLerpTo = lcolTarget;
            }
            iPulseCounter++;
            fHairCounter += fHairSpeed;

            // Receives the running counter rather than a per-frame step.
            dixHairAnimations[iCurrentHairAnimation].Update(fHairCounter);
        }
    }
}
