/*
 * Draws a wrapped render component through the ColorReplace shader, loaded with the clothing
 * colours of the given player's entity, so that component is recoloured to match the player.
 */
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class RecolorWrapperRC : RenderComponent
    {
        public RenderComponent xParentComponent;
        public PlayerView xView;

        public RecolorWrapperRC(RenderComponent p_xParentComponent, PlayerView xView)
        {
            xParentComponent = p_xParentComponent;
            this.xView = xView;
        }

        public override void Render(SpriteBatch spriteBatch)
        {
            // The caller must already have begun a batch. It is ended here so the shader can be
            // set, and a plain batch without an effect is begun again before returning so the
            // caller can keep drawing.
            spriteBatch.End();

            RenderMaster.ChangeClothingSetInShader(
                Program.GetTheGame().dsxEffects["ColorReplace"].xEffect, xView.xEntity.xRenderComponent.av4ClothingColors);

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default,
                null, Program.GetTheGame().dsxEffects["ColorReplace"].xEffect);
                
            xParentComponent.Render(spriteBatch);

            spriteBatch.End();

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default,
                null);
            //restore general effect!
        }
    }
}
