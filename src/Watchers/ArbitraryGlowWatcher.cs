/*
 * Draws a pulsing glow around a static or animated render component through a delegate render
 * component with a prerender hook and a render hook. PreRender draws the parent into the snapshot
 * target at v2RTOffset. Render then draws that snapshot at the parent's screen position through
 * the Glow effect, with an intensity that cycles every fIntensityLoopTime updates. Update keeps
 * the delegate one below the parent's virtual height and advances the pulse counter. OnRemove
 * undoes the queue and render registrations and disposes both targets.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Watchers
{
    public class ArbitraryGlowWatcher : Watcher
    {
        public SoG.RenderComponent rcParent;
        public Color cGlowColor;
        public float fWidth;
        public float fMinIntensity;
        public float fMaxIntensity;
        public float fIntensityLoopTime;
        public SoG.DelegateRenderComponent rcDel;
        public Vector2 v2RTOffset;
        public int iCounter;

        public RenderTarget2D rt2dSnapshot;
        public RenderTarget2D rt2dGlow;

        public ArbitraryGlowWatcher(SoG.RenderComponent rcParent, Color cGlowColor, Vector2 v2RTOffset, int iRTMaxWidth = 150, int iRTMaxHeight = 150, float fWidth = 1f, float fMinIntensity = 0.25f, float fMaxIntensity = 0.5f, float fIntensityLoopTime = 60f)
        {
            this.rcParent = rcParent;
            this.cGlowColor = cGlowColor;
            this.fWidth = fWidth;
            this.fMinIntensity = fMinIntensity;
            this.fMaxIntensity = fMaxIntensity;
            this.fIntensityLoopTime = fIntensityLoopTime;
            this.v2RTOffset = v2RTOffset;

            // Render reads a texture from exactly these two types, so any other parent sets
            // bToBeDestroyed and returns early, leaving rcDel and both render targets null.
            if (!(rcParent is SoG.StaticRenderComponent) && !(rcParent is SoG.AnimatedRenderComponent))
            {
                this.bToBeDestroyed = true;
                return;
            }

            this.rcDel = new SoG.DelegateRenderComponent(new SoG.DelegateRenderComponent.RenderDelegate(this.Render), new SoG.DelegateRenderComponent.PreRenderDelegate(this.PreRender));
            this.rcDel.xTransform = rcParent.xTransform;
            // Both targets are fixed at iRTMaxWidth by iRTMaxHeight, 150 by 150 by default, so any
            // part of the parent drawn beyond that size from v2RTOffset is clipped.
            this.rt2dSnapshot = new RenderTarget2D(SoG.Program.game.GraphicsDevice, iRTMaxWidth, iRTMaxHeight);
            this.rt2dGlow = new RenderTarget2D(SoG.Program.game.GraphicsDevice, iRTMaxWidth, iRTMaxHeight);
            SoG.Program.game.xRenderMaster.AddToPrerenderQueue(this.rcDel);
        }

        public override void OnAdd()
        {
            if (this.bToBeDestroyed) return;
            SoG.Program.game.xRenderMaster.RegisterSortedRenderComponent(this.rcDel);
        }

        public void PreRender(SpriteBatch spriteBatch, GraphicsDevice graphics)
        {
            // Here we make a snapshot of the rendercomponent parent (only a snapshot here! no glowing)
            graphics.SetRenderTarget(this.rt2dSnapshot);
            graphics.Clear(Color.Transparent);
            Effect eDiscardAlpha = SoG.Program.GetTheGame().dsxEffects["DiscardAlphaLessThan"].xEffect;
            eDiscardAlpha.Parameters["discardAlpha"].SetValue(0.95f);

            // The parent is moved to v2RTOffset and given a new Camera only for this draw;
            // afterwards its position is restored and its camera set to CAS.Camera, otherwise it
            // would keep rendering at the snapshot offset.
            Vector2 v2Old = this.rcParent.xTransform.v2Pos;
            this.rcParent.xTransform.v2Pos = this.v2RTOffset;

            this.rcParent.xCamera = new SoG.Camera();
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null, eDiscardAlpha);
            this.rcParent.Render(spriteBatch);
            spriteBatch.End();

            this.rcParent.xCamera = SoG.CAS.Camera;
            this.rcParent.xTransform.v2Pos = v2Old;
        }

        public void Render(SpriteBatch spriteBatch)
        {
            // Ends the batch that is open when Render runs so the Glow effect can be applied, and
            // reopens a plain batch at the end so the surrounding End still has one to close.
            spriteBatch.End();
            SoG.GlowParameters gpParams;
            // Sine of the counter's phase, mapped from -1..1 to 0..1 and then into the min–max
            // range: with the defaults, counter 0 gives 0.375, counter 15 gives 0.5 and counter 45
            // gives 0.25.
            float fGlowIntensity = (float)(Math.Sin((float)(2 * Math.PI * (this.iCounter % this.fIntensityLoopTime) / this.fIntensityLoopTime)) + 1f) / 2f;
            fGlowIntensity = this.fMinIntensity + fGlowIntensity * (this.fMaxIntensity - this.fMinIntensity);
            if (rcParent is SoG.StaticRenderComponent)
            {
                gpParams = new SoG.GlowParameters(this.cGlowColor, (rcParent as SoG.StaticRenderComponent).txTexture, fGlowIntensity, (int)this.fWidth, 1f, 0.5f, 0.25f);
            }
            else
            {
                gpParams = new SoG.GlowParameters(this.cGlowColor, (rcParent as SoG.AnimatedRenderComponent).GetCurrentAnimation().txTexture, fGlowIntensity, (int)this.fWidth, 1f, 0.5f, 0.25f);
            }

            Effect eParads = SoG.Program.GetTheGame().dsxEffects["Glow"].xEffect;
            gpParams.SetEffectParameters(eParads);
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null, eParads);
            // Drawn at the parent's position minus the camera's top-left, rounded to whole pixels,
            // with v2RTOffset as origin so the parent's spot in the snapshot lands on its world
            // position.
            spriteBatch.Draw(this.rt2dSnapshot, SoG.Utility.Vector2_ToInts(this.rcParent.xTransform.v2Pos - SoG.CAS.Camera.v2TopLeft + new Vector2(0f, 0f)), null, Color.White * 1f, this.rcParent.fRotation, this.v2RTOffset, this.rcParent.fScale, SpriteEffects.None, 0f);
            spriteBatch.End();

            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);
        }

        public override void Update()
        {
            this.rcDel.fVirtualHeight = this.rcParent.fVirtualHeight - 1;
            this.iCounter += 1;
        }

        public override void OnRemove()
        {
            // rcDel is null only when the constructor rejected the parent, in which case nothing
            // was queued or allocated.
            if (this.rcDel != null)
            {
                SoG.Program.game.xRenderMaster.RemoveFromPrerenderQueue(this.rcDel);
                this.rcDel.Unregister();
                this.rt2dSnapshot.Dispose();
                this.rt2dGlow.Dispose();
            }
        }
    }
}
