/*
 * Puts the same pulsing distortion on a single static texture. Update schedules random pulses and
 * fades their strength between them. Render wraps the base draw in a batch that uses the
 * SelfDistortion effect.
 */
#region USING_DIRECTIVES


using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;


#endregion

namespace SoG
{
	public class StaticDistortRC : StaticRenderComponent
	{
		private float fDistortGrade = 0f;
		public Vector2 v2DistortOffset;

		public float fBaseDistort = 0.1f;
		public float fRandDistort = 0.1f;

		public int iBaseInterval = 30;
		public int iRandomInterval = 120;

		public int iNextDistortAt = 120;

		public string sDistortionMap = "distortiontest4";

		public StaticDistortRC(Texture2D txTexture, TransformComponent xTransform) : base(txTexture, xTransform)
		{

		}

		public override void Update()
		{
			// Counts update ticks; a new pulse fires when the counter reaches zero.
			iNextDistortAt--;

			if (fDistortGrade > 0)
			{
				// Each update scales the strength by 0.9. Below 0.01 it is set to 0, so the shader
				// gets exactly zero instead of a tiny value forever.
				fDistortGrade *= 0.9f;

				if (fDistortGrade < 0.01f)
				{
					fDistortGrade = 0;
				}
			}

			if (iNextDistortAt <= 0)
			{
				// With the defaults, pulses come 30 to 149 updates apart, at a strength from 0.1
				// up to, but not including, 0.2.
				iNextDistortAt = CAS.RandomInVisual.Next(iRandomInterval) + iBaseInterval;
				fDistortGrade = fBaseDistort + (float)CAS.RandomInVisual.NextDouble() * fRandDistort;
			}

			base.Update();
		}

		public override void Render(SpriteBatch spriteBatch)
		{
			// The caller's batch is ended and later reopened without an effect, so only the base
			// draw runs through SelfDistortion.
			spriteBatch.End();

			spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.AnisotropicClamp, DepthStencilState.Default, null, Program.game.dsxEffects["SelfDistortion"].xEffect);

			Program.game.GraphicsDevice.Textures[1] = Program.game.Content.Load<Texture2D>(sDistortionMap);
			Program.game.GraphicsDevice.SamplerStates[1] = SamplerState.PointClamp;

			Program.game.dsxEffects["SelfDistortion"].xEffect.Parameters["distortGrade"].SetValue(fDistortGrade);
			Program.game.dsxEffects["SelfDistortion"].xEffect.Parameters["distortMapOffset"].SetValue(v2DistortOffset);

			base.Render(spriteBatch);

			spriteBatch.End();

			spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null, null);

		}
	}
}
