/*
 * Draws a row of cells from one tileset texture, one per rectangle in lrecCellsToRender, centred
 * on the transform position. Cells are spaced iNumberWidth times the scale apart. If an effect
 * wrapper is set, each cell is drawn in its own sprite batch with the wrapper's shader and float
 * parameters.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class NumberRenderComponent : RenderComponent
    {
        public Texture2D txTileset;
        public List<Rectangle> lrecCellsToRender = new List<Rectangle>();

        /// <summary>
        /// This is the draw origin for every cell.
        /// </summary>
        public Vector2 v2Offset;
        public int iNumberWidth = 10;

        public override void Render(SpriteBatch spriteBatch)
        {
            if (lrecCellsToRender.Count == 0)
                return;
            // Centres the row using the cell count and the height of the first cell. An empty list
            // draws nothing. For example, 3 digits at width 10 and scale 1 shift the start 15 px
            // left.
            Vector2 v2Start = this.xTransform.v2Pos -
                new Vector2(lrecCellsToRender.Count * iNumberWidth / 2f,
                lrecCellsToRender[0].Height/2)*
                fScale;

            for (int i = 0; i < lrecCellsToRender.Count; i++)
            {
                if (this.xEffectWrapper != null)
                {
                    // The batch is ended and restarted around each cell so the shader and its
                    // parameters apply to that draw alone. A plain deferred, alpha-blended,
                    // point-clamped batch is then begun again, so later draws still have an open
                    // batch.
                    spriteBatch.End();
                    foreach (KeyValuePair<string, float> kvp in this.dsfFloatShaderParameters)
                    {
                        xEffectWrapper.xEffect.Parameters[kvp.Key].SetValue(kvp.Value);
                    }//for each parameter
                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null, this.xEffectWrapper.xEffect);
                }//if using an effect
               // Positions are offset by the camera's top-left, and every cell uses the same tint,
               // alpha, rotation and scale.
               spriteBatch.Draw(this.txTileset, Utility.Vector2_ToInts(v2Start) - xCamera.v2TopLeft , lrecCellsToRender[i], cColor * fAlpha, fRotation, v2Offset, fScale, SpriteEffects.None, 0);

               if (this.xEffectWrapper != null)
               {
                   spriteBatch.End();
                   spriteBatch.Begin(SpriteSortMode.Deferred,
                       BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);
               }
               v2Start.X += iNumberWidth * fScale;
            }
           
        }
    }
}
