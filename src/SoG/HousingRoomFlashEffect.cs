/*
 * Makes a fading flash over the areas of one or more houses. When created, it turns each house's
 * grid into a padded world rectangle, queues a render component for one prerender and registers it
 * for drawing. That single prerender copies those areas from the post-processed playfield into a
 * private target, drops one chosen colour, and records the camera position. Each Render draws the
 * copy shifted by how far the camera has moved since, so it stays fixed in the world. Update
 * lowers alpha linearly and, once the counter reaches the end, disposes the target and unregisters
 * everything.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SoG
{
    public class HousingRoomFlashEffect : IEffect
    {
        public class RC_HousingRoomFlash : RenderComponent, IPreRenderable
        {
            /// <summary>
            /// Screen-sized snapshot written once in PreRender and reused by every later Render
            /// until the effect ends.
            /// </summary>
            public RenderTarget2D rt2dFlash;
            public List<Rectangle> lrecDrawAreas;
            public Color cToIgnore;
            /// <summary>
            /// Camera top-left at snapshot time; Render subtracts the current camera position from
            /// it to keep the snapshot fixed in the world.
            /// </summary>
            Vector2 v2CameraOrigin;

            public override void Render(SpriteBatch spriteBatch)
            {
                // Example: snapshot taken with the camera at (100, 50) and the camera now at (110,
                // 50) draws the copy at (-10, 0).
                Vector2 v2DiffFromCameraOrigin = v2CameraOrigin - CAS.Camera.v2TopLeft;

                // Without a wrapped effect the snapshot is drawn into the caller's open batch.
                if (xEffectWrapper == null)
                {
                    spriteBatch.Draw(rt2dFlash, v2DiffFromCameraOrigin, null, cColor * fAlpha, fRotation, Vector2.Zero, v2Scale, enSpriteEffect, 0);
                    return;
                }

                // A custom effect needs its own batch, so the caller's batch is ended and the
                // effect's float parameters are set before the new Begin.
                spriteBatch.End();

                foreach (var xKVPair in dsfFloatShaderParameters)
                {
                    xEffectWrapper.xEffect.Parameters[xKVPair.Key].SetValue(xKVPair.Value);
                }
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null, xEffectWrapper.xEffect);
                // In the shader path the position is passed through Utility.Vector2_ToInts before
                // drawing.
                spriteBatch.Draw(rt2dFlash, Utility.Vector2_ToInts(v2DiffFromCameraOrigin), null, cColor * fAlpha, fRotation, Vector2.Zero, v2Scale, enSpriteEffect, 0);
                spriteBatch.End();

                // Reopened so the caller's later draws and its End still find an open batch.
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);
            }

            /// <summary>
            /// Render component was prerendered on a target. Anything that needs access to the frame buffer should be done here.
            /// </summary>
            /// <param name="spriteBatch"></param>
            /// <param name="graphics"></param>
            public void PreRender(SpriteBatch spriteBatch, GraphicsDevice graphics)
            {
                graphics.SetRenderTarget(rt2dFlash);
                graphics.Clear(Color.Transparent);

                // KeepColor false makes the shared effect drop pixels of cToIgnore and keep
                // everything else.
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null, Program.game.dsxEffects["DiscardOrKeepSpecificColor"].xEffect);
                
                Program.game.dsxEffects["DiscardOrKeepSpecificColor"].xEffect.Parameters["ColorToKeepOrDiscard"].SetValue(cToIgnore.ToVector4());
                Program.game.dsxEffects["DiscardOrKeepSpecificColor"].xEffect.Parameters["KeepColor"].SetValue(false);

                foreach (Rectangle recArea in lrecDrawAreas)
                {
                    Rectangle recModifiedArea = GetModifiedRectangle(recArea);
                    // Also skips Rectangle.Empty from GetModifiedRectangle, whose Right of 0 meets
                    // the Right <= 0 test.
                    if (recModifiedArea.Left >= 640 || recModifiedArea.Top >= 360 || recModifiedArea.Right <= 0 || recModifiedArea.Bottom <= 0) //offscreen
                        continue;

                    // Each clipped area is copied to the same screen position, so the snapshot
                    // lines up with the playfield.
                    spriteBatch.Draw(RenderMaster.rt2dPlayfieldPostProcess, new Vector2(recModifiedArea.X, recModifiedArea.Y), new Rectangle?(recModifiedArea), Color.White);
                }

                // Recorded with the snapshot so Render can offset it by later camera movement.
                v2CameraOrigin = CAS.Camera.v2TopLeft;

                spriteBatch.End();
                // Leaving the queue makes the snapshot a one-time copy; later frames fade this
                // same image.
                Program.game.xRenderMaster.RemoveFromPrerenderQueue(this); // remove self from prerendering queue after one frame
            }

            public Rectangle GetModifiedRectangle(Rectangle recArea)
            {
                // World to screen: subtract the camera top-left and keep the size.
                Rectangle recDrawArea = new Rectangle(recArea.X - (int)Program.game.xCamera.v2TopLeft.X, recArea.Y - (int)Program.game.xCamera.v2TopLeft.Y, recArea.Width, recArea.Height);
                if (recDrawArea.Right < 0 || recDrawArea.Bottom < 0 || recDrawArea.X >= 640 || recDrawArea.Y >= 360) //offscreen
                    return Rectangle.Empty;

                // Example: X = -20 with width 100 becomes X = 0 with width 80, dropping the part
                // left of the screen.
                if (recDrawArea.X < 0) //our rectangle is too wide for the screen to handle from the left side
                {
                    recDrawArea.Width = recDrawArea.Width + recDrawArea.X;
                    recDrawArea.X = 0;
                }
                if (recDrawArea.Y < 0) //our rectangle is too wide for the screen to handle from the top
                {
                    recDrawArea.Height = recDrawArea.Height + recDrawArea.Y;
                    recDrawArea.Y = 0;
                }
                // After the left clip X is at least 0, so the width is cut to end at 640; with X =
                // 600 and width 100 it becomes 40.
                if (recDrawArea.Right > 640) //our rectangle is too wide for the screen to handle from the right size
                {
                    recDrawArea.Width = 640 - recDrawArea.X;
                }
                if (recDrawArea.Bottom > 360) //our rectangle is too wide for the screen to handle from the bottom
                {
                    recDrawArea.Height = 360 - recDrawArea.Y;
                }
                return recDrawArea;
            }

            public RC_HousingRoomFlash() : base()
            {
                // Sized to the 640x360 screen that GetModifiedRectangle clips to.
                rt2dFlash = new RenderTarget2D(Program.game.GraphicsDevice, 640, 360, false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);
            }
        }

        public int iCounter;
        /// <summary>
        /// Number of updates until the flash ends; Update fades alpha linearly over this span.
        /// </summary>
        public int iFlashEnd;
        public Color cFlashColor;
        RC_HousingRoomFlash rcCasted;

        public HousingRoomFlashEffect(Color cFlashCol, int iFlashEnd, Color cIgnoreCol, params House[] axHouses) : base()
        {
            cFlashColor = cFlashCol;
            this.iFlashEnd = iFlashEnd;

            xRenderComponent = new RC_HousingRoomFlash();
            rcCasted = xRenderComponent as RC_HousingRoomFlash;

            rcCasted.SetEffect(Program.game.dsxEffects["ShieldFlash"], 10);
            rcCasted.cColor = cFlashColor;
            rcCasted.cToIgnore = cIgnoreCol;
            rcCasted.lrecDrawAreas = new List<Rectangle>();

            for (int i = 0; i < axHouses.Length; i++)
            {
                House xHouse = axHouses[i];
                // Pads the house grid by 30 on the left and right, 60 above and 10 below; a
                // 4-cell-wide grid of 32-pixel cells gives width 4 * 32 + 60 = 188.
                Rectangle recArea = new Rectangle((int)xHouse.v2HousingGridOffset.X - 30, (int)xHouse.v2HousingGridOffset.Y - 60, (int)(xHouse.byHouseWidth * xHouse.v2CellSize.X + 60), (int)(xHouse.byHouseHeight * xHouse.v2CellSize.Y + 70));
                rcCasted.lrecDrawAreas.Add(recArea);
            }

            // Queued so the snapshot is taken on the next prerender, and registered so Render
            // draws it each frame.
            Program.game.xRenderMaster.AddToPrerenderQueue(rcCasted);
            Program.game.xRenderMaster.RegisterAboveSorted(rcCasted);
        }

        public override void Update()
        {
            iCounter++;

            // Example: iFlashEnd 30 gives alpha 0.5 at counter 15 and 0 at counter 30.
            float fAlpha = 1f - (iCounter / (float)iFlashEnd);

            rcCasted.fAlpha = fAlpha;

            // At the end the target is disposed, the component is unregistered, the effect is
            // marked for destruction and the component is removed from the prerender queue again;
            // with iFlashEnd of 0 or less this happens on the first Update.
            if (iCounter >= iFlashEnd)
            {
                rcCasted.rt2dFlash.Dispose();
                rcCasted.Unregister();
                bToBeDestroyed = true;
                Program.game.xRenderMaster.RemoveFromPrerenderQueue(rcCasted);
            }
        }
    }
}
