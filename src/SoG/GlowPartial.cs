/*
 * Pairs a colour and a countdown with the GlowParameters it belongs to; it only stores them.
 */
namespace SoG
{
    using Microsoft.Xna.Framework;

	public class GlowPartial
	{
		public int iTimeLeft;
		public Color cColor;
		public GlowParameters xAttachedParams;

        public GlowPartial() { }
		public GlowPartial(int iTime, Color cColor, GlowParameters xAttachedParams)
		{
			this.iTimeLeft = iTime;
			this.cColor = cColor;
			this.xAttachedParams = xAttachedParams;
		}
	}
}
