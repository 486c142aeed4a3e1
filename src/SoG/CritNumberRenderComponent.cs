/*
 * Draws a string of digits as crit numerals, each from a per-digit texture in
 * HudRenderComponent.txCritNumbers. The sheet column and the spacing come from a counter that
 * Update advances once per frame. Render centres the row on the transform position and draws one
 * digit at a time, optionally wrapping each draw in a shader effect.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class CritNumberRenderComponent : RenderComponent
    {
        public string sNumbersAsString;

        public Texture2D[] txTileset;

        public Vector2 v2Offset;
        public int iCounter;

        public override void Update()
        {
            iCounter++;
        }

        public override void Render(SpriteBatch spriteBatch)
        {
            int wid = 15;
            Vector2 v2ori = new Vector2(7,10);

            // Each column lasts four frames: counter 0-3 gives column 0 with spacing 9, 4-7 column
            // 1 with 15, 8-11 column 2 with 11, and 12-15 column 3 with 13. From 16 on it stays on
            // column 3 with the initial spacing of 15.
            int offset = this.iCounter / 4;
            if(offset == 0)
            {
                wid = 9;
            }
            else if (offset == 1)
            {
                wid = 15;
            }
            else if(offset == 2)
            {
                wid = 11;
            }
            else if (offset == 3)
            {
                wid = 13;
            }
            else
            {
                offset = 3;
            }

            // wid / 2 is integer division, so three digits at spacing 15 and scale 1 start 21 left
            // and 12 up of the position.
            Vector2 v2Start = this.xTransform.v2Pos -
                new Vector2(sNumbersAsString.Length * (wid / 2),
                12) *
                fScale;

            
            for (int i = 0; i < this.sNumbersAsString.Length; i++)
            {
                if (this.xEffectWrapper != null)
                {
                    // Ending and restarting the batch lets the shader and its float parameters
                    // apply to this one digit; afterwards a plain deferred, alpha-blended,
                    // point-clamped batch is begun again.
                    spriteBatch.End();
                    foreach (KeyValuePair<string, float> kvp in this.dsfFloatShaderParameters)
                    {
                        xEffectWrapper.xEffect.Parameters[kvp.Key].SetValue(kvp.Value);
                    }//for each parameter
                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null, this.xEffectWrapper.xEffect);
                }//if using an effect
                // The character's numeric value indexes the texture array. The source rectangle is
                // the 15 by 20 cell at x = column * 15, drawn about the fixed origin (7, 10)
                // relative to the camera's top-left.
                spriteBatch.Draw(HudRenderComponent.txCritNumbers[(int)Char.GetNumericValue(sNumbersAsString[i])], Utility.Vector2_ToInts(v2Start) - xCamera.v2TopLeft, new Rectangle(offset * 15, 0, 15, 20), cColor * fAlpha, fRotation, v2ori, fScale, SpriteEffects.None, 0);
               if (this.xEffectWrapper != null)
               {
                   spriteBatch.End();
                   spriteBatch.Begin(SpriteSortMode.Deferred,
                       BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);
               }
               v2Start.X += wid  * fScale;
            }
           
        }
    }
}
