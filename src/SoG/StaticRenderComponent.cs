/*
 * Draws a fixed texture, or a fixed source rectangle of one, at a transform's position, shifted by
 * the camera and a parallax factor. Each class has three entry points: Render for the normal pass,
 * ReflectionRender for a vertically flipped copy, and SnatchRender, which captures the sprite into
 * a new render target held by a SnatchRenderComponent. Every call first picks the texture into
 * txToUse. That is the base texture, replaced in Render by the twilight texture while twilight
 * renders, and then by any entry in dentxAlternateTextures keyed by the current playfield pass.
 * With an effect wrapper set, the caller's open batch is ended, float shader parameters are pushed
 * to the effect, the sprite is drawn in its own batch, and a plain batch is begun again so the
 * caller can keep drawing and end it.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace SoG
{
    /// <summary>
    /// Whole-texture sprite. Unlike the part variant, it honours a twilight texture, runs
    /// delRenderBefore and reports its bounds.
    /// </summary>
    public class StaticRenderComponent : RenderComponent
    {
        /// <summary>
        /// When the current pass has an entry here, it wins over txTexture, and in Render also over
        /// txTwilightRender, because it is checked last. txTexture, declared on the same line, is
        /// the base texture. It sizes snatch targets and gives the height used to mirror the
        /// reflection pivot.
        /// </summary>
        public Dictionary<RenderMaster.PlayfieldRenderPass, Texture2D> dentxAlternateTextures = new Dictionary<RenderMaster.PlayfieldRenderPass, Texture2D>();        public Texture2D txTexture;
        public string sTextureAsset;
        /// <summary>
        /// Rewritten at the start of every render call, so its value between calls means nothing.
        /// </summary>
        protected Texture2D txToUse;                                      /* Texture to use for rendering on this passthrough */
        /// <summary>
        /// Replaces txTexture in Render during twilight rendering. GetBounds also uses it for size
        /// when txTexture is the force-render null texture.
        /// </summary>
        public Texture2D txTwilightRender;
        /// <summary>
        /// Pivot in texture pixels. Rotation and scale turn around it, it is subtracted from the
        /// draw position, and a zero value disables ReflectionRender.
        /// </summary>
        public Vector2 v2Offset;

        #region Constructors

        public StaticRenderComponent()
        {
            // Leaves txTexture and xTransform unset; both must be assigned before any render or
            // GetBounds call.
            this.enType = RenderComponent.ComponentType.StaticRenderComponent;
        }

        public StaticRenderComponent(Texture2D p_txTextre)
        {
            // No pivot is set here, so v2Offset stays zero: the sprite hangs from its top-left
            // corner and ReflectionRender returns early.
            this.txTexture = p_txTextre;
            this.enType = RenderComponent.ComponentType.StaticRenderComponent;
        }

        public StaticRenderComponent(Texture2D p_txTextre, TransformComponent p_xMountTransform)
        {
            this.txTexture = p_txTextre;
            this.enType = RenderComponent.ComponentType.StaticRenderComponent;
            this.xTransform = p_xMountTransform;
            // Centres the pivot: a 32x48 texture has Bounds.Center (16,24), so the sprite is drawn
            // centred on the transform position.
            this.v2Offset = Utility.PointToVector2(p_txTextre.Bounds.Center);
        }
        #endregion //Constructors

        #region Class Methods

        /// <summary>
        /// Draws the sprite unscaled into a fresh render target of the base texture's size. The
        /// previous render target is not restored here, so the device is left bound to the snatch
        /// target.
        /// </summary>
        public override void SnatchRender(SnatchRenderComponent snatch, GraphicsDevice Device, SpriteBatch spriteBatch)
        {
            int iTexWid = this.txTexture.Width;
            int iTexHei = this.txTexture.Height;

            snatch.rt2dRenderTarget = new RenderTarget2D(
                    Device,
                    iTexWid,
                    iTexHei,
                    false,
                    SurfaceFormat.Color,
                    DepthFormat.Depth24);
            Device.SetRenderTarget(snatch.rt2dRenderTarget);

            // Clearing to transparent keeps pixels outside the sprite see-through when the
            // captured target is drawn later.
            Device.Clear(Microsoft.Xna.Framework.Color.Transparent);
            // A batch of its own with no camera offset, since this draws into the new target
            // rather than the playfield.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);
            // The twilight texture is not considered when snatching; only the per-pass alternate
            // can replace the base texture.
            this.txToUse = this.txTexture;
            if (this.dentxAlternateTextures.ContainsKey(RenderMaster.enCurrentPass))
            {
                txToUse = this.dentxAlternateTextures[RenderMaster.enCurrentPass];
            }
            if (this.xEffectWrapper == null)
            {
                // Position and origin are both v2Offset, so an unrotated sprite's top-left lands
                // at (0,0): pivot (16,24) drawn at (16,24) shifts the texture by its own pivot.
                // Rotation then turns around that point inside the target.
                spriteBatch.Draw(this.txToUse, v2Offset, null, this.cColor * this.fAlpha, this.fRotation, v2Offset, 1.0f, enSpriteEffect, 0.0f);
            }
            else
            {
                // A SpriteBatch's effect is fixed at Begin, so the plain batch is closed and the
                // sprite gets its own effect batch.
                spriteBatch.End();
                foreach (var item in dsfFloatShaderParameters)
                {
                    this.xEffectWrapper.xEffect.Parameters[item.Key].SetValue(item.Value);
                }

                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null, this.xEffectWrapper.xEffect);
                spriteBatch.Draw(this.txToUse, v2Offset, null, this.cColor * this.fAlpha, this.fRotation, v2Offset, 1.0f, enSpriteEffect, 0.0f);
                spriteBatch.End();
                // Reopened only so the End below has a batch to close.
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);
            }

            spriteBatch.End();
            // Scale is not applied during capture; it is handed to the snatch component to apply
            // when drawing the target.
            snatch.v2Scale = this.v2Scale;

            snatch.v2Offset = this.v2Offset;
            // Virtual height is only ever raised here, never lowered.
            if (snatch.fVirtualHeight < this.fVirtualHeight)
            {
                snatch.fVirtualHeight = this.fVirtualHeight;
            }
            // Set last, after the target is filled and every value has been copied.
            snatch.bSnatchedSuccessful = true;
        }

        public override void Render(SpriteBatch spriteBatch)
        {
            // The null texture is a sentinel for drawing nothing. In that case delRenderBefore is
            // skipped too.
            if (this.txTexture == RenderMaster.txNullTex) { return; }

            if (this.delRenderBefore != null)
            {
                // Runs inside the caller's open batch before this sprite is drawn, so anything it
                // draws sits underneath in deferred order.
                this.delRenderBefore(spriteBatch);
            }

            this.txToUse = this.txTexture;

            if (RenderMaster.NowRenderingTwilight && this.txTwilightRender != null)
            {
                this.txToUse = this.txTwilightRender;
            }

            if (this.dentxAlternateTextures.ContainsKey(RenderMaster.enCurrentPass))
            {
                this.txToUse = this.dentxAlternateTextures[RenderMaster.enCurrentPass];
            }

            if (this.xEffectWrapper == null)
            {
                // Screen position is the integer world position plus render offset, minus the
                // camera's top-left scaled by parallax. For example, position (100,50) with camera
                // (40,10) and parallax (0.5,0.5) gives (100,50) − (20,5) = (80,45), so a factor
                // below 1 makes the sprite trail the camera.
                spriteBatch.Draw(this.txToUse, Utility.Vector2_ToInts(this.xTransform.v2Pos + this.v2OffsetRenderPos) - Utility.Vector2_ToInts(xCamera.v2TopLeft * v2ParallaxFactor), null, this.cColor * this.fAlpha,
                    this.fRotation, 
                    this.v2Offset, 
                    this.v2Scale, this.enSpriteEffect, 0.0f);
            }
            else
            {
                // The effect must be set at Begin, so the caller's batch is closed first.
                spriteBatch.End();
                foreach (var item in dsfFloatShaderParameters)
                {
                    this.xEffectWrapper.xEffect.Parameters[item.Key].SetValue(item.Value);
                }

                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null, this.xEffectWrapper.xEffect);
                spriteBatch.Draw(this.txToUse, Utility.Vector2_ToInts(this.xTransform.v2Pos + this.v2OffsetRenderPos) - Utility.Vector2_ToInts(xCamera.v2TopLeft * v2ParallaxFactor), null, this.cColor * this.fAlpha,
                this.fRotation,
                this.v2Offset,
                this.v2Scale, this.enSpriteEffect, 0.0f);
                spriteBatch.End();
                // The reopened batch always uses deferred, alpha-blend, point-clamp settings,
                // whatever the caller began with.
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);
            }
        }
        /// <summary>
        /// Draws a vertically flipped copy. The render offset is subtracted here instead of added,
        /// mirroring it about the transform position.
        /// </summary>
        public override void ReflectionRender(SpriteBatch spriteBatch)
        {
            // Besides the null texture and the opt-out flag, a zero pivot also skips the
            // reflection, so components built without a pivot never reflect.
            if (this.txTexture == RenderMaster.txNullTex || bDoNotRenderReflection || v2Offset == Vector2.Zero) { return; }

            this.txToUse = this.txTexture;

            if (this.dentxAlternateTextures.ContainsKey(RenderMaster.enCurrentPass))
            {
                this.txToUse = this.dentxAlternateTextures[RenderMaster.enCurrentPass];
            }
            if (this.xEffectWrapper == null)
            {
                // Origin Y is measured from the bottom edge: a 48-pixel-high texture with pivot Y
                // 40 gets origin Y 8, matching the vertically flipped image.
                spriteBatch.Draw(
                    this.txToUse,
                    Utility.Vector2_ToInts(xTransform.v2Pos - v2OffsetRenderPos) - Utility.Vector2_ToInts(xCamera.v2TopLeft * v2ParallaxFactor),
                    null,
                    cColor * fAlpha,
                    fRotation,
                    new Microsoft.Xna.Framework.Vector2(v2Offset.X, txTexture.Height - v2Offset.Y),
                    v2Scale,
                    enSpriteEffect | SpriteEffects.FlipVertically,
                    0.0f);
            }
            else
            {
                spriteBatch.End();
                foreach (var item in dsfFloatShaderParameters)
                {
                    this.xEffectWrapper.xEffect.Parameters[item.Key].SetValue(item.Value);
                }
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null, this.xEffectWrapper.xEffect);
                spriteBatch.Draw(
                    this.txToUse,
                    Utility.Vector2_ToInts(xTransform.v2Pos - v2OffsetRenderPos) - Utility.Vector2_ToInts(xCamera.v2TopLeft * v2ParallaxFactor),
                    null,
                    cColor * fAlpha,
                    fRotation,
                    new Microsoft.Xna.Framework.Vector2(v2Offset.X, txTexture.Height - v2Offset.Y),
                    v2Scale,
                    enSpriteEffect | SpriteEffects.FlipVertically,
                    0.0f);
                spriteBatch.End();
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);
            }
        }
        /// <summary>
        /// Returns the unscaled, unrotated texture rectangle with its top-left at position minus
        /// pivot plus render offset. For example, position (100,50), pivot (16,24) and a 32x48
        /// texture give (84,26,32,48).
        /// </summary>
        public override Rectangle GetBounds()
        {
            Texture2D txUse = txTexture;
            // The force-render null texture carries no useful size, so the twilight texture's size
            // is used when one exists.
            if (txUse == RenderMaster.txNullTex_ForceRender)
            {
                if (txTwilightRender != null)
                {
                    txUse = txTwilightRender;
                }
            }
            return new Rectangle(
                (int)xTransform.v2Pos.X - (int)v2Offset.X + (int)v2OffsetRenderPos.X,
                (int)xTransform.v2Pos.Y - (int)v2Offset.Y + (int)v2OffsetRenderPos.Y,
                txUse.Width,
                txUse.Height);
        }
        #endregion //Utility

    }

    /// <summary>
    /// Same drawing paths as StaticRenderComponent, but every draw is limited to recSource. It has
    /// no twilight texture, no delRenderBefore call and no GetBounds override.
    /// </summary>
    public class StaticRenderComponent_Part : RenderComponent
    {
        public Dictionary<RenderMaster.PlayfieldRenderPass, Texture2D> dentxAlternateTextures = new Dictionary<RenderMaster.PlayfieldRenderPass, Texture2D>();
        /// <summary>
        /// Region of txTexture drawn by Render, ReflectionRender and SnatchRender.
        /// </summary>
        public Rectangle recSource;
        public Texture2D txTexture;
        public string sTextureAsset;
        Texture2D txToUse;  /* Texture to use for rendering on this passthrough */
        public Vector2 v2Offset;

        #region Constructors

        public StaticRenderComponent_Part(Texture2D p_txTextre,TransformComponent p_xMountTransform,Rectangle p_recSource)
        {
            recSource = p_recSource;
            this.txTexture = p_txTextre;
            this.enType = RenderComponent.ComponentType.StaticRenderComponent;
            this.xTransform = p_xMountTransform;
            // The pivot is the centre of the whole texture, and Draw measures the origin from
            // recSource. For a 64x64 texture with a 32x32 recSource, the pivot (32,32) falls on
            // the part's bottom-right corner.
            this.v2Offset = Utility.PointToVector2(p_txTextre.Bounds.Center);
        }

        #endregion //Constructors

        #region Class Methods

        /// <summary>
        /// Captures at full texture size with the pivot at the origin. With or without an effect,
        /// only recSource is drawn.
        /// </summary>
        public override void SnatchRender(SnatchRenderComponent snatch, GraphicsDevice Device, SpriteBatch spriteBatch)
        {
            int iTexWid = this.txTexture.Width;
            int iTexHei = this.txTexture.Height;

            snatch.rt2dRenderTarget = new RenderTarget2D(
                    Device,
                    iTexWid,
                    iTexHei,
                    false,
                    SurfaceFormat.Color,
                    DepthFormat.Depth24);
            Device.SetRenderTarget(snatch.rt2dRenderTarget);

            Device.Clear(Microsoft.Xna.Framework.Color.Transparent);
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);
            this.txToUse = this.txTexture;
            if (this.dentxAlternateTextures.ContainsKey(RenderMaster.enCurrentPass))
            {
                txToUse = this.dentxAlternateTextures[RenderMaster.enCurrentPass];
            }
            if (this.xEffectWrapper == null)
            {
                // Drawn at (0,0) with a zero origin, so the part fills the target's top-left and
                // the rest of the full-size target stays transparent.
                spriteBatch.Draw(this.txToUse, Vector2.Zero, recSource, this.cColor * this.fAlpha, this.fRotation, Vector2.Zero, 1.0f, enSpriteEffect, 0.0f);
            }
            else
            {
                spriteBatch.End();
                foreach (var item in dsfFloatShaderParameters)
                {
                    this.xEffectWrapper.xEffect.Parameters[item.Key].SetValue(item.Value);
                }

                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null, this.xEffectWrapper.xEffect);
                spriteBatch.Draw(this.txToUse, Vector2.Zero, recSource, this.cColor * this.fAlpha, this.fRotation, Vector2.Zero, 1.0f, enSpriteEffect, 0.0f);
                spriteBatch.End();
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);
            }

            spriteBatch.End();
            snatch.v2Scale = this.v2Scale;


            snatch.v2Offset = this.v2Offset; ;
            // Overwrites the snatch's virtual height outright, unlike the whole-texture version,
            // which only raises it.
            snatch.fVirtualHeight = this.fVirtualHeight;
            snatch.bSnatchedSuccessful = true;
        }

        public override void Render(SpriteBatch spriteBatch)
        {
            if (this.txTexture == RenderMaster.txNullTex) { return; }

            this.txToUse = this.txTexture;
            if (this.dentxAlternateTextures.ContainsKey(RenderMaster.enCurrentPass))
            {
                txToUse = this.dentxAlternateTextures[RenderMaster.enCurrentPass];
            }

            if (this.xEffectWrapper == null)
            {
                spriteBatch.Draw(this.txToUse, Utility.Vector2_ToInts(this.xTransform.v2Pos + this.v2OffsetRenderPos) - Utility.Vector2_ToInts(xCamera.v2TopLeft * v2ParallaxFactor), recSource, this.cColor * this.fAlpha,
                    this.fRotation,
                    this.v2Offset,
                    this.v2Scale, this.enSpriteEffect, 0.0f);
            }
            else
            {
                spriteBatch.End();
                foreach (var item in dsfFloatShaderParameters)
                {
                    this.xEffectWrapper.xEffect.Parameters[item.Key].SetValue(item.Value);
                }

                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null, this.xEffectWrapper.xEffect);
                spriteBatch.Draw(this.txToUse, Utility.Vector2_ToInts(this.xTransform.v2Pos + this.v2OffsetRenderPos) - Utility.Vector2_ToInts(xCamera.v2TopLeft * v2ParallaxFactor), recSource, this.cColor * this.fAlpha,
                this.fRotation,
                this.v2Offset,
                this.v2Scale, this.enSpriteEffect, 0.0f);
                spriteBatch.End();
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);
            }
            

        }

        public override void ReflectionRender(SpriteBatch spriteBatch)
        {
            if (this.txTexture == RenderMaster.txNullTex || bDoNotRenderReflection || v2Offset == Vector2.Zero) { return; }
            this.txToUse = this.txTexture;
            if (this.dentxAlternateTextures.ContainsKey(RenderMaster.enCurrentPass))
            {
                txToUse = this.dentxAlternateTextures[RenderMaster.enCurrentPass];
            }
            if (this.xEffectWrapper == null)
            {
                spriteBatch.Draw(this.txToUse, Utility.Vector2_ToInts(xTransform.v2Pos - v2OffsetRenderPos) - Utility.Vector2_ToInts(xCamera.v2TopLeft * v2ParallaxFactor),
                    recSource,
                    cColor * fAlpha,
                    fRotation,
                    new Microsoft.Xna.Framework.Vector2(v2Offset.X, txTexture.Height - v2Offset.Y),
                    v2Scale,
                    enSpriteEffect | SpriteEffects.FlipVertically,
                    0.0f);
            }
            else
            {
                spriteBatch.End();
                foreach (var item in dsfFloatShaderParameters)
                {
                    this.xEffectWrapper.xEffect.Parameters[item.Key].SetValue(item.Value);
                }

                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null, this.xEffectWrapper.xEffect);
                spriteBatch.Draw(this.txToUse, Utility.Vector2_ToInts(xTransform.v2Pos - v2OffsetRenderPos) - Utility.Vector2_ToInts(xCamera.v2TopLeft * v2ParallaxFactor),
                    recSource,
                    cColor * fAlpha,
                    fRotation,
                    new Microsoft.Xna.Framework.Vector2(v2Offset.X, txTexture.Height - v2Offset.Y),
                    v2Scale,
                    enSpriteEffect | SpriteEffects.FlipVertically,
                    0.0f);
                spriteBatch.End();
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);
            }
        }
        #endregion //Utility

    }
}
