/*
 * Adds a pulsing distortion to an animated render component. Update counts down to the next pulse,
 * then sets a random strength that fades on each later update. Render draws the animation through
 * the SelfDistortion effect at that strength.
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
	public class PeriodicalDistortRC : AnimatedRenderComponent
	{
		private float fDistortGrade = 0f;
		public Vector2 v2DistortOffset;

		public float fBaseDistort = 0.1f;
		public float fRandDistort = 0.1f;

		public int iBaseInterval = 30;
		public int iRandomInterval = 120;

		public int iNextDistortAt = 120;

		public string sDistortionMap = "distortiontest4";


		public PeriodicalDistortRC(IEntity xOwnerObject) : base(xOwnerObject)
		{
		}



		public override void Update()
		{
			iNextDistortAt--;

			if (fDistortGrade > 0)
			{
				// The grade loses 10% per update and snaps to zero below 0.01; for example, 0.15
				// falls under 0.01 after 26 updates.
				fDistortGrade *= 0.9f;

				if (fDistortGrade < 0.01f)
				{
					fDistortGrade = 0;
				}
			}

			if (iNextDistortAt <= 0)
			{
				// With the defaults, the next pulse comes 30 to 149 updates later, and its grade
				// lies from 0.1 up to, but not including, 0.2.
				iNextDistortAt = CAS.RandomInVisual.Next(iRandomInterval) + iBaseInterval;
				fDistortGrade = fBaseDistort + (float)CAS.RandomInVisual.NextDouble() * fRandDistort;
			}

			base.Update();
		}

		public override void Render(SpriteBatch spriteBatch)
		{
			// The open batch is ended so that the effect and texture slot 1 apply only to this
			// draw. The plain batch reopened at the end keeps the effect off later draws.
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
