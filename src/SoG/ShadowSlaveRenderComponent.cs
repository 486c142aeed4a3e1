using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
	/// <summary>
	/// Draws a shadow texture that follows an animated parent component and copies its current
	/// frame, position, color, rotation and scale.
	/// </summary>
	public class ShadowSlaveRenderComponent : RenderComponent
	{

		// The component we're slaving ourselves to
		public RenderComponent xParentComponent;

		// Texture dictionary.
		public Dictionary<ushort, Texture2D> ditxTextures = new Dictionary<ushort, Texture2D>();

		public ShadowSlaveRenderComponent( RenderComponent p_xParentComponent ) {
			// Render only knows how to read frame data from these two component types, so any
			// other parent is rejected at construction.
			if ( p_xParentComponent.enType != ComponentType.AnimatedRenderComponent && p_xParentComponent.enType != ComponentType.PlayerRenderComponent) throw new Exception("ShadowSlave assigned to a non-animated component!");
			this.xParentComponent = p_xParentComponent;
		}

		/// <summary>
		/// Add a texture.
		/// </summary>
		/// <param name="i">The handle of the animation.</param>
		/// <param name="tx">The texture in question.</param>
		public void Add( ushort i, Texture2D tx ) {
			// Dictionary.Add throws if a texture is already registered for this animation handle.
			this.ditxTextures.Add( i, tx );
		}

		/// <summary>
		/// Used to execute the updating graphical logic of this Component. Custom RenderComponents should override this method, NOT SpawnRender()!
		/// </summary>
		/// <param name="spriteBatch">The SpriteBatch instance that will be used to RENDER!</param>
		public override void Render(SpriteBatch spriteBatch) {
			// Once the parent is unregistered, the shadow stops drawing without being removed
			// itself.
			if ( !this.xParentComponent.bRegistered ) return;
			if (this.xParentComponent.enType == ComponentType.AnimatedRenderComponent ) {
				AnimatedRenderComponent acPointer = (this.xParentComponent as AnimatedRenderComponent);
				// A texture must be registered for every animation the parent can play. Otherwise
				// the dictionary lookup throws.
				spriteBatch.Draw(this.ditxTextures[acPointer.iActiveAnimation], Utility.Vector2_ToInts( acPointer.xTransform.v2Pos + acPointer.v2OffsetRenderPos - xCamera.v2TopLeft ),
					new Rectangle?(acPointer.dixAnimations[acPointer.iActiveAnimation].recCurrentFrame), acPointer.cColor * acPointer.fAlpha, acPointer.fRotation, acPointer.dixAnimations[acPointer.iActiveAnimation].v2PositionOffset,
					acPointer.fScale, SpriteEffects.None, 0f);
			}
			else if ( this.xParentComponent.enType == ComponentType.PlayerRenderComponent) {
				PlayerRenderComponent acPointer = (this.xParentComponent as PlayerRenderComponent);
				spriteBatch.Draw(this.ditxTextures[acPointer.iActiveAnimation], Utility.Vector2_ToInts(acPointer.xTransform.v2Pos + acPointer.v2OffsetRenderPos - xCamera.v2TopLeft),
					new Rectangle?(acPointer.dixAnimations[acPointer.iActiveAnimation].recCurrentFrame), acPointer.cColor * acPointer.fAlpha, acPointer.fRotation, acPointer.dixAnimations[acPointer.iActiveAnimation].v2PositionOffset,
					acPointer.fScale, SpriteEffects.None, 0f);
			}
		}
	}
}
