/*
 * Wraps a GlowTrailConPostRenderComponent as an effect. Both constructors set the texture,
 * position, color, trail length, trail count and loop length, then register the component below
 * the sorted layer; the second also passes fMin and fAdd to the component. Reverse forwards to the
 * component, and Update advances it before running the base update.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Linq;

namespace SoG
{
	public class _Effect_GlowTrailAfterglow : IEffect
	{
		public Vector2 v2TravelDirSpeedFactor = new Vector2(1f, 1f);
		protected Vector2 v2TravelDirSpeed;
		protected float fSpeedMod = 1.0f;
		public int iFadeBeforeEnd;
		protected int iSurviveTime;
		protected int iCounter;
		public float fRotationMod;
		private bool bAddedSand = false;

		public _Effect_GlowTrailAfterglow(Texture2D txTexture, Vector2 v2Position, Color cTrailColor, float fTrailLength, int iTrails, int iLoopLength)
		{
			GlowTrailConPostRenderComponent _GlowTrailConPostRenderComponent = new GlowTrailConPostRenderComponent(txTexture, new TransformComponent(v2Position), 0.05f);
			_GlowTrailConPostRenderComponent.cGlowColor = cTrailColor;
			_GlowTrailConPostRenderComponent.iTrails = iTrails;
			_GlowTrailConPostRenderComponent.fLength = fTrailLength;
			_GlowTrailConPostRenderComponent.iLoopLength = iLoopLength;
			_GlowTrailConPostRenderComponent.v2Offset = Vector2.Zero;
			this.xRenderComponent = _GlowTrailConPostRenderComponent;
			Program.game.xRenderMaster.RegisterBelowSorted(_GlowTrailConPostRenderComponent);
		}

		/// <summary>
		/// Same setup as the first constructor, except that fMin and fAdd are handed to the
		/// component's constructor ahead of the shared 0.05f argument.
		/// </summary>
		public _Effect_GlowTrailAfterglow(Texture2D txTexture, Vector2 v2Position, Color cTrailColor, float fTrailLength, int iTrails, int iLoopLength, float fMin, float fAdd)
		{
			GlowTrailConPostRenderComponent _GlowTrailConPostRenderComponent = new GlowTrailConPostRenderComponent(txTexture, new TransformComponent(v2Position), fMin, fAdd, 0.05f);
			_GlowTrailConPostRenderComponent.cGlowColor = cTrailColor;
			_GlowTrailConPostRenderComponent.iTrails = iTrails;
			_GlowTrailConPostRenderComponent.fLength = fTrailLength;
			_GlowTrailConPostRenderComponent.iLoopLength = iLoopLength;
			_GlowTrailConPostRenderComponent.v2Offset = Vector2.Zero;
			this.xRenderComponent = _GlowTrailConPostRenderComponent;
			Program.game.xRenderMaster.RegisterBelowSorted(_GlowTrailConPostRenderComponent);
		}

		/// <summary>
		/// Both constructors store a GlowTrailConPostRenderComponent, so the cast here finds one.
		/// </summary>
		public void Reverse()
		{
			(xRenderComponent as GlowTrailConPostRenderComponent).Reverse();
		}

		/// <summary>
		/// The component is updated before base.Update, matching the order used in the first
		/// constructor's sibling effect.
		/// </summary>
		public override void Update()
		{
			this.xRenderComponent.Update();
			base.Update();
		}

		public override IEffect Clone() { return null; }
	}
}
