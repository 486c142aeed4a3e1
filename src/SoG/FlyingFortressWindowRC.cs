/*
 * Draws a window wall decoration that shows a sky with three clouds drifting sideways. Render
 * draws the frame, then fills a 32 by 27 sky rectangle inset 4 pixels from the frame's corner. It
 * then draws the clouds between the begin and end stencil calls, which are given that rectangle,
 * so those two calls must stay paired. Cloud placement comes from the in-game frame counter and
 * the window's world position.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace SoG
{
	public class FlyingFortressWindowRC : RenderComponent
	{
		public Texture2D txWindow;
		public Color cSkyColor;

		public Vector2 v2Offset = Vector2.Zero;

		public Texture2D txBigCloud, txMediumCloud, txSmallCloud;

		public FlyingFortressWindowRC(ContentManager Content)
		{
			txWindow = Content.Load<Texture2D>("Sprites/Environment/PlayerHome/Walldecor/Walldecor_WindowFlyingFortress");
			txBigCloud = Content.Load<Texture2D>("Sprites/Environment/PlayerHome/Walldecor/Walldecor_WindowFlyingFortressCloud03");
			txMediumCloud = Content.Load<Texture2D>("Sprites/Environment/PlayerHome/Walldecor/Walldecor_WindowFlyingFortressCloud02");
			txSmallCloud = Content.Load<Texture2D>("Sprites/Environment/PlayerHome/Walldecor/Walldecor_WindowFlyingFortressCloud01");
			cSkyColor = new Color(141, 245, 248);
		}

		public override void Render(SpriteBatch spriteBatch)
		{
			Vector2 v2RealPos = xTransform.v2Pos + v2OffsetRenderPos + v2Offset;
			spriteBatch.Draw(txWindow, v2RealPos - xCamera.v2TopLeft, Color.White);
			Rectangle recSky = new Rectangle((int)(v2RealPos.X - xCamera.v2TopLeft.X) + 4, (int)(v2RealPos.Y - xCamera.v2TopLeft.Y) + 4, 32, 27);
			spriteBatch.Draw(RenderMaster.txNoTex, recSky, cSkyColor);

			Program.game._RenderMaster_BeginStencil(recSky);

			uint uliXMovement = (Program.game.xStateMaster.iInGameFrameUpdates + 40000U);
			// Integer division of the unsigned counter sets each layer's speed: the big cloud
			// moves one pixel left every 2 frames, the medium one every 3 and the small one every
			// 4. They wrap every 200, 180 and 150 pixels. Example for a 40-pixel-wide cloud with
			// counter 0 and X 100: (20000 + 100) % 200 = 100, so 200 - 40 - 100 = 60; two frames
			// later it is 59.
			int iBigCloudX = 200 - txBigCloud.Width - (int)(uliXMovement / 2 + v2RealPos.X) % 200;

			int iBigCloudY = (int)(40000 - v2RealPos.Y) % (27 + txBigCloud.Height);

			int iMediumCloudX = 180 - txMediumCloud.Width - (int)(uliXMovement / 3 + v2RealPos.X) % 180;

			int iMediumCloudY = (int)(40000 - v2RealPos.Y + 5) % (27 + txMediumCloud.Height);

			int iSmallCloudX = 150 - txSmallCloud.Width - (int)(uliXMovement / 4 + v2RealPos.X) % 150;

			int iSmallCloudY = (int)(40000 - v2RealPos.Y + 12) % (27 + txSmallCloud.Height);

			// Drawn smallest first, so the big cloud ends up on top.
			spriteBatch.Draw(txSmallCloud, v2RealPos + new Vector2(iSmallCloudX, iSmallCloudY) - xCamera.v2TopLeft, Color.White);
			spriteBatch.Draw(txMediumCloud, v2RealPos + new Vector2(iMediumCloudX, iMediumCloudY) - xCamera.v2TopLeft, Color.White);
			spriteBatch.Draw(txBigCloud, v2RealPos + new Vector2(iBigCloudX, iBigCloudY) - xCamera.v2TopLeft, Color.White);

			Program.game._RenderMaster_EndStencil();
		}
	}
}
