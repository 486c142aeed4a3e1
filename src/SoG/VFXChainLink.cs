/*
 * Keeps one step of a chain of shader effects: an ID, an effect wrapper and an output render
 * target. The render target is built at construction with the given size, colour format and a
 * 24-bit depth, 8-bit stencil buffer. Update and Prepare are empty hooks. VFXChainLink_Basic
 * stores named floats and writes them into the effect in Prepare.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace SoG
{
	public class VFXChainLink
	{
		public RenderTarget2D rt2dOutput;
		public SpriteEffectWrapper xEffect;
		public string sID;
		public bool bDisposed;

		public virtual void Update() { }
		public virtual void Prepare() { }

		public float fAlpha = 1;
		public Color cColor = Color.White;

		public VFXChainLink(string sID, SpriteEffectWrapper xEffect, int iWidth, int iHeight)
		{
			this.sID = sID;
			this.xEffect = xEffect;
			rt2dOutput = new RenderTarget2D(Program.GetTheGame().GraphicsDevice, iWidth, iHeight, false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);
		}
	}

	public class VFXChainLink_Basic : VFXChainLink
	{
		public Dictionary<string, float> dsfParameters = new Dictionary<string, float>();

		/// <summary>
		/// The indexer overwrites an existing key, so repeated names keep the last value.
		/// </summary>
		public void AddParameter(string sKey, float fValue)
		{
			dsfParameters[sKey] = fValue;
		}

		public VFXChainLink_Basic(string sID, SpriteEffectWrapper xEffect, int iWidth, int iHeight)
			: base(sID, xEffect, iWidth, iHeight)
		{

		}

		/// <summary>
		/// Every stored key should match a parameter name of the wrapped effect, because each one
		/// is looked up by name.
		/// </summary>
		public override void Prepare()
		{
			foreach(KeyValuePair<string, float> xPair in dsfParameters)
			{
				xEffect.xEffect.Parameters[xPair.Key].SetValue(xPair.Value);
			}
		}
	}
}
