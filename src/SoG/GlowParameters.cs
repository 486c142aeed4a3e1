/*
 * Holds the settings a glow shader needs, and animates its intensity over time. A constructor
 * fills the colour, width and falloff, and builds four sample offsets one texel up, down, right
 * and left. SetExtraInfo then supplies the pulse range, cycle length and fade times. Update,
 * called once per tick, turns the counter into a triangle-wave intensity with an optional fade-in
 * and fade-out. SetEffectParameters pushes the current values into an Effect. Update does nothing
 * while bControlsOverridden is true, which is the default, so callers must clear it for the pulse
 * to run.
 */
namespace SoG
{
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Graphics;

	/// <summary>
	/// Parameters for the glow effect.
	/// </summary>
	public class GlowParameters
	{
		/// <summary>
		/// The glow widths of the three charge levels of a pulsating spell glow.
		/// </summary>
		public enum GlowEffectType
		{
			PulsatingPenta = 1,
			PulsatingOctoot = 2,
			PulsatingHexadeca = 3,
		}

		public bool bIsActive;
		public Vector2[] av2SampleOffsets;
		public float fIntensity;
		public Color cGlowCol = Color.White;
		public int iWidth;
		public float[] afFalloff;

		public int iCounter;
		public int iFadeOutCounter;

		public float fThreshold = 1f;
		public float fMaxIntensity = 1f;
		public float fMinIntensity;
		public int iFadeInTarget;
		public int iFadeOutTarget;

		/// <summary>
		/// Length in Update ticks of one full rise and fall; Update takes the counter modulo this,
		/// so it must not be zero.
		/// </summary>
		public int iGlowCycle = 120;

		public bool bControlsOverridden = true;
		public bool bFadeOut;


		public GlowParameters() { }
		public GlowParameters(Color cGlowCol, Texture2D txTexelMeasureTex, float fIntensity, int iWidth, params float[] afFalloff)
		{
			Vector2 texelSize;
			if (txTexelMeasureTex != null)
			{
				texelSize = new Vector2(1f / txTexelMeasureTex.Width, 1f / txTexelMeasureTex.Height);
			}
			else
			{
				texelSize = Vector2.Zero;
			}
			this.cGlowCol = cGlowCol;
			// Min, max and current start equal, so the pulse has no amplitude until SetExtraInfo
			// sets a range.
			this.fIntensity = fMinIntensity = fMaxIntensity = fIntensity;
			this.iWidth = iWidth;
			this.afFalloff = afFalloff;
			// A null texture gives a zero texel size, so all four offsets are zero.
			av2SampleOffsets = new Vector2[]{
				new Vector2(0, 1) * texelSize,
				new Vector2(0, -1) * texelSize,
				new Vector2(1, 0) * texelSize,
				new Vector2(-1, 0) * texelSize};
			this.bIsActive = true;
		}
		public GlowParameters(Color cGlowCol, Vector2 v2TexelSize, float fIntensity, int iWidth, params float[] afFalloff)
		{
			this.cGlowCol = cGlowCol;
			this.fIntensity = fMinIntensity = fMaxIntensity = fIntensity;
			this.iWidth = iWidth;
			this.afFalloff = afFalloff;
			av2SampleOffsets = new Vector2[]{
				new Vector2(0, 1) * v2TexelSize,
				new Vector2(0, -1) * v2TexelSize,
				new Vector2(1, 0) * v2TexelSize,
				new Vector2(-1, 0) * v2TexelSize};
			this.bIsActive = true;
		}

		/// <summary>
		/// Cancels a pending fade-out and restarts its count; the pulse counter keeps running.
		/// </summary>
		public void Refresh()
		{
			bFadeOut = false;
			iFadeOutCounter = 0;
		}

		public void SetExtraInfo(float fThreshold, int iFadeInTime, int iFadeOutTime, float fMinIntensity, float fMaxIntensity, int iCycleTime)
		{
			this.fThreshold = fThreshold;
			iFadeInTarget = iFadeInTime;
			iFadeOutTarget = iFadeOutTime;
			this.fMinIntensity = fMinIntensity;
			this.fMaxIntensity = fMaxIntensity;
			this.iGlowCycle = iCycleTime;
		}

		/// <summary>
		/// Update glow timing things.
		/// </summary>
		public void Update()
		{
			if (this.bControlsOverridden)
			{
				return;
			}
			iCounter++;

			#region Formula Yes!

			float fCyclePos = 1f;
			// Triangle wave over one cycle: with iGlowCycle 120, a count of 30 gives 0.5, 60 gives
			// the peak 1, and 90 gives 0.5 again on the way down.
			int iCountTemp = iCounter % iGlowCycle;
			if (iCountTemp < iGlowCycle / 2)
			{
				fCyclePos = iCountTemp / (float)(iGlowCycle / 2f);
			}
			else
			{
				fCyclePos = 1f - ((iCountTemp - iGlowCycle / 2) / (float)(iGlowCycle / 2f));
			}
			fIntensity = fMinIntensity + (fMaxIntensity - fMinIntensity) * fCyclePos;
			// Fade-in ramps the pulse from zero: with iFadeInTarget 40, tick 10 scales it by 0.25.
			// A target of 0 skips the ramp, since the counter is already at least 1.
			if (iCounter < iFadeInTarget)
			{
				fIntensity *= iCounter / (float)iFadeInTarget;
			}

			if (bFadeOut == true)
			{
				iFadeOutCounter++;
				// With iFadeOutTarget 30, tick 15 of the fade halves the intensity; the glow turns
				// inactive once the count passes the target.
				fIntensity *= 1 - (iFadeOutCounter / (float)iFadeOutTarget);
				if (iFadeOutCounter > iFadeOutTarget)
				{
					bIsActive = false;
				}
			}

			#endregion
		}
		public void FadeOut()
		{
			this.bFadeOut = true;
		}

		/// <summary>
		/// Change the sample offsets to reflect the given texture.
		/// </summary>
		public void SetNewOffsets(Texture2D txTexelMeasureTex)
		{
			Vector2 texelSize = new Vector2(1f / txTexelMeasureTex.Width, 1f / txTexelMeasureTex.Height);
			this.av2SampleOffsets = new Vector2[]{
				new Vector2(0, 1) * texelSize,
				new Vector2(0, -1) * texelSize,
				new Vector2(1, 0) * texelSize,
				new Vector2(-1, 0) * texelSize};
		}

		public void SetEffectParameters(Effect xEffect)
		{
			// Parameters are looked up by name, so the effect must declare each of these five.
			xEffect.Parameters["SampleOffsets"].SetValue(this.av2SampleOffsets);
			xEffect.Parameters["Width"].SetValue(this.iWidth);
			xEffect.Parameters["Intensity"].SetValue(this.fIntensity);
			xEffect.Parameters["Falloff"].SetValue(this.afFalloff);
			xEffect.Parameters["LolCol"].SetValue(this.cGlowCol.ToVector4());
		}
	}
}
