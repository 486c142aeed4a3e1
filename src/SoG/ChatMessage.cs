/*
 * Holds one chat line's text and colour plus its age and draw alpha, which ChatWindow.Update
 * advances and fades out.
 */
using Microsoft.Xna.Framework;

namespace SoG
{
	public class ChatMessage
	{
		public string sMessage;

		public Color cColor = Color.White;

		public float fTimeExisted;

		public float fRenderAlpha = 1f;

		public ChatMessage(string p_sMessage)
		{
			this.sMessage = p_sMessage;
		}

		public ChatMessage(string p_sMessage, Color p_cColor)
		{
			this.sMessage = p_sMessage;
			this.cColor = p_cColor;
		}
	}
}
