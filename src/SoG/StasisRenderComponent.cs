/*
 * Freezes one frame of an animated or static render component into an offscreen render target and
 * draws it greyscaled, optionally with a red glow pass. Each constructor sizes the target to the
 * cell or texture and joins the prerender queue. PreRender draws the snapshot once and then leaves
 * the queue, so the image only changes when AnimationChanged queues it again. CleanUp leaves the
 * queue and disposes the target, after which Render draws nothing.
 */
namespace SoG;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

//renders their target shot to a surface and greyscales it for the stasis app
public class StasisRenderComponent : RenderComponent, IPreRenderable
{
    public GlowParameters xGlowParams;
    public RenderTarget2D rt2d;
    public ushort iPrerenderedAnimation;
    public Rectangle recPrerenderedFrame;

    /// <summary>
    /// When set, this takes priority over rcStatic as the source for snapshots and for
    /// GetSourceRendercomponent.
    /// </summary>
    public AnimatedRenderComponent xARC; //doesn't have to store any animations,
                                         //just uses the animations from the arc
    public StaticRenderComponent rcStatic;
    /// <summary>
    /// Source pixels with alpha below this are discarded by the shader, so soft edges drop out of
    /// the snapshot.
    /// </summary>
    public float fAlphaCutoff = 0.95f;
    private Vector2 v2Offset;
    public Animation xAnim;
    public int iFrameToFreeze;
    public StasisRenderComponent(Vector2 v2Pos, StaticRenderComponent xRC)
    {
        rcStatic = xRC;
        xTransform = new TransformComponent(v2Pos);
        v2OffsetRenderPos = xRC.v2OffsetRenderPos;
        fVirtualHeight = xRC.fVirtualHeight;
        fRotation = xRC.fRotation;
        fScale = xRC.fScale;

        rt2d = new RenderTarget2D(Program.game.GraphicsDevice,
        xRC.txTexture.Width,
        xRC.txTexture.Height,
        false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);

        Program.game.xRenderMaster.AddToPrerenderQueue(this);
    }
    public StasisRenderComponent(Vector2 v2Pos, AnimatedRenderComponent xARC, int iFreezeFrame)
    {
        xTransform = new TransformComponent(v2Pos);
        xAnim = xARC.GetCurrentAnimation();
        this.iFrameToFreeze = iFreezeFrame;
        v2OffsetRenderPos = xARC.v2OffsetRenderPos;
        fVirtualHeight = xARC.fVirtualHeight;
        fRotation = xARC.fRotation;
        fScale = xARC.fScale;

        this.xARC = xARC;

        rt2d = new RenderTarget2D(Program.game.GraphicsDevice,
        xAnim.iCellWidth,
        xAnim.iCellHeight,
        false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);

        Program.game.xRenderMaster.AddToPrerenderQueue(this);
    }

    public RenderComponent GetSourceRendercomponent()
    {
        if (xARC != null)
        {
            return xARC;
        }
        return rcStatic;
    }

    /// <summary>
    /// Requires the animated constructor. The target is rebuilt only when the new animation's cell
    /// size differs; the frozen frame becomes the currently rendered frame either way.
    /// </summary>
    public void AnimationChanged()
    {
        if (xARC.iActiveAnimation != iPrerenderedAnimation)
        {
            xAnim = xARC.GetCurrentAnimation();
            if (rt2d.Width != xAnim.iCellWidth || rt2d.Height != xAnim.iCellHeight)
            {
                rt2d.Dispose();
                rt2d = new RenderTarget2D(Program.game.GraphicsDevice, xAnim.iCellWidth, xAnim.iCellHeight,
                    false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);
            }
        }
        iFrameToFreeze = xAnim.iRenderedFrame;

        Program.game.xRenderMaster.AddToPrerenderQueue(this);
    }

