/*
 * Holds a render target captured from another component and draws it in the world, optionally
 * flattened to one colour through the "RenderAsColor" effect. The constructor adds it to the
 * render master's lxTextureSnatchers list. SnatchRender copies this component's capture, scale,
 * offsets and virtual height into a receiving component. Render draws only after
 * bSnatchedSuccessful is set.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class SnatchRenderComponent : RenderComponent //this is a RenderComponent used by the xRenderMaster to store textures used by others
    {
        public string sJustSnatched = "";
        /// <summary>
        /// This is set on the receiver by SnatchRender. While it is false, Render draws nothing and
        /// SnatchRender copies nothing.
        /// </summary>
        public bool bSnatchedSuccessful = false;
        public Vector2 v2Offset = Vector2.Zero;
        public Vector2 v2OffsetAdjustment = Vector2.Zero; //Can be set by the shaders
        public RenderTarget2D rt2dRenderTarget = null;
        public RenderComponent xParentComponent;

        /// <summary>
        /// An alpha of zero means no overlay. Any other alpha draws the texture in this colour
        /// instead of cColor.
        /// </summary>
        public Color cOverlayColor = Color.Transparent;
        
        public SnatchRenderComponent(RenderComponent p_xParentComponent, TransformComponent p_xTransform)
        {
            xParentComponent = p_xParentComponent;
            xTransform = p_xTransform;

            Program.GetTheGame().xRenderMaster.lxTextureSnatchers.Add(this);
        }
        public void Reset()
        {
            Program.GetTheGame().xRenderMaster.lxTextureSnatchers.Add(this);
        }

        public override void SnatchRender(SnatchRenderComponent snatch, GraphicsDevice Device, SpriteBatch spriteBatch)
        {
            int iNewWidth, iNewHeight;

            // The receiver is sized to match this component's target, which must already be
            // non-null here.
            iNewWidth = this.rt2dRenderTarget.Width;
            iNewHeight = this.rt2dRenderTarget.Height;

            // The receiver's target is reused when it matches this one's size; otherwise a new
            // one replaces it.
            if (snatch.rt2dRenderTarget == null || snatch.rt2dRenderTarget.IsDisposed || snatch.rt2dRenderTarget.Width != iNewWidth || snatch.rt2dRenderTarget.Height != iNewHeight)
            {
                if (snatch.rt2dRenderTarget != null)
                    snatch.rt2dRenderTarget.Dispose();
                snatch.rt2dRenderTarget = new RenderTarget2D(Device, iNewWidth, iNewHeight, false, SurfaceFormat.Color, DepthFormat.Depth24);
            }

            // The device is left rendering into the receiver's target; this method does not
            // restore the previous target.
            Device.SetRenderTarget(snatch.rt2dRenderTarget);
            Device.Clear(Color.Transparent);

            // With nothing captured, the receiver is left cleared, but its bSnatchedSuccessful
            // flag is not set.
            if (!this.bSnatchedSuccessful)
                return;

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);
                if (this.cOverlayColor.A == 0)
                    spriteBatch.Draw(this.rt2dRenderTarget, Vector2.Zero, null, this.cColor * fAlpha, this.fRotation, Vector2.Zero, 1.0f, SpriteEffects.None, 0.0f);
                else
                {
                    // The overlay needs its own batch with the effect. Ending before and beginning
                    // after keep the surrounding Begin/End pairs balanced.
                    spriteBatch.End();
                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null, Program.game.dsxEffects["RenderAsColor"].xEffect);
                        spriteBatch.Draw(this.rt2dRenderTarget, Vector2.Zero, null, this.cOverlayColor * fAlpha, this.fRotation, Vector2.Zero, 1.0f, SpriteEffects.None, 0.0f);
                    spriteBatch.End();
                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);
                }
            spriteBatch.End();

            snatch.v2Scale = v2Scale;
            snatch.v2Offset = this.v2Offset;
            snatch.v2OffsetAdjustment = this.v2OffsetAdjustment;            

            // The receiver keeps the larger virtual height, so passing a capture on never lowers
            // it.
            if (snatch.fVirtualHeight < fVirtualHeight)
                snatch.fVirtualHeight = fVirtualHeight;

            snatch.bSnatchedSuccessful = true;        
        }
        public override void Render(SpriteBatch spriteBatch)
        {
            if (!this.bSnatchedSuccessful)
                return;

            // The position is the transform plus v2OffsetRenderPos minus the camera's top-left.
            // v2Offset plus v2OffsetAdjustment is the origin for rotation and scale.
            if (this.cOverlayColor.A == 0)
                spriteBatch.Draw(this.rt2dRenderTarget, Utility.Vector2_ToInts(this.xTransform.v2Pos + v2OffsetRenderPos - xCamera.v2TopLeft), null, this.cColor * fAlpha, this.fRotation, this.v2Offset + v2OffsetAdjustment, v2Scale, SpriteEffects.None, 0.0f);
            else
            {
                // This assumes the caller's batch is open and reopens a plain batch afterwards, so
                // any other sort mode or effect the caller used is replaced.
                spriteBatch.End();
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null, Program.game.dsxEffects["RenderAsColor"].xEffect);
                    spriteBatch.Draw(this.rt2dRenderTarget, Utility.Vector2_ToInts(this.xTransform.v2Pos + v2OffsetRenderPos - xCamera.v2TopLeft), null, this.cOverlayColor * fAlpha, this.fRotation, this.v2Offset + v2OffsetAdjustment, v2Scale, SpriteEffects.None, 0.0f);
                spriteBatch.End();
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);
            }

            if (this.v2Scale != new Vector2(1.0f, 1.0f))
            {
                fRotation = fRotation;
            }
        }
    }
}
