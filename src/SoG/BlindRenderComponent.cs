/*
 * Draws a blindness overlay in two steps: PreRender paints a 640 by 360 off-screen target, and
 * Render draws that target at the screen origin. PreRender fills the target with a window texture
 * centred on the blinded player and black rectangles over everything outside it. The constructor
 * takes its transform from the watcher's blinded player and adds itself to the render master's
 * prerender queue. The watcher's fRadius sets both the window scale and the size of the uncovered
 * band. An optional clamp rectangle keeps the window from sliding past its edges.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class BlindRenderComponent : RenderComponent, IPreRenderable
    {
        /// <summary>
        /// Its 640 by 360 size must match the constants used for the black rectangles in PreRender.
        /// </summary>
        public RenderTarget2D rt2dOverlay;
        Texture2D txBlindWindow;
        public Watchers.PlayerBlinded xWatcher;

        /// <summary>
        /// Rectangle.Empty turns clamping off.
        /// </summary>
        public Rectangle recClampEdgesToHere = Rectangle.Empty;

        public BlindRenderComponent(Watchers.PlayerBlinded xWatcher)
        {
            rt2dOverlay = new RenderTarget2D(Program.game.GraphicsDevice, 640, 360,
                false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);
            this.xTransform = xWatcher.xBlindedPlayer.xEntity.xTransform;
            this.txBlindWindow = CAS.RegionContent.Load<Texture2D>("Effects/Debuffs/Blind/blindwindow");
            this.xWatcher = xWatcher;
            Program.game.xRenderMaster.AddToPrerenderQueue(this);
        }

        #region IPreRenderable Members

        public void PreRender(SpriteBatch spriteBatch, GraphicsDevice graphics)
        {
            // When unregistered the target is left untouched, so Render shows whatever was last
            // drawn into it.
            if (!bRegistered)
            {
                return;
            }
            graphics.SetRenderTarget(rt2dOverlay);
            graphics.Clear(Color.Transparent);
            // Converts to screen space: world position plus offset, minus the camera's top-left
            // scaled by parallax. Both parts are rounded to whole pixels.
            Vector2 v2Target = Utility.Vector2_ToInts(this.xTransform.v2Pos + this.v2OffsetRenderPos)
                - Utility.Vector2_ToInts(this.xCamera.v2TopLeft * this.v2ParallaxFactor);

            if (recClampEdgesToHere != Rectangle.Empty)
            {
                // A clamp area narrower than the radius centres the window in it. Otherwise X
                // stays at least half a radius inside each side; e.g. X 100, Width 300 and radius
                // 200 keep X within 200 to 300.
                if (recClampEdgesToHere.Width < xWatcher.fRadius)
                {
                    v2Target.X = Utility.PointToVector2(recClampEdgesToHere.Center).X;
                }
                else
                {
                    float fXHalf = xWatcher.fRadius / 2f;
                    if (v2Target.X < recClampEdgesToHere.X + fXHalf)
                    {
                        v2Target.X = recClampEdgesToHere.X + fXHalf;
                    }
                    else if (v2Target.X > recClampEdgesToHere.Right - fXHalf)
                    {
                        v2Target.X = recClampEdgesToHere.Right - fXHalf;
                    }
                }

                if(recClampEdgesToHere.Height < xWatcher.fRadius)
                {
                    v2Target.Y = Utility.PointToVector2(recClampEdgesToHere.Center).Y;
                }
                else
                {
                    float fYHalf = xWatcher.fRadius / 2f;
                    if (v2Target.Y < recClampEdgesToHere.Y + fYHalf)
                    {
                        v2Target.Y = recClampEdgesToHere.Y + fYHalf;
                    }
                    if (v2Target.Y > recClampEdgesToHere.Bottom - fYHalf)
                    {
                        v2Target.Y = recClampEdgesToHere.Bottom - fYHalf;
                    }
                }
                // Rounds again because the clamp centre and half-radius bounds can be fractional.
                v2Target = Utility.Vector2_ToInts(v2Target);
            }
            v2Target.Y -= 8;
            // The texture is drawn about origin (100,100), so scale radius/200 makes it radius
            // wide. iPlayerLigth is half the radius; e.g. radius 120 gives scale 0.6 and 60.
            float fScale = xWatcher.fRadius / 200f;
            int iPlayerLigth = (int)(100f * fScale);
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend,
                    SamplerState.PointClamp, DepthStencilState.Default, null);
            spriteBatch.Draw(this.txBlindWindow, 
                    v2Target, null, cColor, fRotation,
                    new Vector2(100, 100), fScale, enSpriteEffect, 0);
            // Blacks out above and below the band 2*iPlayerLigth tall, then to its left and right
            // within that band. Each rectangle is drawn only when it has room on screen.
            if (((int)v2Target.Y - iPlayerLigth) >= 0)
            {
                spriteBatch.Draw(RenderMaster.txNoTex, new Rectangle(0, 0, 640, (int)v2Target.Y - iPlayerLigth), Color.Black);
            }
            if ((360 - ((int)v2Target.Y + iPlayerLigth)) > 0)
            {
                spriteBatch.Draw(RenderMaster.txNoTex, new Rectangle(0,
                    (int)v2Target.Y + iPlayerLigth, 640, 360 - ((int)v2Target.Y + iPlayerLigth)), Color.Black);
            }
            if (((int)v2Target.X - iPlayerLigth) > 0)
            {
                spriteBatch.Draw(RenderMaster.txNoTex, new Rectangle(0, (int)v2Target.Y - iPlayerLigth,
                        (int)v2Target.X - iPlayerLigth, iPlayerLigth * 2), Color.Black);
            }
             if (((int)v2Target.X + iPlayerLigth) < 640)
            {
                spriteBatch.Draw(RenderMaster.txNoTex, new Rectangle((int)v2Target.X + iPlayerLigth, (int)v2Target.Y - iPlayerLigth,
                    640 - ((int)v2Target.X + iPlayerLigth), iPlayerLigth * 2), Color.Black);
            }
            spriteBatch.End();
        }

        #endregion

        /// <summary>
        /// The whole prerendered target is drawn at the origin, tinted by cColor faded by fAlpha.
        /// </summary>
        public override void Render(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(this.rt2dOverlay, Vector2.Zero, null, cColor * fAlpha, fRotation, Vector2.Zero,
            fScale, enSpriteEffect, 0f);
        }
    }
}
