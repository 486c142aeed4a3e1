/*
 * Draws one static texture at a fixed world position with additive blending. The sprite batch is
 * switched to additive for the draw and then back to deferred alpha blending. Both the position
 * and the camera's top-left corner are rounded to ints before subtraction.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class NonAdditiveRenderComponent : RenderComponent
    {
        public Texture2D txTexture;
        public Vector2 v2TopLeftPosition;

        public override void Render(SpriteBatch spriteBatch)
        {
            spriteBatch.End();
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive, SamplerState.PointClamp, DepthStencilState.Default, null, null);
            
            spriteBatch.Draw(txTexture, Utility.Vector2_ToInts(v2TopLeftPosition) - Utility.Vector2_ToInts(xCamera.v2TopLeft), null, Color.White*fAlpha, 0, Vector2.Zero, 1, SpriteEffects.None, 0);

            
            spriteBatch.End();
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null, null);
        }

        /// <summary>
        /// The component is marked as a static render component and draws its texture at the given
        /// top-left world position.
        /// </summary>
        public NonAdditiveRenderComponent(Texture2D p_txTextre, Vector2 p_v2Pos)
        {
            txTexture = p_txTextre;
            enType = RenderComponent.ComponentType.StaticRenderComponent;
            v2TopLeftPosition = p_v2Pos;
        }
    }
}
