using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace SoG
{
	public class HousingCarpetsRC : RenderComponent
	{
		public Texture2D txNW, txN, txNE, txW, txE, txSW, txSE, txS, txCenter;

		/// <summary>
		/// Size in tiles. Tiles are spaced iPieceWidth by iPieceHeight pixels apart, so with the
		/// defaults the bounds are 20 * iWidth by 15 * iHeight pixels.
		/// </summary>
		public int iWidth, iHeight, iPieceWidth = 20, iPieceHeight = 15;
		
		public HousingCarpetsRC()
		{

		}

		public void LoadTextures(ContentManager Content, string sBasePath)
		{ 
			txNW = Content.Load<Texture2D>(sBasePath + "A");
			txN = Content.Load<Texture2D>(sBasePath + "B");
			txNE = Content.Load<Texture2D>(sBasePath + "C");
			txW = Content.Load<Texture2D>(sBasePath + "D");
			txCenter = Content.Load<Texture2D>(sBasePath + "E");
			txE = Content.Load<Texture2D>(sBasePath + "F");
			txSW = Content.Load<Texture2D>(sBasePath + "G");
			txS = Content.Load<Texture2D>(sBasePath + "H");
			txSE = Content.Load<Texture2D>(sBasePath + "I");
		}

		public override Rectangle GetBounds()
		{
			return new Rectangle((int)xTransform.v2Pos.X, (int)xTransform.v2Pos.Y, iWidth * iPieceWidth, iHeight * iPieceHeight);
		}

		/// <summary>
		/// Every tile subtracts the camera top-left scaled by v2ParallaxFactor, and both values are
		/// rounded to whole pixels. Each tile is drawn with a zero origin, so rotation and scale
		/// act on each tile about its own corner. Example with iWidth 4 and iHeight 3 at the
		/// defaults: the top row sits at x 0, 20, 40 and 60 with y 0; the middle row is at y 15
		/// with two center tiles; the bottom row is at y 30; together they fill 80 by 45 pixels.
		/// </summary>
		public override void Render(SpriteBatch spriteBatch)
		{
			spriteBatch.Draw(txNW, Utility.Vector2_ToInts(xTransform.v2Pos) -
				Utility.Vector2_ToInts(xCamera.v2TopLeft * v2ParallaxFactor),
				null, cColor * fAlpha, fRotation, Vector2.Zero, v2Scale, enSpriteEffect, 0);

			int x = 0;
			for (int i = 1; i < iWidth - 1; i++)
			{
				x++;
				spriteBatch.Draw(txN, Utility.Vector2_ToInts(xTransform.v2Pos + new Vector2(iPieceWidth * i, 0)) -
				Utility.Vector2_ToInts(xCamera.v2TopLeft * v2ParallaxFactor),
				null, cColor * fAlpha, fRotation, Vector2.Zero, v2Scale, enSpriteEffect, 0);
			}
			// The right column sits iWidth - 1 tiles across, so with iWidth 1 it lands at x 0 on
			// top of the left column.
			spriteBatch.Draw(txNE, Utility.Vector2_ToInts(xTransform.v2Pos + new Vector2(iPieceWidth * (iWidth - 1), 0)) -
				Utility.Vector2_ToInts(xCamera.v2TopLeft * v2ParallaxFactor),
				null, cColor * fAlpha, fRotation, Vector2.Zero, v2Scale, enSpriteEffect, 0);

			for (int j = 1; j < iHeight - 1; j++)
			{
				spriteBatch.Draw(txW, Utility.Vector2_ToInts(xTransform.v2Pos + new Vector2(0, iPieceHeight * j)) -
				Utility.Vector2_ToInts(xCamera.v2TopLeft * v2ParallaxFactor),
				null, cColor * fAlpha, fRotation, Vector2.Zero, v2Scale, enSpriteEffect, 0);

				x = 0;
				for (int i = 1; i < iWidth - 1; i++)
				{
					x++;
					spriteBatch.Draw(txCenter, Utility.Vector2_ToInts(xTransform.v2Pos + new Vector2(iPieceWidth * i, iPieceHeight * j)) -
					Utility.Vector2_ToInts(xCamera.v2TopLeft * v2ParallaxFactor),
					null, cColor * fAlpha, fRotation, Vector2.Zero, v2Scale, enSpriteEffect, 0);
				}
				spriteBatch.Draw(txE, Utility.Vector2_ToInts(xTransform.v2Pos + new Vector2(iPieceWidth * (iWidth - 1), iPieceHeight * j)) -
				Utility.Vector2_ToInts(xCamera.v2TopLeft * v2ParallaxFactor),
				null, cColor * fAlpha, fRotation, Vector2.Zero, v2Scale, enSpriteEffect, 0);
			}
			spriteBatch.Draw(txSW, Utility.Vector2_ToInts(xTransform.v2Pos + new Vector2(0, iPieceHeight * (iHeight - 1))) -
				Utility.Vector2_ToInts(xCamera.v2TopLeft * v2ParallaxFactor),
				null, cColor * fAlpha, fRotation, Vector2.Zero, v2Scale, enSpriteEffect, 0);

			x = 0;
			for (int i = 1; i < iWidth - 1; i++)
			{
				x++;
				spriteBatch.Draw(txS, Utility.Vector2_ToInts(xTransform.v2Pos + new Vector2(iPieceWidth * i, iPieceHeight * (iHeight - 1))) -
				Utility.Vector2_ToInts(xCamera.v2TopLeft * v2ParallaxFactor),
				null, cColor * fAlpha, fRotation, Vector2.Zero, v2Scale, enSpriteEffect, 0);
			}
			spriteBatch.Draw(txSE, Utility.Vector2_ToInts(xTransform.v2Pos + new Vector2(iPieceWidth * (iWidth - 1), iPieceHeight * (iHeight - 1))) -
				Utility.Vector2_ToInts(xCamera.v2TopLeft * v2ParallaxFactor),
				null, cColor * fAlpha, fRotation, Vector2.Zero, v2Scale, enSpriteEffect, 0);
		
		}
	}
}
