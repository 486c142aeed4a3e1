/*
 * Freezes another render component into an offscreen render target and draws that snapshot every
 * frame through a stack of shader passes. A constructor copies placement from the source (a static
 * texture or one animated frame), sizes the target and queues itself for prerendering. PreRender
 * then draws the source into the target once and removes itself from the queue. Render draws the
 * target with desaturation and contrast, then a tinted colour pass, then a gleam sweep and an
 * inner glow with an early colour flash when the counter and glow settings allow. AnimationChanged
 * and CleanUp keep the target and the queue in step with the source.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
	public class FreezeRenderComponent : RenderComponent, IPreRenderable
	{
        /// <summary>
        /// When null, Render stops after the gleam pass and skips both the inner glow and the
        /// colour flash.
        /// </summary>
        public GlowParameters xGlowParams;
		/// <summary>
		/// Holds the snapshot. The constructors create it, AnimationChanged may replace it and
		/// CleanUp disposes it and sets it to null; Render draws nothing while it is null or
		/// disposed.
		/// </summary>
		public RenderTarget2D rt2d;
        /// <summary>
        /// The source's active animation index, recorded in PreRender; AnimationChanged compares
        /// against it to decide whether to switch animation.
        /// </summary>
        public ushort iPrerenderedAnimation;
        public Rectangle recPrerenderedFrame;
        /// <summary>
        /// Passed as the discardAlpha parameter of the DiscardAlphaLessThan effect used while
        /// prerendering.
        /// </summary>
        public float fDiscardAlphaLessThan = 0.95f;

        /// <summary>
        /// Set only by the animated constructor; when it is non-null, PreRender and
        /// GetSourceRendercomponent use the animated path.
        /// </summary>
        public AnimatedRenderComponent xARC;
        public StaticRenderComponent rcStatic;
        /// <summary>
        /// Filled from the source in PreRender and used as the draw origin both there and in
        /// Render.
        /// </summary>
        private Vector2 v2Offset;

        public Animation xAnim;
        /// <summary>
        /// iGleamCounter is read only in Render: values 0 to 3 flash cyan and 4 to 7 flash white
        /// (only with glow params), and values above 12 drive the gleam.
        /// </summary>
        public int iFrameToFreeze, iGleamCounter;
        /// <summary>Speed of the gleam's sweep; below 1 it crosses more slowly.</summary>
        public float fGleamTimeMultiplier = 1f;

        /// <summary>
        /// Snapshots a whole static texture: the target matches the texture's size, and the
        /// placement values are copied from the source.
        /// </summary>
        public FreezeRenderComponent(Vector2 v2Pos, StaticRenderComponent xRC)
		{
            this.rcStatic = xRC;

            this.xTransform = new TransformComponent(v2Pos);
            this.v2OffsetRenderPos = xRC.v2OffsetRenderPos;
            this.fVirtualHeight = xRC.fVirtualHeight;
            this.fRotation = xRC.fRotation;
            this.fScale = xRC.fScale;

            rt2d = new RenderTarget2D(Program.game.GraphicsDevice, xRC.txTexture.Width, xRC.txTexture.Height, false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);

            // The queued PreRender fills the target; until then Render draws the empty target.
            Program.game.xRenderMaster.AddToPrerenderQueue(this);
		}
	
		/// <summary>
		/// Snapshots one frame of the source's animation as it is at construction; the target is
		/// one animation cell in size.
		/// </summary>
		public FreezeRenderComponent(Vector2 v2Pos, AnimatedRenderComponent xARC, int iFreezeFrame)
		{
            this.xTransform = new TransformComponent(v2Pos);
            this.xAnim = xARC.GetCurrentAnimation();
            this.iFrameToFreeze = iFreezeFrame;
            this.v2OffsetRenderPos = xARC.v2OffsetRenderPos;
            this.fVirtualHeight = xARC.fVirtualHeight;
            this.fRotation = xARC.fRotation;
            this.fScale = xARC.fScale;

            this.xARC = xARC;

            rt2d = new RenderTarget2D(Program.game.GraphicsDevice, xAnim.iCellWidth, xAnim.iCellHeight, false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);

            Program.game.xRenderMaster.AddToPrerenderQueue(this);
        }

        /// <summary>
        /// Returns the animated source when there is one, otherwise the static source.
        /// </summary>
        public RenderComponent GetSourceRendercomponent()
        {
            if (xARC != null)
                return xARC;

            return rcStatic;
        }

        /// <summary>
        /// Dereferences xARC, so it must only be called on a component built from an animated
        /// source. If the active animation differs from the prerendered one, it adopts the new
        /// animation and replaces the target when the size differs; in every case it freezes the
        /// animation's current frame and requeues for prerendering.
        /// </summary>
        public void AnimationChanged()
        {
            if (xARC.iActiveAnimation != iPrerenderedAnimation)
            {
                xAnim = xARC.GetCurrentAnimation();

                if (rt2d.Width != xAnim.iCellRenderWidth || rt2d.Height != xAnim.iCellRenderHeight)
                {
                    rt2d.Dispose();

                    rt2d = new RenderTarget2D(Program.game.GraphicsDevice, xAnim.iCellWidth, xAnim.iCellHeight, false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);
                }
            }
            // Runs even when the animation index is unchanged, so the frozen frame moves to
            // whatever frame the animation is showing now.
            iFrameToFreeze = xAnim.iRenderedFrame;

            Program.game.xRenderMaster.AddToPrerenderQueue(this);
        }
        
		/// <summary>
		/// Draws the source into rt2d once and then leaves the prerender queue, so a later redraw
		/// needs another AddToPrerenderQueue.
		/// </summary>
		public void PreRender(SpriteBatch spriteBatch, GraphicsDevice graphics)
		{
			graphics.SetRenderTarget(rt2d);
			// Clearing to transparent keeps the previous snapshot from showing through.
			graphics.Clear(Color.Transparent);

            Rectangle recFrame = Rectangle.Empty;
            // With neither source set, the draw uses txNoTex and an empty source rectangle.
            Texture2D txToRender = RenderMaster.txNoTex;
            SpriteEffects enSpriteEffects = SpriteEffects.None;

            if (xARC != null)
            {
                int iCol = iFrameToFreeze % xAnim.iFramesPerRow;
                int iRow = iFrameToFreeze / xAnim.iFramesPerRow;
                // Recording the index here is what lets AnimationChanged detect a later switch.
                iPrerenderedAnimation = xARC.iActiveAnimation;
                txToRender = xAnim.txTexture;
                v2Offset = xAnim.v2PositionOffset;
                // The source rectangle is the animation's current frame rectangle.
                recFrame = xAnim.recCurrentFrame;
                enSpriteEffects = xAnim.enSpriteEffect;
            }
            else if (rcStatic != null)
            {
                // A static source is drawn whole.
                recFrame = new Rectangle(0, 0, rcStatic.txTexture.Width, rcStatic.txTexture.Height);
                txToRender = rcStatic.txTexture;
                v2Offset = rcStatic.v2Offset;
                enSpriteEffects = rcStatic.enSpriteEffect;
            }
			
			SpriteEffectWrapper xDiscardEffect = Program.game.dsxEffects["DiscardAlphaLessThan"];
			xDiscardEffect.xEffect.Parameters["discardAlpha"].SetValue(fDiscardAlphaLessThan);
			
			// Alpha blending and point clamping are applied together with the discard effect.
			spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null, xDiscardEffect.xEffect);


                // The position equals the origin, so with no rotation and a scale of 1 the frame's
                // top-left lands at (0,0). For example, an offset of (16,24) puts origin (16,24)
                // at (16,24). Rotation and scale are applied here and again when Render draws the
                // target.
                spriteBatch.Draw(txToRender,
                                 v2Offset,
                                 recFrame,
                                 cColor * fAlpha,
                                 fRotation,
                                 v2Offset,
                                 fScale,
                                 enSpriteEffects,
                                 0f);


			spriteBatch.End();

            // Removing itself after one draw means each enqueue produces exactly one snapshot.
            Program.game.xRenderMaster.RemoveFromPrerenderQueue(this);
		}

		/// <summary>
		/// Expects the caller's SpriteBatch to be begun on entry; it ends that batch to switch
		/// effects and begins a default batch again before returning.
		/// </summary>
		public override void Render(SpriteBatch spriteBatch)
		{
            if (rt2d == null || rt2d.IsDisposed)
                return;

            Effect xEffect;

            bool bActAsFilter = false;
            if (bActAsFilter)
            {
                xEffect = Program.game.dsxEffects["DesaturateContrastB"].xEffect;
                xEffect.Parameters["Contrast"].SetValue(2f);
            }
            else
            {
                xEffect = Program.game.dsxEffects["DesaturateContrast"].xEffect;
                xEffect.Parameters["Contrast"].SetValue(1.5f);
            }

            // Desaturation is fixed at 1 whichever effect was chosen.
            xEffect.Parameters["Desaturation"].SetValue(1f);

            // An effect can only be applied at Begin, so the caller's batch is ended here.
            spriteBatch.End();
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null, xEffect);
            
                // Screen position is the world position plus the render offset minus the camera's
                // top-left, passed through Utility.Vector2_ToInts.
                spriteBatch.Draw(rt2d,
                                 Utility.Vector2_ToInts(xTransform.v2Pos + v2OffsetRenderPos - xCamera.v2TopLeft),
                                 null,
                                 Color.White,
                                 fRotation,
                                 v2Offset,
                                 fScale,
                                 SpriteEffects.None,
                                 0f);

            spriteBatch.End();

            // The second pass draws the same snapshot with RenderAsColor tinted (150,250,255) at
            // 0.8 alpha over the desaturated pass.
            xEffect = Program.game.dsxEffects["RenderAsColor"].xEffect;
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null, xEffect);

                    spriteBatch.Draw(rt2d,
                                     Utility.Vector2_ToInts(xTransform.v2Pos + v2OffsetRenderPos - xCamera.v2TopLeft),
                                     null,
                                     new Color(150,250,255)*0.8f,
                                     fRotation,
                                     v2Offset,
                                     fScale,
                                     SpriteEffects.None,
                                     0f);

            spriteBatch.End();

            int iGleamStart = 12;
            if (iGleamCounter > iGleamStart)
            {
                xEffect = Program.game.dsxEffects["ShaderGleamV2"].xEffect;
                float fAnimLength = 24f, fGleamWidth = 0.3f;
                // Progress starts at -0.6 and rises 1.6 over 24 counts, scaled by
                // fGleamTimeMultiplier. With a multiplier of 1, counter 13 gives about -0.53 and
                // counter 36 gives 1.0; with a multiplier of 0.5 it takes 48 counts to reach 1.0.
                float fProgress = -(fGleamWidth * 2f) + (iGleamCounter - iGleamStart) * fGleamTimeMultiplier / fAnimLength * (1f + fGleamWidth * 2f);
                xEffect.Parameters["foo"].SetValue(fProgress);
                xEffect.Parameters["gleamWidth"].SetValue(fGleamWidth);

                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null, xEffect);

                    spriteBatch.Draw(rt2d,
                                     Utility.Vector2_ToInts(xTransform.v2Pos + v2OffsetRenderPos - xCamera.v2TopLeft),
                                     null,
                                     Color.White,
                                     fRotation,
                                     v2Offset,
                                     fScale,
                                     SpriteEffects.None,
                                     0f);

                spriteBatch.End();
            }

            // Without glow params the batch is restored and the method ends here.
            if (xGlowParams == null)
            {
                //Reset the spriteBatch to default state
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);
                return;
            }

            // The glow effect takes its sample offsets, intensity and colour from xGlowParams.
            SpriteEffectWrapper xGlow = Program.game.dsxEffects["InsideGlow"];
            xGlow.xEffect.Parameters["SampleOffsets"].SetValue(xGlowParams.av2SampleOffsets);
            xGlow.xEffect.Parameters["Intensity"].SetValue(xGlowParams.fIntensity);
            xGlow.xEffect.Parameters["LolCol"].SetValue(xGlowParams.cGlowCol.ToVector4());

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null, xGlow.xEffect);
            spriteBatch.Draw(rt2d,
                             Utility.Vector2_ToInts(xTransform.v2Pos + v2OffsetRenderPos - xCamera.v2TopLeft),
                             null,
                             Color.Red,
                             fRotation,
                             v2Offset,
                             fScale,
                             SpriteEffects.None,
                             0f);

            spriteBatch.End();


            // The colour flash needs glow params: counter 0 to 3 draws solid (49,190,204), 4 to 7
            // draws solid white, and 8 or more draws nothing.
            if (iGleamCounter < 4)
            {
                xEffect = Program.game.dsxEffects["RenderAsColor"].xEffect;
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null, xEffect);
                spriteBatch.Draw(rt2d,
                                Utility.Vector2_ToInts(xTransform.v2Pos + v2OffsetRenderPos - xCamera.v2TopLeft),
                                null,
                                new Color(49, 190, 204) * 1f,
                                fRotation,
                                v2Offset,
                                fScale,
                                SpriteEffects.None,
                                0f);
                spriteBatch.End();
            }
            else if (iGleamCounter < 8)
            {
                xEffect = Program.game.dsxEffects["RenderAsColor"].xEffect;
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null, xEffect);
                spriteBatch.Draw(rt2d,
                                Utility.Vector2_ToInts(xTransform.v2Pos + v2OffsetRenderPos - xCamera.v2TopLeft),
                                null,
                                Color.White * 1f,
                                fRotation,
                                v2Offset,
                                fScale,
                                SpriteEffects.None,
                                0f);
                spriteBatch.End();
            }

            //Reset the spriteBatch to default state
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);

            if (v2Scale != new Vector2(1f, 1f))
            {
                fRotation = fRotation;
            }
        }

        /// <summary>
        /// Leaves the queue first so PreRender never draws into a disposed target. Setting the
        /// field to null makes Render return early and makes a repeated call skip Dispose.
        /// </summary>
        public void CleanUp()
        {
            Program.game.xRenderMaster.RemoveFromPrerenderQueue(this);

            if (rt2d != null)
                rt2d.Dispose();
            rt2d = null;
        }
	}
}
