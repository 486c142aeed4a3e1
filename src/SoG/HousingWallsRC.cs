/*
 * Draws a house's back wall for the current render pass. The wall texture is tiled one cell column
 * at a time, and each column is shifted down by its push-down value from the parent house; steps
 * between columns get side lines, darkness corners and small pixel accents. The up-door stencil
 * shapes are drawn between the two stencil begin calls, and the walls and side doors are drawn
 * before the stencil is ended, so the wall drawing happens under that stencil state. After that,
 * the up-door sprites are drawn on top, then an optional bottom border, a darkness strip, corner
 * shading and the delRenderBefore callback. Textures can be replaced per pass through the
 * alternate-texture dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SoG
{
    public class HousingWallsRC : RenderComponent
    {
        #region Fields
        /// <summary>
        /// Owning house. It supplies the column count, cell size, per-column push-downs, door lists
        /// and darkness colour that Render reads every frame.
        /// </summary>
        public House xParentHouse;
        /// <summary>
        /// Default wall texture, tiled across the house. It is used whenever dentxAlternateTextures
        /// has no entry for the current pass.
        /// </summary>
        public Texture2D txTexture;
        /// <summary>
        /// Drawn at vertical steps between columns, anchored by its bottom edge.
        /// </summary>
        public Texture2D txSideLine;
        /// <summary>
        /// Optional strip tiled along the wall base. When it is null the border loop in Render is
        /// skipped entirely.
        /// </summary>
        public Texture2D txBotBorderTexture;
        /// <summary>
        /// Per-pass replacements for txTexture, looked up by RenderMaster.enCurrentPass at the
        /// start of each Render.
        /// </summary>
        public Dictionary<RenderMaster.PlayfieldRenderPass, Texture2D> dentxAlternateTextures = new Dictionary<RenderMaster.PlayfieldRenderPass, Texture2D>();
        /// <summary>
        /// Per-pass replacements for txBotBorderTexture. They are only consulted when
        /// txBotBorderTexture itself is non-null.
        /// </summary>
        public Dictionary<RenderMaster.PlayfieldRenderPass, Texture2D> dentxBotBorderAlternateTextures = new Dictionary<RenderMaster.PlayfieldRenderPass, Texture2D>();
        /// <summary>
        /// Added to the bottom border's draw position. Its Y value, negated, is also used as the
        /// border's source rectangle height, so Y = -6 draws a 6-pixel-tall strip.
        /// </summary>
        public Vector2 v2BotBorderOffset = Vector2.Zero;
        #endregion

        #region Constructors
        /// <summary>
        /// Only stores the owner; all textures are assigned afterwards by outside code.
        /// </summary>
        public HousingWallsRC(House xOwner)
            : base() { xParentHouse = xOwner; }
        #endregion
        #region Methods
        /// <summary>
        /// Turns the bottom border off. A null texture makes Render skip the border loop, and
        /// clearing the dictionary and offset stops stale per-pass borders or offsets from
        /// reappearing once a new border is set.
        /// </summary>
        public void ResetSpecial()
        {
            txBotBorderTexture = null;
            dentxBotBorderAlternateTextures.Clear();
            v2BotBorderOffset = Vector2.Zero;
        }
        public override void Render(SpriteBatch spriteBatch)
        {            
            // Wall width in pixels, with the cell width truncated to an int first, e.g. 32 × 8
            // columns = 256. It positions the right-hand corner darkness near the end of Render.
            int iFullWidth = (int)xParentHouse.v2CellSize.X * xParentHouse.byHouseWidth;

            Texture2D xCurrentBorder = txTexture;
            Color colDarkness = xParentHouse.xHouseBagman.cDarknessColor;

            // A per-pass override replaces the default wall for every tiling and accent draw
            // below, because all of them sample xCurrentBorder.
            if (dentxAlternateTextures.ContainsKey(RenderMaster.enCurrentPass))
            {
                xCurrentBorder = dentxAlternateTextures[RenderMaster.enCurrentPass];
            } 
            int iWallSegments = iFullWidth / xCurrentBorder.Width;


            #region Setup Stencil
            Program.game._RenderMaster_BeginStencil_CustomPartA();

            #region First, render doors
            Texture2D txDoorUp = xParentHouse.txTopDoorTexture;
            Texture2D txDoorUpStencil = xParentHouse.txTopDoorStencilTexture;
            Texture2D txDoorSide = xParentHouse.txSideDoorTexture;

            #region Support for season door changes
            // Only the three listed temple wall types swap door art, and only during the matching
            // season pass; in any other pass the house's own door textures stay. The stencil
            // texture is never swapped, so the stencil shape stays the same across seasons.
            if (xParentHouse.enWallType == ItemCodex.ItemTypes._Furniture_WallType06_TempleOfSeasons_Autumn 
                || xParentHouse.enWallType == ItemCodex.ItemTypes._Furniture_WallType09_TempleOfSeasons_Summer
                || xParentHouse.enWallType == ItemCodex.ItemTypes._Furniture_WallType10_TempleOfSeasons_Winter)
            {
                if (RenderMaster.enCurrentPass == RenderMaster.PlayfieldRenderPass.Season_Fall)
                {
                    txDoorUp = CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/Wallpapers/Exits/DoorsUp/seasonchange_autumn");
                    txDoorSide = CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/Wallpapers/Exits/Side/TempleofSeasonsAutumn");
                }
                else if (RenderMaster.enCurrentPass == RenderMaster.PlayfieldRenderPass.Season_Summer)
                {
                    txDoorUp = CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/Wallpapers/Exits/DoorsUp/seasonchange_summer");
                    txDoorSide = CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/Wallpapers/Exits/Side/TempleofSeasonsSummer");
                }
                else if (RenderMaster.enCurrentPass == RenderMaster.PlayfieldRenderPass.Season_Winter)
                {
                    txDoorUp = CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/Wallpapers/Exits/DoorsUp/seasonchange_winter");
                    txDoorSide = CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/Wallpapers/Exits/Side/TempleofSeasonsWinter");
                }
            }
            #endregion

            // Stencil pass for top doors. The origin uses txDoorUp's height rather than the
            // stencil's, so the shape is bottom-anchored at the wall base exactly like the door
            // sprite redrawn after the stencil ends.
            foreach (House.DoorWay doorway in xParentHouse.lxDoorPlacementsUp)
            {
                int i = doorway.byPosition;
                spriteBatch.Draw(txDoorUpStencil, new Vector2(xTransform.v2Pos.X + xParentHouse.v2CellSize.X * (i), xTransform.v2Pos.Y) - Utility.Vector2_ToInts(xCamera.v2TopLeft * v2ParallaxFactor), null, cColor * fAlpha, fRotation,
                new Vector2(0f, txDoorUp.Height), v2Scale, enSpriteEffect, 0f);
            }
            #endregion

            // Everything drawn from here until _RenderMaster_EndStencil, including walls, step
            // shading and side doors, is drawn after this call.
            Program.game._RenderMaster_BeginStencil_CustomPartB_Inverted(null);

            #region Render Walls, fun to see

            // s is the source X offset into the wall texture carried from column to column, so the
            // pattern stays continuous across columns instead of restarting at every cell.
            int s = 0;
            int iPreviousPushDown = 0;

            for (int x = 0; x < xParentHouse.byHouseWidth; x++)
            {
                // Any push-down above zero marks the column as reserved. fWallY moves the whole
                // column down, e.g. push-down 2 with 32-pixel cells gives 64.
                bool bReservedForDoor = xParentHouse.lbyWallPushDown[x] > 0;
                int iStartingX = s;
                float fWallY = xParentHouse.lbyWallPushDown[x] * xParentHouse.v2CellSize.Y;
                int i = (int)xParentHouse.v2CellSize.X;

                // Tiling trace with a 100-pixel texture and 32-pixel cells: columns 0 to 2 copy
                // 0–32, 32–64 and 64–96, leaving s = 96. Column 3 fails the test (128 ≥ 100) and
                // takes the else branch: it draws 4 pixels from 96–100, then 28 pixels from 0–28
                // at +4, leaving s = 28. Because the test is strict, an exact fit (s + i == width)
                // also takes the else branch, draws a zero-width second piece and resets s to 0.
                if (s + i < xCurrentBorder.Width)
                {
                    spriteBatch.Draw(xCurrentBorder, (Utility.Vector2_ToInts(xTransform.v2Pos) - Utility.Vector2_ToInts(xCamera.v2TopLeft * v2ParallaxFactor) + new Vector2((x) * i, fWallY)), new Rectangle(s, 0, i, xCurrentBorder.Height), cColor * fAlpha, fRotation,
                    new Vector2(0f, xCurrentBorder.Height), v2Scale, enSpriteEffect, 0f);
                    s += i;
                }
                else
                {
                    int iFromX = xCurrentBorder.Width - s;
                    spriteBatch.Draw(xCurrentBorder, (Utility.Vector2_ToInts(xTransform.v2Pos) - Utility.Vector2_ToInts(xCamera.v2TopLeft * v2ParallaxFactor) + new Vector2((x) * i, fWallY)), new Rectangle(s, 0, iFromX, xCurrentBorder.Height), cColor * fAlpha, fRotation,
                        new Vector2(0f, xCurrentBorder.Height), v2Scale, enSpriteEffect, 0f);
                    int iRemainingX = i - iFromX;
                    spriteBatch.Draw(xCurrentBorder, (Utility.Vector2_ToInts(xTransform.v2Pos) - Utility.Vector2_ToInts(xCamera.v2TopLeft * v2ParallaxFactor) + new Vector2((x) * i + iFromX, fWallY)), new Rectangle(0, 0, iRemainingX, xCurrentBorder.Height), cColor * fAlpha, fRotation,
                    new Vector2(0f, xCurrentBorder.Height), v2Scale, enSpriteEffect, 0f);
                    s = iRemainingX;
                }

                if (bReservedForDoor)//we can't render with a wall over a door, gotta render pattern but without drawing bricks
                {
                    // v2Position is the top of the shifted wall column. The rectangle spans from
                    // there up by push-down × cell height, filling the gap back to the unshifted
                    // wall top with the darkness colour.
                    Vector2 v2Position = (Utility.Vector2_ToInts(xTransform.v2Pos) - Utility.Vector2_ToInts(xCamera.v2TopLeft * v2ParallaxFactor) + new Vector2((x) * i, fWallY - xCurrentBorder.Height));
                    
                    spriteBatch.Draw(RenderMaster.txNoTex, new Rectangle((int)(v2Position.X), (int)(v2Position.Y
                        - (xParentHouse.lbyWallPushDown[x] * xParentHouse.v2CellSize.Y)),(int)xParentHouse.v2CellSize.X,
                        (int)(xParentHouse.lbyWallPushDown[x] * xParentHouse.v2CellSize.Y)), colDarkness * fAlpha * 1f);


                    #region Draw side lines 
                    // On reserved columns a side line is also drawn at the left edge whenever this
                    // column sits deeper than the previous one.
                    if (x > 0 && iPreviousPushDown < xParentHouse.lbyWallPushDown[x])
                    {
                        spriteBatch.Draw(txSideLine, (Utility.Vector2_ToInts(xTransform.v2Pos) - Utility.Vector2_ToInts(xCamera.v2TopLeft * v2ParallaxFactor) + new Vector2((x) * i, fWallY)), null, cColor * fAlpha, fRotation,
                    new Vector2(0f, txSideLine.Height), v2Scale, enSpriteEffect, 0f);
                    }
                    #endregion
                }

                #region Draw side lines 
                if (x > 0)
                {
                    // Previous column is deeper. The side line goes one pixel left of this column
                    // at the previous column's depth, and a top-left darkness corner marks this
                    // column's shallower top. That corner is offset by the raw camera position
                    // without the parallax factor.
                    if (xParentHouse.lbyWallPushDown[x - 1] > xParentHouse.lbyWallPushDown[x])
                    {
                        float fStupidY = xParentHouse.lbyWallPushDown[x - 1] * xParentHouse.v2CellSize.Y;
                        spriteBatch.Draw(txSideLine, (Utility.Vector2_ToInts(xTransform.v2Pos) - Utility.Vector2_ToInts(xCamera.v2TopLeft * v2ParallaxFactor) + new Vector2((x) * i - 1, fStupidY)), null, cColor * fAlpha, fRotation,
                        new Vector2(0f, txSideLine.Height), v2Scale, enSpriteEffect, 0f);

                        float fTrueY = xParentHouse.lbyWallPushDown[x] * xParentHouse.v2CellSize.Y;

                        spriteBatch.Draw(House.txTopLeftDarkness, xTransform.v2Pos + new Vector2(((x) * i), -xCurrentBorder.Height + fTrueY) - Utility.Vector2_ToInts(xCamera.v2TopLeft), null,
                        colDarkness);
                    }
                    else if (xParentHouse.lbyWallPushDown[x - 1] < xParentHouse.lbyWallPushDown[x])
                    {
                        // This column is deeper than the previous one. Three single texels taken
                        // from the texture's top row at this column's starting source offset are
                        // drawn at 85% and 70% alpha just inside the top-left corner, blending the
                        // step edge.
                        spriteBatch.Draw(xCurrentBorder, (Utility.Vector2_ToInts(xTransform.v2Pos) - Utility.Vector2_ToInts(xCamera.v2TopLeft * v2ParallaxFactor) + new Vector2((x) * i + 1, fWallY - 1)), new Rectangle(iStartingX, 0, 1, 1), cColor * fAlpha * 0.85f, fRotation,
                    new Vector2(0f, xCurrentBorder.Height), v2Scale, enSpriteEffect, 0f);
                        spriteBatch.Draw(xCurrentBorder, (Utility.Vector2_ToInts(xTransform.v2Pos) - Utility.Vector2_ToInts(xCamera.v2TopLeft * v2ParallaxFactor) + new Vector2((x) * i + 1, fWallY - 2)), new Rectangle(iStartingX, 0, 1, 1), cColor * fAlpha * 0.7f, fRotation,
                    new Vector2(0f, xCurrentBorder.Height), v2Scale, enSpriteEffect, 0f);

                        spriteBatch.Draw(xCurrentBorder, (Utility.Vector2_ToInts(xTransform.v2Pos) - Utility.Vector2_ToInts(xCamera.v2TopLeft * v2ParallaxFactor) + new Vector2((x) * i + 2, fWallY - 1)), new Rectangle(iStartingX + 1, 0, 1, 1), cColor * fAlpha * 0.7f, fRotation,
                    new Vector2(0f, xCurrentBorder.Height), v2Scale, enSpriteEffect, 0f);
                    }
                }

                if (x < xParentHouse.byHouseWidth - 1)
                {
                    // Mirror of the checks above for the right-hand neighbour. A deeper neighbour
                    // gets a horizontally flipped darkness corner whose origin is its own width,
                    // so it ends at this column's right edge.
                    if (xParentHouse.lbyWallPushDown[x + 1] > xParentHouse.lbyWallPushDown[x])
                    {
                        float fTrueY = xParentHouse.lbyWallPushDown[x] * xParentHouse.v2CellSize.Y;

                          spriteBatch.Draw(House.txTopLeftDarkness, xTransform.v2Pos + new Vector2(((x + 1) * i), -xCurrentBorder.Height + fTrueY) - Utility.Vector2_ToInts(xCamera.v2TopLeft), null,
                        colDarkness, 0f, new Vector2(House.txTopLeftDarkness.Width, 0f), 1f, SpriteEffects.FlipHorizontally, 0f);
                    }
                    else if (xParentHouse.lbyWallPushDown[x + 1] < xParentHouse.lbyWallPushDown[x])
                    {
                        // Right-side accent texels sample at s, which now holds the source offset
                        // where the next column starts. The third texel uses s - 1, clamped at 0
                        // so it never samples left of the texture.
                        spriteBatch.Draw(xCurrentBorder, (Utility.Vector2_ToInts(xTransform.v2Pos) - Utility.Vector2_ToInts(xCamera.v2TopLeft * v2ParallaxFactor) + new Vector2((x + 1) * i - 2, fWallY - 1)), new Rectangle(s, 0, 1, 1), cColor * fAlpha * 0.85f, fRotation,
                    new Vector2(0f, xCurrentBorder.Height), v2Scale, enSpriteEffect, 0f);
                        spriteBatch.Draw(xCurrentBorder, (Utility.Vector2_ToInts(xTransform.v2Pos) - Utility.Vector2_ToInts(xCamera.v2TopLeft * v2ParallaxFactor) + new Vector2((x + 1) * i - 2, fWallY - 2)), new Rectangle(s, 0, 1, 1), cColor * fAlpha * 0.7f, fRotation,
                    new Vector2(0f, xCurrentBorder.Height), v2Scale, enSpriteEffect, 0f);

                        spriteBatch.Draw(xCurrentBorder, (Utility.Vector2_ToInts(xTransform.v2Pos) - Utility.Vector2_ToInts(xCamera.v2TopLeft * v2ParallaxFactor) + new Vector2((x + 1) * i - 3, fWallY - 1)), new Rectangle(Math.Max(0, s - 1), 0, 1, 1), cColor * fAlpha * 0.7f, fRotation,
                    new Vector2(0f, xCurrentBorder.Height), v2Scale, enSpriteEffect, 0f);
                    }
                }

                #endregion

                // Kept for the reserved-column side-line test on the next iteration.
                iPreviousPushDown = xParentHouse.lbyWallPushDown[x];
            }
            #endregion

            #region Render Side Doors

            #region Right side doors
            if (xParentHouse.lxDoorPlacementsRight.Count > 0)
            {
                int iPos = 0;
                for (int i = 0; i < xParentHouse.lxDoorPlacementsRight.Count; i++)
                {
                    // Side doors are placed per row: byPosition rows times cell height, raised by
                    // a fixed 65 pixels. With 32-pixel cells, row 4 gives 128 - 65 = 63.
                    iPos = (int)(xParentHouse.lxDoorPlacementsRight[i].byPosition * xParentHouse.v2CellSize.Y) - 65;
                    // Right doors sit at the full wall width. Doors flagged bTemporaryAndInvalid
                    // are tinted red and all others white; unlike the walls, these ignore fAlpha
                    // and the parallax factor.
                    spriteBatch.Draw(txDoorSide, (xTransform.v2Pos + new Vector2(xParentHouse.byHouseWidth * xParentHouse.v2CellSize.X, iPos) - Utility.Vector2_ToInts(xCamera.v2TopLeft)), null,
                        xParentHouse.lxDoorPlacementsRight[i].bTemporaryAndInvalid ? Color.Red : Color.White, 0f, new Vector2(0f, 0f), 1f, SpriteEffects.None, 0f);

                        spriteBatch.Draw(House.txSideDoorDarkness, (xTransform.v2Pos + new Vector2((xParentHouse.byHouseWidth) * xParentHouse.v2CellSize.X, iPos) - Utility.Vector2_ToInts(xCamera.v2TopLeft)), null,
                        colDarkness, 0f, new Vector2(0f, 0f), 1f, SpriteEffects.None, 0f);
                }
            }
            #endregion

            #region Left side doors
            if (xParentHouse.lxDoorPlacementsLeft.Count > 0)
            {
                int iPos = 0;
                for (int i = 0; i < xParentHouse.lxDoorPlacementsLeft.Count; i++)
                {
                    iPos = (int)(xParentHouse.lxDoorPlacementsLeft[i].byPosition * xParentHouse.v2CellSize.Y) - 65;
                    // Left doors are drawn flipped at a fixed -25 pixels, so the art extends left
                    // of the house's origin.
                    spriteBatch.Draw(txDoorSide, (xTransform.v2Pos + new Vector2(-25f, iPos) - Utility.Vector2_ToInts(xCamera.v2TopLeft)), null,
                        xParentHouse.lxDoorPlacementsLeft[i].bTemporaryAndInvalid ? Color.Red : Color.White, 0f, new Vector2(0f, 0f), 1f, SpriteEffects.FlipHorizontally, 0f);

                        spriteBatch.Draw(House.txSideDoorDarkness, (xTransform.v2Pos + new Vector2(-25f, iPos) - Utility.Vector2_ToInts(xCamera.v2TopLeft)), null,
                        colDarkness, 0f, new Vector2(0f, 0f), 1f, SpriteEffects.FlipHorizontally, 0f);
                }
            }
            #endregion

            #endregion
            #endregion

            #region Terminate Stencil
            // Closes the stencil opened before the door shapes, so the draws that follow are not
            // made under it.
            Program.game._RenderMaster_EndStencil();

            #endregion

            #region Render Doors Again

            // Real top-door sprites, drawn with the same position and origin as their stencil
            // shapes so they line up with the wall drawn around them. Invalid placements are
            // tinted red, and fAlpha still applies here.
            foreach (House.DoorWay doorway in xParentHouse.lxDoorPlacementsUp)
            {
                int i = doorway.byPosition;
                spriteBatch.Draw(txDoorUp, new Vector2(xTransform.v2Pos.X + xParentHouse.v2CellSize.X * (i), xTransform.v2Pos.Y) - Utility.Vector2_ToInts(xCamera.v2TopLeft * v2ParallaxFactor), null,
                    (doorway.bTemporaryAndInvalid ? Color.Red : Color.White) * fAlpha, fRotation,
                new Vector2(0f, txDoorUp.Height), v2Scale, enSpriteEffect, 0f);
            }

            #endregion

            #region Draw Border
            {
                if (txBotBorderTexture != null)
                {
                    Texture2D txCurrentBotBorder = txBotBorderTexture;
                    // The per-pass border override is checked independently of the wall override,
                    // so either can change without the other.
                    if (dentxBotBorderAlternateTextures.ContainsKey(RenderMaster.enCurrentPass))
                    {
                        txCurrentBotBorder = dentxBotBorderAlternateTextures[RenderMaster.enCurrentPass];
                    }

                    // Neither this nor iWallSegments is read anywhere below.
                    int iSegments = iFullWidth / txCurrentBotBorder.Width;

                    int iLineYOffset = -(int)v2BotBorderOffset.Y;

                    s = 0;

                    // Same carried-offset tiling as the wall loop, but drawn with a zero origin
                    // plus v2BotBorderOffset, so the strip hangs from each column's shifted base
                    // rather than ending at it.
                    for (int x = 0; x < xParentHouse.byHouseWidth; x++)
                    {
                        float fWallY = xParentHouse.lbyWallPushDown[x] * xParentHouse.v2CellSize.Y;
                        int i = (int)xParentHouse.v2CellSize.X;
                        if (s + i < txCurrentBotBorder.Width)
                        {
                            spriteBatch.Draw(txCurrentBotBorder, (Utility.Vector2_ToInts(xTransform.v2Pos) - Utility.Vector2_ToInts(xCamera.v2TopLeft * v2ParallaxFactor) + v2BotBorderOffset + new Vector2((x) * i, fWallY)), new Rectangle(s, 0, i, iLineYOffset), cColor * fAlpha, fRotation,
                            Vector2.Zero, v2Scale, enSpriteEffect, 0f);
                            s += i;
                        }
                        else
                        {
                            int iFromX = txCurrentBotBorder.Width - s;
                            spriteBatch.Draw(txCurrentBotBorder, (Utility.Vector2_ToInts(xTransform.v2Pos) - Utility.Vector2_ToInts(xCamera.v2TopLeft * v2ParallaxFactor) + v2BotBorderOffset + new Vector2((x) * i, fWallY)), new Rectangle(s, 0, iFromX, iLineYOffset), cColor * fAlpha, fRotation,
                                Vector2.Zero, v2Scale, enSpriteEffect, 0f);
                            int iRemainingX = i - iFromX;
                            spriteBatch.Draw(txCurrentBotBorder, (Utility.Vector2_ToInts(xTransform.v2Pos) - Utility.Vector2_ToInts(xCamera.v2TopLeft * v2ParallaxFactor) + v2BotBorderOffset + new Vector2((x) * i + iFromX, fWallY)), new Rectangle(0, 0, iRemainingX, iLineYOffset), cColor * fAlpha, fRotation,
                            Vector2.Zero, v2Scale, enSpriteEffect, 0f);
                            s = iRemainingX;
                        }
                    }
                }

                // Fixed 7-pixel darkness strip directly above the unshifted wall top, spanning the
                // full width. It uses raw camera coordinates, so parallax does not move it.
                spriteBatch.Draw(RenderMaster.txNoTex, new Rectangle((int)(xTransform.v2Pos.X - xCamera.v2TopLeft.X - 0), (int)(xTransform.v2Pos.Y - xCamera.v2TopLeft.Y - xCurrentBorder.Height - 7), (int)(xParentHouse.byHouseWidth * xParentHouse.v2CellSize.X), 7), null,
                        colDarkness);

          
                {
                    // Corner shading at both outer ends follows the outermost columns' push-downs.
                    // Index 0 and byHouseWidth - 1 are read unconditionally, so the house must
                    // have at least one column here.
                    float fTrueY = xParentHouse.lbyWallPushDown[0] * xParentHouse.v2CellSize.Y;

                    spriteBatch.Draw(House.txTopLeftDarkness, xTransform.v2Pos + new Vector2(0, -xCurrentBorder.Height + fTrueY) - Utility.Vector2_ToInts(xCamera.v2TopLeft), null,
                    colDarkness);

                    fTrueY = xParentHouse.lbyWallPushDown[xParentHouse.byHouseWidth - 1] * xParentHouse.v2CellSize.Y;

                    // Flipped and anchored by its own width, so its right edge lands exactly at
                    // iFullWidth.
                    spriteBatch.Draw(House.txTopLeftDarkness, xTransform.v2Pos + new Vector2(iFullWidth, -xCurrentBorder.Height + fTrueY) - Utility.Vector2_ToInts(xCamera.v2TopLeft), null,
                    colDarkness, 0f, new Vector2(House.txTopLeftDarkness.Width, 0f), 1f, SpriteEffects.FlipHorizontally, 0f);

                    // The callback, if any, runs last, after every wall, door and border draw in
                    // this method.
                    if(delRenderBefore != null)
                    {
                        delRenderBefore(spriteBatch);
                    }
                }
            }
            #endregion
        
        }
        #endregion
    }
}
