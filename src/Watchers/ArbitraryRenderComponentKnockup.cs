/*
 * Animates a render component's vertical render offset as an arc, with an optional shadow and
 * ghost trail, and marks the watcher for destruction when it lands. Each Update adds
 * fVelocityChangeDerivate to the acceleration, the acceleration to the velocity and the velocity
 * to v2OffsetRenderPos.Y; negative offsets are above the landing height.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using SoG;


namespace Watchers
{
	public class ArbitraryRenderComponentKnockup : Watcher
	{
		public RenderComponent xRC;
		public float fVelocityY;
		public float fVelocityChangeY;
		public float fVelocityChangeDerivate;
		public float fDestroyAtOffset;	// should be LTE 0
		public Utility.BaseFunction delOnLanding;
		public int iAnimationOnLanding = -1;

		public StaticRenderComponent rcShadow;
		public bool bSpawnTrails = true;


		public ArbitraryRenderComponentKnockup( RenderComponent xRC, float fVelocityY, float fVelocityChangeY,
			float fVelocityChangeDerivate = 0f, float fDestroyAtOffset = 0f, string sShadowAssetPath = "" )
		{
			this.xRC = xRC;
			this.fVelocityChangeY = fVelocityChangeY;
			this.fVelocityY = fVelocityY;
			this.fVelocityChangeDerivate = fVelocityChangeDerivate;
			this.fDestroyAtOffset = fDestroyAtOffset;

			if ( sShadowAssetPath != "" )
			{
				// The shadow follows xRC's own transform and is registered at construction rather
				// than in OnAdd.
				rcShadow = new StaticRenderComponent( CAS.RegionContent.Load<Texture2D>( sShadowAssetPath ), xRC.xTransform );
				Program.game.xRenderMaster.RegisterShadowLayer( rcShadow, 60 );
			}
		}

		public override void Update()
		{
			fVelocityChangeY += fVelocityChangeDerivate;
			fVelocityY += fVelocityChangeY;
			xRC.v2OffsetRenderPos.Y += fVelocityY;

			if ( rcShadow != null )
			{
				// Shadow alpha and scale grow with height, capped at 0.7: offset -10 gives 0.5,
				// and -14 or higher gives 0.7.
				float fShadowScale = -xRC.v2OffsetRenderPos.Y / 20f;
				if ( fShadowScale > 0.7f )
				{
					fShadowScale = 0.7f;
				}
				if ( rcShadow != null )
				{
					rcShadow.fAlpha = fShadowScale;
					rcShadow.fScale = fShadowScale;
				}
			}


			// Ghost images appear only while moving up, more often when faster: every 3, 4, 5 or 6
			// game frames for speeds above 3, above 2, above 1, or less.
			if ( fVelocityY < 0f && bSpawnTrails )
			{
				if ( Math.Abs( fVelocityY ) > 3f )
				{
					if ( Program.game.iTrueFrameUpdates % 3 == 0 )
					{
						Program.game._EffectMaster_AddEffect( new VFX_GenericGhostImage( xRC.xTransform.v2Pos, xRC ) );
					}
				}
				else if ( Math.Abs( fVelocityY ) > 2f )
				{
					if ( Program.game.iTrueFrameUpdates % 4 == 0 )
					{
						Program.game._EffectMaster_AddEffect( new VFX_GenericGhostImage( xRC.xTransform.v2Pos, xRC ) );
					}
				}
				else if ( Math.Abs( fVelocityY ) > 1f )
				{
					if ( Program.game.iTrueFrameUpdates % 5 == 0 )
					{
						Program.game._EffectMaster_AddEffect( new VFX_GenericGhostImage( xRC.xTransform.v2Pos, xRC ) );
					}
				}
				else
				{
					if ( Program.game.iTrueFrameUpdates % 6 == 0 )
					{
						Program.game._EffectMaster_AddEffect( new VFX_GenericGhostImage( xRC.xTransform.v2Pos, xRC ) );
					}
				}
			}

			// Landing snaps the offset to fDestroyAtOffset, plays the landing animation if set,
			// removes the shadow, then calls delOnLanding last.
			if ( xRC.v2OffsetRenderPos.Y >= fDestroyAtOffset )
			{
				xRC.v2OffsetRenderPos.Y = fDestroyAtOffset;
				bToBeDestroyed = true;

				if ( iAnimationOnLanding >= 0 )
				{
					xRC.AsAnimated().SwitchAnimation( (ushort)iAnimationOnLanding );
				}

				if ( rcShadow != null )
				{
					rcShadow.Unregister();
				}

				if ( delOnLanding != null )
				{
					delOnLanding();
				}
			}
		}
	}
}
