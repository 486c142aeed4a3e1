/*
 * Drives a GUI image that falls to a line, bobs there, then speeds away and marks itself for
 * destruction. Each constructor loads the texture, binds a static render component to the shared
 * xTransform, and registers it as a GUI component with its own camera. Update then moves that
 * transform through stage 0 (fall), stage 1 (bob) and stage 2 (exit).
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
namespace SoG
{
	public class ChallengeFailYoyo : IEffect
	{
		public ChallengeFailYoyo( Vector2 v2Origin, string sAsset )
		{
			StaticRenderComponent xNewRenderComponent = new StaticRenderComponent();
			xTransform = new TransformComponent( v2Origin );
			xNewRenderComponent.xTransform = xTransform;
			xNewRenderComponent.txTexture = Program.GetTheGame().Content.Load<Texture2D>( sAsset );
			xNewRenderComponent.v2Offset = Utility.PointToVector2( xNewRenderComponent.txTexture );
			xNewRenderComponent.xCamera = new Camera();
			xRenderComponent = xNewRenderComponent;
			Program.GetTheGame().xRenderMaster.RegisterGUIRenderComponent( xRenderComponent );
			iCounter = 0;
			// Field initializers run before this body, so fMoveSpeed becomes 7 and stage 0 falls 7
			// units per update.
			fMoveSpeed = fMaxSpeed;
			
		}

		/// <summary>
		/// Same setup as the other constructor, but lowers the stopping line by iYOffset; the other
		/// constructor leaves it at 0.
		/// </summary>
		public ChallengeFailYoyo( Vector2 v2Origin, int iYOffset,  string sAsset )
		{
			StaticRenderComponent xNewRenderComponent = new StaticRenderComponent();
			xTransform = new TransformComponent( v2Origin );
			xNewRenderComponent.xTransform = xTransform;
			xNewRenderComponent.txTexture = Program.GetTheGame().Content.Load<Texture2D>( sAsset );
			xNewRenderComponent.v2Offset = Utility.PointToVector2( xNewRenderComponent.txTexture );
			xNewRenderComponent.xCamera = new Camera();
			xRenderComponent = xNewRenderComponent;
			Program.GetTheGame().xRenderMaster.RegisterGUIRenderComponent( xRenderComponent );
			iCounter = 0;
			this.iYOffset = iYOffset;
			fMoveSpeed = fMaxSpeed;
			
		}

		public override void Update()
		{
			int iFailedY = 140 + iYOffset;
			// This only fires while iCounter is 0, so once stage 2 has started counting, crossing
			// the line again cannot restart the bob.
			if ( xTransform.v2Pos.Y > iFailedY && iCounter == 0 )
			{
				iStage = 1;
			}

			if ( iStage == 1 )
			{
				float fOffset = (float)Math.Sin(( iCounter * 0.1f ));
				// Y is pinned to the line plus a sine wobble of amplitude 5; at counter 16,
				// sin(1.6) ≈ 1, so Y sits about 5 above the line.
				xTransform.v2Pos.Y = iFailedY + ( -fOffset * 5f );

				// With iTargetTurns 4, the bob ends after 72 updates; the increment below then
				// leaves stage 2 counting from 1.
				if ( iCounter == ( iTargetTurns * 18 ) )
				{
					iStage = 2;
					iCounter = 0;
				}
		
				iCounter++;
			}
			else if ( iStage == 0 )
			{

				xTransform.v2Pos.Y += fMoveSpeed;

			}
			else if ( iStage == 2 )
			{
				iCounter++;

				// Speed grows by 0.2 per update, giving 0.4 on the first stage-2 update and 1.0 at
				// counter 5.
				xTransform.v2Pos.Y += iCounter / 5.0f;
			}
		
		

			if ( xRenderComponent.xTransform.v2Pos.Y > 600.0f || xRenderComponent.xTransform.v2Pos.Y < -600.0f || iCounter >= 500 )
			{
				
				bToBeDestroyed = true;
				return;
			}
		}

		public string sAsset;
		public int iCounter;
		public int iStage;
		public int iYOffset;
		public int iTargetTurns = 4;
		public float fMaxSpeed = 7f;
		public int iFirstTurn = 30;
		public float fMoveSpeed = 1f;
		public int iPauseFrame = -1;

		public PlayerRenderComponent xPRC;
	}
}
