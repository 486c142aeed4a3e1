/*
 * Draws fading single-pixel trails behind a list of moving transforms. RC keeps two render targets
 * the size of the affected area; each prerender pass clears the current one, redraws the previous
 * frame dimmed by fFadeSpeed, and plots one pixel at every tracked transform's position relative
 * to the area. Render draws that target at the area's screen position and swaps the two, so each
 * frame fades what was last shown. The effect builds RC only with low effects off, and Destroy
 * disposes both targets and removes RC from the prerender queue.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;

namespace SoG
{
	public class _Effect_GenericFadingTrail : IEffect
	{
		public class RC : RenderComponent, IPreRenderable
		{
			private Rectangle recAffectedArea;
			/// <summary>
			/// Held by reference, so positions are read fresh on every prerender pass and
			/// transforms the caller adds or removes are picked up.
			/// </summary>
			private List<TransformComponent> lxTransforms;
			public RenderTarget2D rt2DWaiting;
			public RenderTarget2D rt2DCurrent;
			public bool bHasRendered;
			public float fFadeSpeed = 0.98f;

			public RC(Rectangle recAffectedArea, List<TransformComponent> lxTransforms, float fFadeSpeed)
			{
				this.recAffectedArea = recAffectedArea;
				this.lxTransforms = lxTransforms;
				this.fFadeSpeed = fFadeSpeed;
				this.rt2DCurrent = new RenderTarget2D(Program.game.GraphicsDevice, recAffectedArea.Width, recAffectedArea.Height, false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);
				this.rt2DWaiting = new RenderTarget2D(Program.game.GraphicsDevice, recAffectedArea.Width, recAffectedArea.Height, false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);
				Program.game.xRenderMaster.AddToPrerenderQueue(this);
			}

			public void PreRender(SpriteBatch spriteBatch, GraphicsDevice graphics)
			{
				// Skips drawing once Destroy has disposed the targets.
				if (rt2DCurrent.IsDisposed) return;
				graphics.SetRenderTarget(this.rt2DCurrent);
				graphics.Clear(Color.Transparent);

				spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);

				if (bHasRendered)
				{
					// Redraws the last shown frame at fFadeSpeed alpha, so at 0.98 each pixel
					// loses about 2% of its opacity per frame.
					spriteBatch.Draw(rt2DWaiting, Vector2.Zero, null, Color.White * fFadeSpeed);
				}

				foreach (TransformComponent xTransform in lxTransforms)
				{
					// Rounded to whole pixels so the point-clamped dot lands on exactly one texel.
					Vector2 v2Window = xTransform.v2Pos - this.xTransform.v2Pos;
					v2Window.X = (float)Math.Round(v2Window.X);
					v2Window.Y = (float)Math.Round(v2Window.Y);
					spriteBatch.Draw(RenderMaster.txNoTex, v2Window, Color.White);
				}

				spriteBatch.End();

				bHasRendered = true;
			}

			public override void Render(SpriteBatch spriteBatch)
			{
				// Nothing is drawn before the first prerender pass has filled a target.
				if (!bHasRendered || CAS.LocalPlayer.xEntity.bInTwilightMode && !RenderMaster.NowRenderingTwilight) return;

				spriteBatch.Draw(rt2DCurrent, xTransform.v2Pos - Program.game.xCamera.v2TopLeft, null, cColor);
				// The frame just shown becomes the source that the next prerender pass fades.
				RenderTarget2D rt2DSwap = rt2DWaiting;
				rt2DWaiting = rt2DCurrent;
				rt2DCurrent = rt2DSwap;
			}
		}

		public _Effect_GenericFadingTrail(Rectangle recAffectedArea, List<TransformComponent> lxTransforms, float fFadeSpeed = 0.98f)
		{
			// With low effects nothing is created or registered, so Destroy has nothing to release.
			if (Program.game.LowEffects)
			{
				bToBeDestroyed = true;
				return;
			}

			xTransform = new TransformComponent(new Vector2(recAffectedArea.X, recAffectedArea.Y));

			xRenderComponent = new RC(recAffectedArea, lxTransforms, fFadeSpeed);
			xRenderComponent.xTransform = xTransform;


			// RC is drawn through the shadow layer at 1000, not the sorted layers.
			Program.game.xRenderMaster.RegisterShadowLayer(xRenderComponent, 1000);
		}

		public override void Destroy()
		{
			bToBeDestroyed = true;
			if (xRenderComponent == null) return;
			(xRenderComponent as RC).rt2DCurrent.Dispose();
			(xRenderComponent as RC).rt2DWaiting.Dispose();
			Program.game.xRenderMaster.RemoveFromPrerenderQueue(xRenderComponent as RC);
		}

		public override void Update()
		{
			if (bToBeDestroyed) return;

			xRenderComponent.Update();
		}
	}
}
