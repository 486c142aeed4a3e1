/*
 * Debug harness that ticks its own lists of enemies and render components, draws them into an
 * off-screen render target, and can dump those frames to PNG files. Update advances iCounter and
 * then the objects. Render draws everything to rt2d, restores the default target and, while a
 * capture is armed, saves a frame on every iRenderStep-th counter value. SetRendertarget must run
 * before any Render that saves, because saving reads rt2d. RenderFrames arms a capture.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;
using static SoG.RogueLikeMode;
using Microsoft.Xna.Framework.Input;

namespace SoG
{
    class TheDebugKing
    {
		public List<Enemy> lxEnemies = new List<Enemy>();

        public RenderTarget2D rt2d = null;
        public List<RenderComponent> lxRenderComponents = new List<RenderComponent>();

        public Floor xTestFloor = new Floor();

        private int iCounter = -1;
        private int iFramesRendered = 0;
        public int iFramesToRender = 0;
        private int iRenderStep = 0;
        /// <summary>
        /// Arms a capture of iFramesToRender images, one whenever iCounter is a multiple of
        /// iRenderStep, so the step must not be 0 while a capture runs. iFramesRendered is never
        /// reset here, so file numbering continues and a later request saves only while its count
        /// exceeds the frames already saved.
        /// </summary>
        public void RenderFrames(int iFramesToRender, int iRenderStep)
        {
            this.iFramesToRender = iFramesToRender;
            this.iRenderStep = iRenderStep;
        }

        public void SetRendertarget(int iWidth, int iHeight)
        {
            rt2d = new RenderTarget2D(Program.GetTheGame().GraphicsDevice, iWidth, iHeight, false, SurfaceFormat.Color, DepthFormat.None);
        }

        public void Update()
        {
            iCounter++;

            // Each enemy runs its own Update before its behaviour's OnUpdate.
            for (int i = 0; i < lxEnemies.Count; ++i)
            {
                lxEnemies[i].Update();
                lxEnemies[i].xBehaviour.OnUpdate();
            }

            foreach (RenderComponent xRenderComp in lxRenderComponents)
            {
                xRenderComp.Update();
            }
        }
        public void Render(SpriteBatch spriteBatch, GraphicsDevice Device)
        {
            // Clears rt2d to transparent and draws with point sampling, enemies first and then the
            // extra render components. The default target is restored before the save step below.
            Device.SetRenderTarget(rt2d);
            Device.Clear(Color.Transparent);
			spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null, null);

			foreach (Enemy enemy in lxEnemies)
				enemy.xRenderComponent.Render(spriteBatch);

            foreach (RenderComponent xRenderComp in lxRenderComponents)
            {
                xRenderComp.Render(spriteBatch);
            }
            spriteBatch.End();
            Device.SetRenderTarget(null);

            // Files go to ../Slashas as "0" + index + ".png", giving 00.png, 01.png and so on,
            // then 010.png for index 10. Calling Render several times for one iCounter value can
            // save several frames. Reaching the requested count disarms the capture.
            if (iFramesToRender > 0 && iFramesRendered < iFramesToRender)
            {
                if (iCounter % iRenderStep == 0)
                {
                    if (!System.IO.Directory.Exists("../Slashas"))
                    {
                        System.IO.Directory.CreateDirectory("../Slashas");
                    }
                    System.IO.FileStream pFileStream = new System.IO.FileStream(string.Concat("../Slashas", "/0", iFramesRendered, ".png"), System.IO.FileMode.Create, System.IO.FileAccess.Write);

                    rt2d.SaveAsPng(pFileStream, rt2d.Width, rt2d.Height);

                    pFileStream.Close();

                    iFramesRendered++;
                    if (iFramesRendered == iFramesToRender)
                    {
                        iFramesToRender = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the reflected direction as text when the per-axis gaps between the two vectors
        /// sum to at least 2, otherwise "no deal!". The reversed travel angle is mirrored about the
        /// normal angle: new = normal − (travel − normal). Example: travel (1, 0) with normal (1,
        /// 0) sums to 0 and returns "no deal!".
        /// </summary>
        public static string TestTheBounce(Vector2 v2TravelDir, Vector2 v2Normal)
        {
            if (MathHelper.Distance(v2TravelDir.X, v2Normal.X) + MathHelper.Distance(v2TravelDir.Y, v2Normal.Y) >= 2)
            {
                float fTravelAngle = Utility.Vector2ToRadiansReverse(-Vector2.Normalize(v2TravelDir));
                float fNormalAngle = Utility.Vector2ToRadiansReverse(Vector2.Normalize(v2Normal));
                float fAngleDif = fTravelAngle - fNormalAngle;
                float fNewTravelAngle = fNormalAngle - fAngleDif;
                Vector2 v2NewTravelAngle = Utility.RadiansToVector2(fNewTravelAngle);
                return "(" + v2NewTravelAngle.X + ", " + v2NewTravelAngle.Y + ")";
            }
            return "no deal!";
        }
    }
}
