/*
 * Draws fading single-pixel trails behind points that travel around circles. RC owns two render
 * targets the size of the affected area. Each prerender pass clears the current target, redraws
 * the previous frame dimmed by fFadeSpeed, then plots dots along each rock's arc from its saved
 * rotation to its current one. Render draws the current target on screen and swaps the two
 * targets, so the next pass fades what was just shown. The outer effect builds RC only when low
 * effects are off, and Destroy disposes both targets and leaves the prerender queue.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;

namespace SoG
{
	public class _Effect_CircularDonkeyFadingTrail : IEffect
	{
		public class RC : RenderComponent, IPreRenderable
		{
			private Rectangle recAffectedArea;
			/// <summary>
			/// Holds the frame shown last; it is faded into rt2DCurrent on the next prerender pass.
			/// </summary>
			public RenderTarget2D rt2DWaiting;
			public RenderTarget2D rt2DCurrent;
			/// <summary>
			/// Stays false until the first PreRender, so Render draws nothing and no fade is drawn
			/// before both targets hold real content.
			/// </summary>
			public bool bHasRendered;
			/// <summary>
			/// Alpha multiplier applied once per frame, so fading compounds: at 0.98 a dot keeps
			/// roughly 0.98^20 ≈ 0.67 of its opacity after 20 frames.
			/// </summary>
			public float fFadeSpeed = 0.98f;
			/// <summary>
			/// Rotation reached on the last pass for each rock, keyed like dixPhasingBarrels, used
			/// as the start of the next arc.
			/// </summary>
			public Dictionary<int, float> difSavedRotations = new Dictionary<int, float>();
			public Dictionary<int, PhaseBlockingRock_Circular> dixPhasingBarrels = new Dictionary<int, PhaseBlockingRock_Circular>();

			public RC(Rectangle recAffectedArea, List<PhaseBlockingRock_Circular> lxPhasingBarrels, float fFadeSpeed)
			{
				this.recAffectedArea = recAffectedArea;
				this.fFadeSpeed = fFadeSpeed;
				for (int i = 0; i < lxPhasingBarrels.Count; i++)
				{
					// Keys are list indexes, which is what ties each rock to its entry in
					// difSavedRotations.
					dixPhasingBarrels[i] = lxPhasingBarrels[i];
				}
				// Both targets match the area's size, so every dot must be placed relative to the
				// area's top-left corner.
				this.rt2DCurrent = new RenderTarget2D(Program.game.GraphicsDevice, recAffectedArea.Width, recAffectedArea.Height, false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);
				this.rt2DWaiting = new RenderTarget2D(Program.game.GraphicsDevice, recAffectedArea.Width, recAffectedArea.Height, false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);
				Program.game.xRenderMaster.AddToPrerenderQueue(this);
			}

			public void PreRender(SpriteBatch spriteBatch, GraphicsDevice graphics)
			{
				graphics.SetRenderTarget(this.rt2DCurrent);
				graphics.Clear(Color.Transparent);

				spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);

				if (bHasRendered)
				{
					spriteBatch.Draw(rt2DWaiting, Vector2.Zero, null, Color.White * fFadeSpeed);
				}


				foreach (KeyValuePair<int, PhaseBlockingRock_Circular> kvpRock in dixPhasingBarrels)
				{
					// Segment count is about the circumference in pixels, so one step is about one
					// pixel of arc: radius 10 gives (int)62.83 = 62 segments of 2π/62 ≈ 0.101 rad.
					int iSegments = (int)(kvpRock.Value.fRadius * 2f * (float)Math.PI);
					float fPerSeg = (float)(Math.PI * 2f) / iSegments;
					float fEnd = kvpRock.Value.fRotation;
					float fBegin;
					// A rock seen for the first time starts at its current rotation, so its first
					// pass draws no arc.
					if (difSavedRotations.ContainsKey(kvpRock.Key)) fBegin = difSavedRotations[kvpRock.Key];
					else fBegin = fEnd;

					float fApply = fBegin;
					int i = 0;
					// Steps toward fEnd one segment at a time in whichever direction closes the
					// gap, and stops once less than one segment remains.
					while (MathHelper.Distance(fApply, fEnd) >= fPerSeg)
					{
						if (fApply < fEnd) fApply += fPerSeg;
						else fApply -= fPerSeg;
						// The angle is negated unless the rock spins clockwise, and subtracting
						// the area's position makes the point local to the render target.
						Vector2 v2Window = (kvpRock.Value.v2Origin + Utility.RadiansToVector2(kvpRock.Value.bSpinClockwise ? fApply : -fApply) * kvpRock.Value.fRadius) - xTransform.v2Pos;
						v2Window.X = (float)Math.Round(v2Window.X);
						v2Window.Y = (float)Math.Round(v2Window.Y);
						spriteBatch.Draw(RenderMaster.txNoTex, v2Window, Color.White);

						// Caps the arc at 12 dots per frame; a longer swing jumps straight to
						// fEnd, so the rest of that arc is never drawn or carried over.
						if (i++ > 10)
						{
							fApply = fEnd;
							break;
						}
					}
					difSavedRotations[kvpRock.Key] = fApply;
				}

				spriteBatch.End();

				bHasRendered = true;
			}

			public override void Render(SpriteBatch spriteBatch)
			{
				// When the local player is in twilight mode, the trail is drawn only during the
				// twilight rendering pass.
				if (!bHasRendered || CAS.LocalPlayer.xEntity.bInTwilightMode && !RenderMaster.NowRenderingTwilight) return;

				spriteBatch.Draw(rt2DCurrent, xTransform.v2Pos - Program.game.xCamera.v2TopLeft, null, cColor);
				// Swapping makes the frame just drawn the one the next PreRender fades from.
				RenderTarget2D rt2DSwap = rt2DWaiting;
				rt2DWaiting = rt2DCurrent;
				rt2DCurrent = rt2DSwap;
			}
		}

		public _Effect_CircularDonkeyFadingTrail(Rectangle recAffectedArea, List<PhaseBlockingRock_Circular> lxPhasingBarrels, float fFadeSpeed = 0.98f)
		{
			if (Program.game.LowEffects)
			{
				bToBeDestroyed = true;
				return;
			}
			// The transform sits at the area's top-left and is shared with RC, which uses it both
			// for screen placement and to make dot positions local.
			xTransform = new TransformComponent(new Vector2(recAffectedArea.X, recAffectedArea.Y));

			xRenderComponent = new RC(recAffectedArea, lxPhasingBarrels, fFadeSpeed);
			xRenderComponent.xTransform = xTransform;


			Program.game.xRenderMaster.RegisterShadowLayer(xRenderComponent, 1000);
		}

		/// <summary>
		/// The flag is set first so Update stops even when low effects meant no component was ever
		/// built.
		/// </summary>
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
