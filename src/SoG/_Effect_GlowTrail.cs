/*
 * Wraps a GlowTrailRenderComponent as an effect. The constructor places it at the given position
 * with the texture, color, trail length, trail count and loop length, and registers it below the
 * sorted layer. Update advances the component and then runs the base update.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
	public class _Effect_GlowTrail : IEffect
	{
		public Vector2 v2TravelDirSpeedFactor = new Vector2(1f, 1f);
		protected Vector2 v2TravelDirSpeed;
		protected float fSpeedMod = 1.0f;
		public int iFadeBeforeEnd;
		protected int iSurviveTime;
		protected int iCounter;
		public float fRotationMod;
		private bool bAddedSand = false;

		public _Effect_GlowTrail(Texture2D txTexture, Vector2 v2Position, Color cTrailColor, float fTrailLength, int iTrails, int iLoopLength)
		{
			GlowTrailRenderComponent _GlowTrailRenderComponent = new GlowTrailRenderComponent(txTexture, new TransformComponent(v2Position), 0.05f);
			_GlowTrailRenderComponent.cGlowColor = cTrailColor;
			_GlowTrailRenderComponent.iTrails = iTrails;
			_GlowTrailRenderComponent.fLength = fTrailLength;
			_GlowTrailRenderComponent.iLoopLength = iLoopLength;
			_GlowTrailRenderComponent.v2Offset = Vector2.Zero;
			this.xRenderComponent = _GlowTrailRenderComponent;
			Program.game.xRenderMaster.RegisterBelowSorted(_GlowTrailRenderComponent);
		}

		public override void Update()
		{
			// The component is advanced before base.Update, so the base logic sees this frame's
			// state.
			this.xRenderComponent.Update();
			base.Update();
		}

		/// <summary>
		/// Clone returns null, so callers never get a copy of this effect.
		/// </summary>
		public override IEffect Clone() { return null; }
	}
}
