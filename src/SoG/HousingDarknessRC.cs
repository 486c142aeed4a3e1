/*
 * Draws the darkness that frames a house room: side strips broken by side-door openings, darkness
 * below the bottom row of cells shaped around doorways and raised wall sections, and two bottom
 * corner pieces. Every shape is tinted with the house's darkness colour and placed at the
 * component's transform position minus the camera's top-left, so it scrolls with the room. Render
 * ends the caller's sprite batch and begins a fresh one before drawing. Afterwards it ends and
 * restarts the batch again and, if the render-before delegate is set, invokes it, so the caller
 * gets an open batch back.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
namespace SoG
{
    /// <summary>
    /// Render component bound to one House; on every call it reads that house's size, cell size,
    /// door lists and per-column wall push-up depths.
    /// </summary>
    public class HousingDarknessRC : RenderComponent
    {
        /// <summary>
        /// Must be set before Render, which dereferences it and its xHouseBagman throughout.
        /// </summary>
        public House xParentHouse;

        public HousingDarknessRC(House xParentHouse)
        {
            this.xParentHouse = xParentHouse;
        }

        public override void Render(SpriteBatch spriteBatch)
        {
            //Restart the sprite batch with the correct blend state so we can have black in this render
            spriteBatch.End();
            // Deferred sorting emits draws in call order, so later shapes in this method layer
            // over earlier ones.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);

            //Render borders around this room
            Color cDarkColor = xParentHouse.xHouseBagman.cDarknessColor;
            int iFullWidth = (xParentHouse.byHouseWidth + 3) * (int)xParentHouse.v2CellSize.X;
            int iFullHeight = (xParentHouse.byHouseHeight + 3) * (int)xParentHouse.v2CellSize.Y;
            //Left darkness border
            int iWidthL = xParentHouse.lxDoorPlacementsLeft.Count == 0 ? 20 : 30;
            //Right darkness border
            int iWidthR = xParentHouse.lxDoorPlacementsRight.Count == 0 ? 20 : 30;
            iWidthL = 30;
            iWidthR = 30;
            // With no right-side doors the strip is one unbroken column at x = house width × cell
            // width, starting 35 pixels above the room top and ending 25 below its floor edge
            // (room height + 60).
            if (xParentHouse.lxDoorPlacementsRight.Count == 0)
            {
                spriteBatch.Draw(RenderMaster.txNoTex, new Rectangle((int)(xTransform.v2Pos.X - xCamera.v2TopLeft.X + xParentHouse.byHouseWidth * xParentHouse.v2CellSize.X), (int)(xTransform.v2Pos.Y - xCamera.v2TopLeft.Y - 35), iWidthR, (int)(xParentHouse.byHouseHeight * xParentHouse.v2CellSize.Y) + 60), cDarkColor);
            }
            else
            {
                // Segments run from iLastY down to just above each door; the first starts at -35
                // to match the unbroken strip's top.
                int iLastY = -35;
                int iY = 0;
                // Each segment's height is iY - iLastY, so doors need to appear in ascending
                // byPosition for every segment to have a positive height.
                for (int iGap = 0; iGap < xParentHouse.lxDoorPlacementsRight.Count; iGap++)
                {
                    // A segment ends 65 pixels above the door's cell row; e.g. byPosition 3 with
                    // 16-pixel cells gives iY = 48 - 65 = -17.
                    iY = (int)(xParentHouse.lxDoorPlacementsRight[iGap].byPosition * xParentHouse.v2CellSize.Y) - 65;
                    spriteBatch.Draw(RenderMaster.txNoTex, new Rectangle((int)(xTransform.v2Pos.X - xCamera.v2TopLeft.X + xParentHouse.byHouseWidth * xParentHouse.v2CellSize.X), (int)(xTransform.v2Pos.Y - xCamera.v2TopLeft.Y + iLastY), iWidthR, iY - iLastY), cDarkColor);
                    //Space for the passageway graphics
                    spriteBatch.Draw(House.txSideDoorTransitOverlay, xTransform.v2Pos + new Vector2(xParentHouse.byHouseWidth * xParentHouse.v2CellSize.X, iY) - Utility.Vector2_ToInts(xCamera.v2TopLeft) + new Vector2(16, 0.0f), new Rectangle(0, 0, House.txSideDoorTransitOverlay.Width - 14, House.txSideDoorTransitOverlay.Height), cDarkColor, 0.0f, new Vector2(0.0f, 0.0f), 1.0f, SpriteEffects.None, 0.0f);
                    // The next segment resumes below the opening, whose height comes from the
                    // house's side-door texture rather than from the overlay.
                    iLastY = iY + xParentHouse.txSideDoorTexture.Height;
                }
                //Last connection down
                iY = (int)(xParentHouse.byHouseHeight * xParentHouse.v2CellSize.Y) + 25;
                // The closing segment runs from below the last door to the same bottom edge,
                // height × cell height + 25, as the unbroken strip.
                spriteBatch.Draw(RenderMaster.txNoTex, new Rectangle((int)(xTransform.v2Pos.X - xCamera.v2TopLeft.X + xParentHouse.byHouseWidth * xParentHouse.v2CellSize.X), (int)(xTransform.v2Pos.Y - xCamera.v2TopLeft.Y + iLastY), iWidthR, iY - iLastY), cDarkColor);
            }
            // The left side mirrors the right, with each strip placed iWidthL pixels left of the
            // room origin so it ends at the room's edge.
            if (xParentHouse.lxDoorPlacementsLeft.Count == 0)
            {
                spriteBatch.Draw(RenderMaster.txNoTex, new Rectangle((int)(xTransform.v2Pos.X - xCamera.v2TopLeft.X - iWidthL), (int)(xTransform.v2Pos.Y - xCamera.v2TopLeft.Y - 35), iWidthL, (int)(xParentHouse.byHouseHeight * xParentHouse.v2CellSize.Y) + 60), cDarkColor);
            }
            else
            {
                int iLastY = -35;
                int iY = 0;
                for (int iGap = 0; iGap < xParentHouse.lxDoorPlacementsLeft.Count; iGap++)
                {
                    iY = (int)(xParentHouse.lxDoorPlacementsLeft[iGap].byPosition * xParentHouse.v2CellSize.Y) - 65;
                    spriteBatch.Draw(RenderMaster.txNoTex, new Rectangle((int)(xTransform.v2Pos.X - xCamera.v2TopLeft.X - iWidthL), (int)(xTransform.v2Pos.Y - xCamera.v2TopLeft.Y + iLastY), iWidthL, iY - iLastY), cDarkColor);
                    // The overlay sits 30 pixels left (-13 then -17) and its source starts 14
                    // pixels in, trimming the opposite edge from the right-side copy, which drops
                    // its last 14 columns.
                    spriteBatch.Draw(House.txSideDoorTransitOverlay, xTransform.v2Pos + new Vector2(-13, iY) - Utility.Vector2_ToInts(xCamera.v2TopLeft) + new Vector2(-17, 0.0f), new Rectangle(14, 0, House.txSideDoorTransitOverlay.Width - 14, House.txSideDoorTransitOverlay.Height), cDarkColor, 0.0f, new Vector2(0.0f, 0.0f), 1.0f, SpriteEffects.None, 0.0f);
                    iLastY = iY + xParentHouse.txSideDoorTexture.Height;
                }
                //Last connection down
                iY = (int)(xParentHouse.byHouseHeight * xParentHouse.v2CellSize.Y) + 25;
                spriteBatch.Draw(RenderMaster.txNoTex, new Rectangle((int)(xTransform.v2Pos.X - xCamera.v2TopLeft.X - iWidthL), (int)(xTransform.v2Pos.Y - xCamera.v2TopLeft.Y + iLastY), iWidthL, iY - iLastY), cDarkColor);
            }

            //Draw the bottom darkness regions
            for (int iI = 0; iI < xParentHouse.byHouseWidth; iI++)
            {
                // Each bottom column either holds a downward doorway, which draws doorway
                // darkness, or is a wall column filled below its raised wall; a column directly
                // right of a doorway draws nothing.
                if (xParentHouse.GetDoorwayAtPosition(xParentHouse.lxDoorPlacementsDown, (byte)iI) != null)
                {
                    //Draw doorway to reveal under
                    if (xParentHouse.xParentHouse == null) //Regular rooms
                    {
                        // Doors flagged bTemporaryAndInvalid get a 70% red fill first, sized to
                        // the doorway darkness sprite, which is then drawn over it.
                        if (xParentHouse.GetDoorwayAtPosition(xParentHouse.lxDoorPlacementsDown, (byte)iI).bTemporaryAndInvalid)
                        {
                            spriteBatch.Draw(RenderMaster.txNoTex, xTransform.v2Pos + new Vector2((int)xParentHouse.v2CellSize.X * iI - 4, xParentHouse.byHouseHeight * xParentHouse.v2CellSize.Y) - Utility.Vector2_ToInts(xCamera.v2TopLeft),
                                new Rectangle(0, 0, House.txBotEntranceDarkness.Width, House.txBotEntranceDarkness.Height), Color.Red * 0.7f);
                        }
                        // In rooms with no parent house the doorway sprite is shifted 4 pixels
                        // left; sub-rooms use their own sprite shifted 2 pixels.
                        spriteBatch.Draw(House.txBotEntranceDarkness, xTransform.v2Pos + new Vector2((int)xParentHouse.v2CellSize.X * iI - 4, xParentHouse.byHouseHeight * xParentHouse.v2CellSize.Y) - Utility.Vector2_ToInts(xCamera.v2TopLeft), cDarkColor);
                    }
                    else
                    {
                        if (xParentHouse.GetDoorwayAtPosition(xParentHouse.lxDoorPlacementsDown, (byte)iI).bTemporaryAndInvalid)
                        {
                            spriteBatch.Draw(RenderMaster.txNoTex, xTransform.v2Pos + new Vector2((int)xParentHouse.v2CellSize.X * iI - 2, xParentHouse.byHouseHeight * xParentHouse.v2CellSize.Y) - Utility.Vector2_ToInts(xCamera.v2TopLeft),
                                new Rectangle(0, 0, House.txBotSubEntranceDarkness.Width, House.txBotSubEntranceDarkness.Height), Color.Red * 0.7f);
                        }
                        spriteBatch.Draw(House.txBotSubEntranceDarkness, xTransform.v2Pos + new Vector2((int)xParentHouse.v2CellSize.X * iI - 2, xParentHouse.byHouseHeight * xParentHouse.v2CellSize.Y) - Utility.Vector2_ToInts(xCamera.v2TopLeft), cDarkColor);
                        // Fills from the sub-room sprite's bottom down to 30 pixels below the
                        // floor edge, two cells plus 4 pixels wide, so it covers the doorway
                        // column and the one after it.
                        spriteBatch.Draw(RenderMaster.txNoTex, xTransform.v2Pos + new Vector2((int)xParentHouse.v2CellSize.X * iI - 2, xParentHouse.byHouseHeight * xParentHouse.v2CellSize.Y + House.txBotSubEntranceDarkness.Height) - Utility.Vector2_ToInts(xCamera.v2TopLeft), 
                            new Rectangle(0, 0, (int)xParentHouse.v2CellSize.X * 2 + 4, 30 - House.txBotSubEntranceDarkness.Height), cDarkColor);
                    }
                }
                else if (xParentHouse.GetDoorwayAtPosition(xParentHouse.lxDoorPlacementsDown, (byte)(iI - 1)) == null)
                {
                    // Number of cells this column's wall is pushed up; its darkness starts that
                    // many cells above the floor edge.
                    byte byDepth = xParentHouse.lbyWallPushUp[iI];
                    // iLeftWall and iRightWall compare neighbouring depths: -1 when the
                    // neighbour's depth is smaller, 1 when larger, 0 when equal or at the room
                    // edge.
                    int iLeftWall = 0;
                    if (iI > 0)
                    {
                        if (xParentHouse.lbyWallPushUp[iI-1] < xParentHouse.lbyWallPushUp[iI])
                        {
                            iLeftWall = -1;
                        }
                        else if (xParentHouse.lbyWallPushUp[iI - 1] > xParentHouse.lbyWallPushUp[iI])
                        {
                            iLeftWall = 1;
                        }
                    }
                    int iRightWall = 0;
                    if (iI < xParentHouse.byHouseWidth - 1)
                    {
                        if (xParentHouse.lbyWallPushUp[iI + 1] < xParentHouse.lbyWallPushUp[iI])
                        {
                            iRightWall = -1;
                        }
                        else if (xParentHouse.lbyWallPushUp[iI + 1] > xParentHouse.lbyWallPushUp[iI])
                        {
                            iRightWall = 1;
                        }
                    }
                    int iLeftG = 0;
                    int iRightG = 0;
                    // For depth-0 columns, a doorway two columns left (its second column being the
                    // skipped neighbour) or one column right narrows this block by 4 pixels in
                    // regular rooms or 2 in sub-rooms, matching the doorway sprite offsets.
                    if (byDepth == 0 && xParentHouse.GetDoorwayAtPosition(xParentHouse.lxDoorPlacementsDown, (byte)(iI - 2)) != null)
                    {
                        iLeftG = xParentHouse.xParentHouse == null ? 4 : 2;
                    }
                    if (byDepth == 0 && xParentHouse.GetDoorwayAtPosition(xParentHouse.lxDoorPlacementsDown, (byte)(iI + 1)) != null)
                    {
                        iRightG = xParentHouse.xParentHouse == null ? 4 : 2;
                    }
                    
                    // Top of this column's darkness; e.g. height 8, 16-pixel cells and depth 2
                    // give fY = 128 - 32 = 96, and the block then runs 2 cells plus 30 pixels
                    // down.
                    float fY = xParentHouse.byHouseHeight * xParentHouse.v2CellSize.Y - xParentHouse.v2CellSize.Y * byDepth;
                    if (iLeftWall == 0 && iRightWall == 0) //If this isnt a corner
                    {
                        spriteBatch.Draw(RenderMaster.txNoTex, new Rectangle((int)(xTransform.v2Pos.X - xCamera.v2TopLeft.X + iI * (int)xParentHouse.v2CellSize.X + iLeftG), (int)(xTransform.v2Pos.Y - xCamera.v2TopLeft.Y + fY),
                            (int)xParentHouse.v2CellSize.X - iLeftG - iRightG, (int)xParentHouse.v2CellSize.Y * byDepth + 30), cDarkColor);
                    }
                    else
                    {
                        // At a step the main block starts one corner-texture height lower, and the
                        // band above it is built from a left and a right half-cell piece.
                        spriteBatch.Draw(RenderMaster.txNoTex, new Rectangle((int)(xTransform.v2Pos.X - xCamera.v2TopLeft.X + iI * (int)xParentHouse.v2CellSize.X + iLeftG), (int)(xTransform.v2Pos.Y - xCamera.v2TopLeft.Y + fY + House.txInverseTopLeftDarkness.Height),
                            (int)xParentHouse.v2CellSize.X - iLeftG - iRightG, (int)xParentHouse.v2CellSize.Y * byDepth - House.txInverseTopLeftDarkness.Height + 30), cDarkColor);
                        // Left neighbour pushed up further: flat half-cell plus a vertically
                        // flipped corner anchored at its bottom, so it rises above fY.
                        if (iLeftWall == 1)
                        {
                            spriteBatch.Draw(RenderMaster.txNoTex, new Rectangle((int)(xTransform.v2Pos.X - xCamera.v2TopLeft.X + iI * (int)xParentHouse.v2CellSize.X), (int)(xTransform.v2Pos.Y - xCamera.v2TopLeft.Y + fY), (int)xParentHouse.v2CellSize.X / 2, House.txInverseTopLeftDarkness.Height), cDarkColor);
                            spriteBatch.Draw(House.txTopLeftDarkness, xTransform.v2Pos + new Vector2(iI * (int)xParentHouse.v2CellSize.X, fY) - Utility.Vector2_ToInts(xCamera.v2TopLeft), null, cDarkColor, 0.0f, new Vector2(0.0f, House.txTopLeftDarkness.Height),
                                    1.0f, SpriteEffects.FlipVertically, 0.0f);
                        }
                        else if (iLeftWall == -1)
                        {
                            // Left neighbour pushed up less: the inverse corner sprite fills the
                            // left half of the band.
                            spriteBatch.Draw(House.txInverseTopLeftDarkness, xTransform.v2Pos + new Vector2(iI * (int)xParentHouse.v2CellSize.X, fY) - Utility.Vector2_ToInts(xCamera.v2TopLeft), null, cDarkColor, 0.0f,
                                new Vector2(0.0f, 0.0f), 1.0f, SpriteEffects.None, 0.0f);
                        }
                        else
                        {
                            // Equal depth on the left: a plain half-cell band, narrowed by any
                            // doorway gap.
                            spriteBatch.Draw(RenderMaster.txNoTex, new Rectangle((int)(xTransform.v2Pos.X - xCamera.v2TopLeft.X + iI * (int)xParentHouse.v2CellSize.X + iLeftG), (int)(xTransform.v2Pos.Y - xCamera.v2TopLeft.Y + fY),
                            (int)xParentHouse.v2CellSize.X / 2 - iLeftG, House.txInverseTopLeftDarkness.Height), cDarkColor);
                        }

                        if (iRightWall == 1)
                        {
                            spriteBatch.Draw(RenderMaster.txNoTex, new Rectangle((int)(xTransform.v2Pos.X - xCamera.v2TopLeft.X + iI * (int)xParentHouse.v2CellSize.X + (int)xParentHouse.v2CellSize.X / 2), (int)(xTransform.v2Pos.Y - xCamera.v2TopLeft.Y + fY), (int)xParentHouse.v2CellSize.X / 2, House.txInverseTopLeftDarkness.Height), cDarkColor);
                            // Rotating by pi about its top-left makes the corner extend left and
                            // up from the column's right edge.
                            spriteBatch.Draw(House.txTopLeftDarkness, xTransform.v2Pos + new Vector2(iI * (int)xParentHouse.v2CellSize.X + (int)xParentHouse.v2CellSize.X, fY) - Utility.Vector2_ToInts(xCamera.v2TopLeft), null, cDarkColor, (float)(Math.PI), new Vector2(0.0f, 0.0f), 1.0f, SpriteEffects.None, 0.0f);
                        }
                        else if (iRightWall == -1)
                        {
                            // Horizontally mirrored inverse corner placed at the cell's midpoint
                            // for the right half.
                            spriteBatch.Draw(House.txInverseTopLeftDarkness, xTransform.v2Pos + new Vector2(iI * (int)xParentHouse.v2CellSize.X + (int)xParentHouse.v2CellSize.X / 2, fY) - Utility.Vector2_ToInts(xCamera.v2TopLeft), null, cDarkColor, 0.0f,
                                new Vector2(0.0f, 0.0f), 1.0f, SpriteEffects.FlipHorizontally, 0.0f);
                        }
                        else
                        {
                            spriteBatch.Draw(RenderMaster.txNoTex, new Rectangle((int)(xTransform.v2Pos.X - xCamera.v2TopLeft.X + iI * (int)xParentHouse.v2CellSize.X) + (int)xParentHouse.v2CellSize.X / 2, (int)(xTransform.v2Pos.Y - xCamera.v2TopLeft.Y + fY),
                            (int)xParentHouse.v2CellSize.X / 2 - iRightG, House.txInverseTopLeftDarkness.Height), cDarkColor);
                        }
                    }
                }
            }

            //Draw the corners
            iFullWidth = xParentHouse.byHouseWidth * (int)xParentHouse.v2CellSize.X;
            iFullHeight = xParentHouse.byHouseHeight * (int)xParentHouse.v2CellSize.Y;
            // The room's bottom corners sit at the floor edge raised by the outer columns'
            // push-up; the left one is flipped with a bottom origin, the right one rotated by pi,
            // as in the column corners.
            float fNonZeroY = xParentHouse.lbyWallPushUp[0] * xParentHouse.v2CellSize.Y;
            spriteBatch.Draw(House.txTopLeftDarkness, xTransform.v2Pos + new Vector2(0, iFullHeight - fNonZeroY) - Utility.Vector2_ToInts(xCamera.v2TopLeft), null, cDarkColor,
                        0.0f, new Vector2(0.0f, House.txTopLeftDarkness.Height), 1.0f, SpriteEffects.FlipVertically, 0.0f);
            // Both corner lookups need at least one entry in lbyWallPushUp.
            fNonZeroY = xParentHouse.lbyWallPushUp[xParentHouse.byHouseWidth - 1] * xParentHouse.v2CellSize.Y;
            spriteBatch.Draw(House.txTopLeftDarkness, xTransform.v2Pos + new Vector2(iFullWidth, iFullHeight - fNonZeroY) - Utility.Vector2_ToInts(xCamera.v2TopLeft), null, 
                cDarkColor, (float)(Math.PI), Vector2.Zero, 1.0f, SpriteEffects.None, 0.0f);

            //End the render state and allow other rendercomponents to continue
            spriteBatch.End();
            // Reopened with the same settings so later components draw into an open batch.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);
            // Invoked only when assigned, after this component's drawing and with the batch
            // already reopened.
            if (delRenderBefore != null)
            {
                delRenderBefore(spriteBatch);
            }
        }
    }
}
