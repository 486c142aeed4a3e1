/*
 * Renders a fixed world region into an offscreen texture ahead of the main pass, then draws that
 * texture as a sprite at another world position. PreRender points the shared game camera at the
 * region, draws the entities near it into the texture, and then restores the camera. Render only
 * blits the stored texture, so it shows nothing of the region until PreRender has run. Unless
 * bDontDeRegisterAfterRender is set, the component leaves the prerender queue after one capture,
 * which gives a single snapshot.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    /// <summary>
    /// Used for the 6-monitor view in the Twilight Dungeon Farsight Room
    /// </summary>
    public class FarsightViewRenderComponent : RenderComponent, IPreRenderable
    {
        public RenderTarget2D rt2dRenderTarget;
        public Rectangle recView;
        public bool bDontDeRegisterAfterRender = false;

        public FarsightViewRenderComponent(Rectangle recView, Vector2 v2ToRender)
        {
            xTransform = new TransformComponent(v2ToRender);
            // The texture is sized to recView, so the captured region fills it.
            rt2dRenderTarget = new RenderTarget2D(
                    Program.game.GraphicsDevice,
                    recView.Width,
                    recView.Height,
                    false,
                    SurfaceFormat.Color,
                    DepthFormat.Depth24);
            this.recView = recView;
        }

        #region IPreRenderable Members

        public void PreRender(SpriteBatch spriteBatch, GraphicsDevice graphics)
        {
            // The shared camera is saved first and restored after drawing; without that, the main
            // pass would keep drawing from the monitored region.
            Camera.CameraState xState = Program.game.xCamera.GetState();
            Program.game.xCamera.OverrideBounds(new Rectangle(recView.X, recView.Y, 640, 360));
            Program.game.xCamera.OverrideViewPort(Utility.PointToVector2(recView.Center), -1f);
            Program.game.xCamera.Update();

            graphics.SetRenderTarget(rt2dRenderTarget);
            graphics.Clear(Color.Red);
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);

            // The twilight flag is raised only around this draw, so other passes keep their own
            // setting.
            if (CAS.LocalPlayer.xEntity.bInTwilightMode) { RenderMaster.NowRenderingTwilight = true; }
            // The region is widened by 100 on every side, so entities overlapping its edge are
            // still drawn; for example, a 640x360 view gathers entities from an 840x560 area.
            Program.game._RenderMaster_RenderSortedEntities_RestrictedArea(new Rectangle(recView.X - 100, recView.Y - 100, recView.Width + 200, recView.Height + 200));
            if (CAS.LocalPlayer.xEntity.bInTwilightMode) { RenderMaster.NowRenderingTwilight = false; }


            spriteBatch.End();

            Program.game.xCamera.RestoreFromCameraState(xState);
            Program.game.xCamera.Update();

            if (!bDontDeRegisterAfterRender)
            {
                Program.game.xRenderMaster.RemoveFromPrerenderQueue(this);
            }
        }

        #endregion

        public override void Render(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(rt2dRenderTarget, xTransform.v2Pos - xCamera.v2TopLeft, null, cColor*fAlpha);
        }
    }
}
