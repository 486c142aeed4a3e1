/*
 * Draws a room's floor by tiling a floor texture over an area a few cells wider and taller than
 * the house, then overlays darkness at each upward doorway. When the walls component supplies a
 * bottom border texture, it also draws that strip in cell-wide slices. Floor and border textures
 * can be swapped per render pass through dictionaries keyed by the current pass. Like the darkness
 * component, it restarts the caller's sprite batch before drawing, and it applies the component's
 * colour, alpha, rotation, scale, sprite effect and camera parallax to every draw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
namespace SoG
{
    public class HousingFloorRC : RenderComponent
    {
        public House xParentHouse;
        public Texture2D txTexture;
        /// <summary>
        /// Per-pass floor overrides; any pass missing here falls back to txTexture.
        /// </summary>
        public Dictionary<RenderMaster.PlayfieldRenderPass, Texture2D> dentxAlternateTextures = new Dictionary<RenderMaster.PlayfieldRenderPass, Texture2D>();
        
        /// <summary>
        /// txTexture is not set here and must be assigned before Render, which divides by its size.
        /// </summary>
        public HousingFloorRC(House xParentHouse)
        {
            this.xParentHouse = xParentHouse;

        }

        public override void Render(SpriteBatch spriteBatch)
        {
            //Restart the sprite batch with the correct blend state so we can have black in this render
            spriteBatch.End();
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);


            //Render main floor contents
            Texture2D floor = txTexture;
            Color cDarkColor = xParentHouse.xHouseBagman.cDarknessColor;
            if (dentxAlternateTextures.ContainsKey(RenderMaster.enCurrentPass))
            {
                floor = dentxAlternateTextures[RenderMaster.enCurrentPass];
            }
            int plusWidthL = 0;
            int plusWidthR = 0;
            if (xParentHouse.lxDoorPlacementsLeft.Count > 0)
            {
                plusWidthL = 1;
            }
            if (xParentHouse.lxDoorPlacementsRight.Count > 0)
            {
                plusWidthR = 1;
            }
            plusWidthL = 1;
            // With plusWidthL at 1, the area is house width plus 2 or 3 cells; e.g. 10 cells of 16
            // pixels with right doors present gives (10 + 3) × 16 = 208.
            int iFullWidth = (xParentHouse.byHouseWidth + Math.Min(3, plusWidthL + plusWidthR + 1)) * (int)xParentHouse.v2CellSize.X;
            int iFullHeight = (xParentHouse.byHouseHeight + 4) * (int)xParentHouse.v2CellSize.Y;
            // One extra tile in each direction covers any remainder; e.g. 208 / 64 + 1 = 4 tiles
            // across.
            int iWidth = iFullWidth / floor.Width + 1;
            int iHeight = iFullHeight / floor.Height + 1;
            for (int iX = 0; iX < iWidth; iX++)
            {
                for (int iY = 0; iY < iHeight; iY++)
                {
                    int iXMax = floor.Width;
                    int iYMax = floor.Height;
                    // The last tile is cropped so drawing stops at the full width; tile 3 of width
                    // 64 would reach 256, so it keeps 64 - 48 = 16 columns.
                    if ((iX + 1) * floor.Width > iFullWidth)
                    {
                        iXMax = floor.Width - ((iX + 1) * floor.Width - iFullWidth);
                    }
                    if ((iY + 1) * floor.Height > iFullHeight)
                    {
                        iYMax = floor.Height - ((iY + 1) * floor.Height - iFullHeight);
                    }
                    // The floor starts 1.5 cells left of the room origin and, after the next line,
                    // 2 cells plus 4 pixels above it.
                    Vector2 v2Origin = xTransform.v2Pos - xParentHouse.v2CellSize * 1.5f;
                    v2Origin.Y -= (xParentHouse.v2CellSize.Y / 2.0f + 4.0f);
                    if (plusWidthL == 0)
                    {
                        v2Origin.X += (xParentHouse.v2CellSize.X * 1.0f);
                    }


                    // The camera offset is scaled by the parallax factor, and each tile is lifted
                    // one pixel.
                    spriteBatch.Draw(floor, Utility.Vector2_ToInts(v2Origin - xCamera.v2TopLeft * v2ParallaxFactor) + new Vector2(iX * floor.Width, iY * floor.Height - 1),
                        new Rectangle(0, 0, iXMax, iYMax), cColor * fAlpha, fRotation, Vector2.Zero, v2Scale, enSpriteEffect, 0.0f);
                }
            }

            //Render the top door regions
            Texture2D txTopDarkness = House.txTopDoorDarkness;
            foreach (House.DoorWay xDoor in xParentHouse.lxDoorPlacementsUp)
            {
                int iDoorway = xDoor.byPosition;
                // With the origin at the texture's bottom, the darkness rises above the room's top
                // edge at the doorway's column.
                spriteBatch.Draw(txTopDarkness, new Vector2(xTransform.v2Pos.X + xParentHouse.v2CellSize.X * iDoorway, xTransform.v2Pos.Y) - Utility.Vector2_ToInts(xCamera.v2TopLeft * v2ParallaxFactor), null,
                    cColor * fAlpha, fRotation, new Vector2(0, txTopDarkness.Height), v2Scale, enSpriteEffect, 0.0f);
            }

            //Render any custom obstructions
            if (xParentHouse.xWallsRC.txBotBorderTexture != null)
            {
                Texture2D border = xParentHouse.xWallsRC.txBotBorderTexture;
                if (xParentHouse.xWallsRC.dentxBotBorderAlternateTextures.ContainsKey(RenderMaster.enCurrentPass))
                {
                    border = xParentHouse.xWallsRC.dentxBotBorderAlternateTextures[RenderMaster.enCurrentPass];
                }
                // Source rows start at minus the offset's Y, so the slice height grows by that
                // offset and still ends at the texture's bottom.
                int height = border.Height + (int)xParentHouse.xWallsRC.v2BotBorderOffset.Y;
                int LastX = 0;
                int cellSize = (int)xParentHouse.v2CellSize.X;
                for (int i = 0; i < xParentHouse.byHouseWidth; i++)
                {
                    // Each column's slice drops by its wall push-down in cells.
                    float fDown = xParentHouse.lbyWallPushDown[i] * xParentHouse.v2CellSize.Y;
                    // LastX tracks the next source column; when a cell would reach the texture's
                    // end, the slice is split across the end and the start so the pattern wraps.
                    if (LastX + cellSize < border.Width)
                    {
                        spriteBatch.Draw(border, Utility.Vector2_ToInts(xTransform.v2Pos) - Utility.Vector2_ToInts(xCamera.v2TopLeft * v2ParallaxFactor) + new Vector2(i * cellSize, fDown), 
                            new Rectangle(LastX, (int)(-xParentHouse.xWallsRC.v2BotBorderOffset.Y), cellSize, height), cColor * fAlpha, fRotation, Vector2.Zero, v2Scale, enSpriteEffect, 0.0f);
                        LastX += cellSize;
                    }
                    else
                    {
                        int toLeft = border.Width - LastX;
                        spriteBatch.Draw(border, Utility.Vector2_ToInts(xTransform.v2Pos) - Utility.Vector2_ToInts(xCamera.v2TopLeft * v2ParallaxFactor) + new Vector2(i * cellSize, fDown), new Rectangle(LastX, (int)(-xParentHouse.xWallsRC.v2BotBorderOffset.Y), toLeft, height),
                            cColor * fAlpha, fRotation, Vector2.Zero, v2Scale, enSpriteEffect, 0.0f);
                        // E.g. border width 40, LastX 32, cell 16: 8 columns come from the end, 8
                        // from the start, and LastX becomes 8.
                        int vLeft = cellSize - toLeft;
                        spriteBatch.Draw(border, Utility.Vector2_ToInts(xTransform.v2Pos) - Utility.Vector2_ToInts(xCamera.v2TopLeft * v2ParallaxFactor) + new Vector2(i * cellSize + toLeft, fDown), new Rectangle(0, (int)(-xParentHouse.xWallsRC.v2BotBorderOffset.Y), vLeft, height),
                            cColor * fAlpha, fRotation, Vector2.Zero, v2Scale, enSpriteEffect, 0.0f);
                        LastX = vLeft;
                    }
                }
            }
        }
    }
}