    public void PreRender(SpriteBatch spriteBatch, GraphicsDevice graphics)
    {
        graphics.SetRenderTarget(rt2d);
        graphics.Clear(Color.Transparent);

        Rectangle recSource = Rectangle.Empty;
        Texture2D txToRender = RenderMaster.txNoTex;
        SpriteEffects enSpriteEffect = SpriteEffects.None;
        // Twilight textures are chosen by the local player's mode at snapshot time and kept until
        // the next prerender.
        if (xARC != null)
        {
            int iX = iFrameToFreeze % xAnim.iFramesPerRow;
            int iY = iFrameToFreeze / xAnim.iFramesPerRow;

            iPrerenderedAnimation = xARC.iActiveAnimation;

            txToRender = xAnim.txTexture;
            if (xAnim.txTwilightTexture != null)
            {
                if (CAS.LocalPlayer.xEntity.bInTwilightMode)
                {
                    txToRender = xAnim.txTwilightTexture;
                }
            }
            v2Offset = xAnim.v2PositionOffset;
            recSource = xAnim.recCurrentFrame;
            enSpriteEffect = xAnim.enSpriteEffect;
        }
        else if (rcStatic != null)
        {
            recSource = new Rectangle(0, 0, rcStatic.txTexture.Width, rcStatic.txTexture.Height);
            txToRender = rcStatic.txTexture;
            if (rcStatic.txTwilightRender != null)
            {
                if (CAS.LocalPlayer.xEntity.bInTwilightMode)
                {
                    txToRender = rcStatic.txTwilightRender;
                }
            }
            v2Offset = rcStatic.v2Offset;
            enSpriteEffect = rcStatic.enSpriteEffect;
        }
        SpriteEffectWrapper effect = Program.game.dsxEffects["DiscardAlphaLessThan"];
        effect.xEffect.Parameters["discardAlpha"].SetValue(fAlphaCutoff);
        spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null, effect.xEffect);

        // Position and origin are both v2Offset, so the source lands at the target's top-left;
        // Render later uses the same offset as its origin.
        spriteBatch.Draw(txToRender, v2Offset, recSource, cColor * fAlpha, 0f, v2Offset, 1f, enSpriteEffect, 0);

        spriteBatch.End();

        Program.game.xRenderMaster.RemoveFromPrerenderQueue(this);
    }

    /// <summary>
    /// Assumes the caller's batch is already begun. It ends that batch, draws with full
    /// desaturation, and always begins a plain batch again before returning so the caller can
    /// continue.
    /// </summary>
    public override void Render(SpriteBatch spriteBatch)
    {
        if (rt2d == null) { return; }
        if (rt2d.IsDisposed) { return; }
        Program.game.dsxEffects["Desaturate"].xEffect.Parameters["Desaturation"].SetValue(1f);
        spriteBatch.End();
        spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null, Program.game.dsxEffects["Desaturate"].xEffect);

        spriteBatch.Draw(rt2d, Utility.Vector2_ToInts(xTransform.v2Pos + v2OffsetRenderPos - xCamera.v2TopLeft), null, Color.White, fRotation, v2Offset, fScale, SpriteEffects.None, 0);

        spriteBatch.End();


        if (xGlowParams != null)
        {
            xGlowParams.SetEffectParameters(Program.game.dsxEffects["Glow"].xEffect);
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null, Program.game.dsxEffects["Glow"].xEffect);

            // Second draw of the same snapshot through the glow effect, tinted red.
            spriteBatch.Draw(rt2d, Utility.Vector2_ToInts(xTransform.v2Pos + v2OffsetRenderPos - xCamera.v2TopLeft), null, Color.Red, fRotation, v2Offset, fScale, SpriteEffects.None, 0);

            spriteBatch.End();
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);
        }
        else
        {
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);
        }
    }

    public void CleanUp()
    {
        Program.game.xRenderMaster.RemoveFromPrerenderQueue(this);
        if (rt2d != null) { rt2d.Dispose(); }
        rt2d = null;
    }
}
