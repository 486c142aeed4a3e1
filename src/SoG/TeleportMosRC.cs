/*
 * Draws a sprite whose distortion is confined to a stencil mask, then draws an animated overlay on
 * top. Render ends the caller's batch and runs four batches in order. The first stamps stencil 0
 * over a 640 by 360 rectangle, and the second stamps 1 through the txRamStencil shape. The third
 * draws the component texture with SelfDistortion only where the stencil is not 0. The last draws
 * a frame of txRam under the stencil state active before masking. The textures are static, so
 * every instance shares the same mask and overlay, and they are not assigned in this class.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
	public class TeleportMosRC : StaticRenderComponent
	{
		public Microsoft.Xna.Framework.Vector2 v2DistortOffset;
		public float fDistortGrade = 0.1f;
		public static Microsoft.Xna.Framework.Graphics.Texture2D txRam;
		public static Microsoft.Xna.Framework.Graphics.Texture2D txRamStencil;
		public static Microsoft.Xna.Framework.Graphics.Texture2D txStart;
		public static Microsoft.Xna.Framework.Graphics.Texture2D txStartStencil;
		public float fRamAlpha = 1f;
		private Microsoft.Xna.Framework.Graphics.GraphicsDevice graphics;

		public TeleportMosRC(Microsoft.Xna.Framework.Graphics.Texture2D p_txTextre, Microsoft.Xna.Framework.Vector2 p_v2Pos)
			: base(p_txTextre, new TransformComponent(p_v2Pos))
		{
			enType = ComponentType.StaticRenderComponent;
			this.graphics = Program.game.GraphicsDevice;
		}

		public override void Render(Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch)
		{
			spriteBatch.End();

			// Write replaces the stencil with 0 wherever a pixel is drawn, and Read also writes,
			// replacing with 1. Restore passes only where the stencil is not 0 and keeps the
			// value.
			Microsoft.Xna.Framework.Graphics.DepthStencilState xStencilWrite = new Microsoft.Xna.Framework.Graphics.DepthStencilState();
			Microsoft.Xna.Framework.Graphics.DepthStencilState xStencilRead = new Microsoft.Xna.Framework.Graphics.DepthStencilState();
			Microsoft.Xna.Framework.Graphics.DepthStencilState xStencilRestore = new Microsoft.Xna.Framework.Graphics.DepthStencilState();
			
			xStencilWrite.StencilFunction = Microsoft.Xna.Framework.Graphics.CompareFunction.Always;
			xStencilWrite.StencilEnable = true;
			xStencilWrite.ReferenceStencil = 0;
			xStencilWrite.StencilPass = Microsoft.Xna.Framework.Graphics.StencilOperation.Replace;
						
			xStencilRead.StencilFunction = Microsoft.Xna.Framework.Graphics.CompareFunction.Always;
			xStencilRead.StencilEnable = true;
			xStencilRead.ReferenceStencil = 1;
			xStencilRead.StencilPass = Microsoft.Xna.Framework.Graphics.StencilOperation.Replace;

			xStencilRestore.StencilFunction = Microsoft.Xna.Framework.Graphics.CompareFunction.NotEqual;
			xStencilRestore.StencilEnable = true;
			xStencilRestore.ReferenceStencil = 0;
			xStencilRestore.StencilPass = Microsoft.Xna.Framework.Graphics.StencilOperation.Keep;
						
			// The device's blend and stencil states are saved on RenderMaster so that the last
			// batch can draw under the caller's original stencil state.
			RenderMaster.oldBlendState = this.graphics.BlendState;

			RenderMaster.oldStencilState = this.graphics.DepthStencilState;

			this.graphics.BlendState = RenderMaster.maskStencilBlendState;
			this.graphics.DepthStencilState = xStencilRead;

			spriteBatch.Begin(SpriteSortMode.Deferred, RenderMaster.maskStencilBlendState, SamplerState.PointClamp, xStencilWrite, null, Program.game.dsxEffects["OpaqueOnly"].xEffect);
			// Resetting the stencil to 0 over the whole 640 by 360 area first means only the mask
			// drawn next can let distortion through there.
			spriteBatch.Draw(RenderMaster.txNoTex, new Microsoft.Xna.Framework.Rectangle(0, 0, 640, 360), Microsoft.Xna.Framework.Color.White);
			spriteBatch.End();


			spriteBatch.Begin(SpriteSortMode.Deferred, RenderMaster.maskStencilBlendState, SamplerState.PointClamp, xStencilRead, null, Program.game.dsxEffects["OpaqueOnly"].xEffect);
			// Uses the same position maths as the main draw, so the mask lines up with the sprite.
			// That is the world position plus the render offset, minus the camera top-left times
			// the parallax factor, each rounded to whole pixels.
			spriteBatch.Draw(TeleportMosRC.txRamStencil, Utility.Vector2_ToInts(this.xTransform.v2Pos + this.v2OffsetRenderPos) - Utility.Vector2_ToInts(this.xCamera.v2TopLeft * this.v2ParallaxFactor), default, this.cColor * this.fAlpha, this.fRotation, this.v2Offset, this.v2Scale, this.enSpriteEffect, 0);
			spriteBatch.End();

			this.graphics.BlendState = RenderMaster.oldBlendState;
			this.graphics.DepthStencilState = xStencilRestore;

			spriteBatch.Begin(SpriteSortMode.Deferred, RenderMaster.oldBlendState, SamplerState.PointClamp, xStencilRestore, null, Program.game.dsxEffects["SelfDistortion"].xEffect);

			// The distortion map here is fixed to this asset name, unlike the field-driven map in
			// the other distortion components.
			Program.game.GraphicsDevice.Textures[1] = Program.game.Content.Load<Texture2D>("distortiontest");
			Program.game.GraphicsDevice.SamplerStates[1] = SamplerState.PointClamp;

			Program.game.dsxEffects["SelfDistortion"].xEffect.Parameters["distortGrade"].SetValue(this.fDistortGrade);
			Program.game.dsxEffects["SelfDistortion"].xEffect.Parameters["distortMapOffset"].SetValue(this.v2DistortOffset);

			spriteBatch.Draw(this.txTexture, Utility.Vector2_ToInts(this.xTransform.v2Pos + this.v2OffsetRenderPos) - Utility.Vector2_ToInts(this.xCamera.v2TopLeft * this.v2ParallaxFactor), default, this.cColor * this.fAlpha, this.fRotation, this.v2Offset, this.v2Scale, this.enSpriteEffect, 0);
			spriteBatch.End();

			// The overlay advances one frame every 4 true frame updates, cycling through 8 frames
			// that are 100 pixels wide. For example, 37 updates gives 37 / 4 = 9, then 9 % 8 = 1,
			// so the source rectangle starts at x 100.
			int iRenderSlot = Program.game.iTrueFrameUpdates / 4;
			iRenderSlot = iRenderSlot % 8;
			Rectangle xRectangle = new Rectangle(100 * iRenderSlot, 0, 100, 100);

			// This batch uses the saved stencil state, so the mask does not clip the overlay, and
			// it uses fRamAlpha instead of fAlpha. It is left open in place of the caller's batch
			// that was ended on entry.
			spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, RenderMaster.oldStencilState, null);
			spriteBatch.Draw(TeleportMosRC.txRam, Utility.Vector2_ToInts(this.xTransform.v2Pos + this.v2OffsetRenderPos) - Utility.Vector2_ToInts(this.xCamera.v2TopLeft * this.v2ParallaxFactor), new Microsoft.Xna.Framework.Rectangle?(xRectangle), this.cColor * this.fRamAlpha, this.fRotation, this.v2Offset, this.v2Scale, this.enSpriteEffect, 0);

		}

		/// <summary>
		/// Empty override, so this component adds nothing to reflections.
		/// </summary>
		public override void ReflectionRender(Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch)
		{

		}
	}
}
