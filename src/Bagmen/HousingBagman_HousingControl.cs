using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Bagmen
{
    /// <summary>
    /// See what I did there?  Yep, I split the HousingBagman class into multiple sections!  Hey, at least it technically works? :D
    /// Everything here has to do directly with playing/controlling the housing mechanics.
    /// This also happens to include an overly-constricted segment to check if the proposed changes are "legal"...
    /// ...so the player isn't hit with a massive list of reasons why they can't do something.
    /// </summary>
    public partial class HousingBagman
    {
        /// <summary>
        /// This checks if the player is allowed to "reshape" a room, if one does not have doors on the chosen side.
        /// </summary>
        private void CheckIfCan_RoomReshape_SelectSingleWall()
        {
            this.dsbCheckedPossibilities.Clear();
            this.dsbCheckedPossibilities["allowed"] = true;
            // Y of 0 means the upper wall is chosen; any other Y means the lower wall.
            if (v2ReshapeRoomSelectionOrigin.Y == 0)
            {
                for (int i = 0; i < this.xActiveHouse.lxDoorPlacementsUp.Count; i++)
                {
                    // A door at byPosition p occupies columns p and p + 1, so a chosen column
                    // within that pair blocks reshaping.
                    if (SoG.Utility.IsWithinRange(v2ReshapeRoomSelectionOrigin.X, xActiveHouse.lxDoorPlacementsUp[i].byPosition, this.xActiveHouse.lxDoorPlacementsUp[i].byPosition + 1))
                    {
                        this.dsbCheckedPossibilities["allowed"] = false;
                        break;
                    }
                }
            }
            else
            {
                for (int i = 0; i < this.xActiveHouse.lxDoorPlacementsDown.Count; i++)
                {
                    if (SoG.Utility.IsWithinRange(v2ReshapeRoomSelectionOrigin.X, xActiveHouse.lxDoorPlacementsDown[i].byPosition, this.xActiveHouse.lxDoorPlacementsDown[i].byPosition + 1))
                    {
                        this.dsbCheckedPossibilities["allowed"] = false;
                        break;
                    }
                }
            }

        }
        /// <summary>
        /// This checks if the player is allowed to select the current "span" of walls they're planning on reshaping. The answer is NO if there's any doors in the selection.
        /// </summary>
        private void CheckIfCan_RoomReshape_SelectSpan()
        {
            this.dsbCheckedPossibilities.Clear();
            bool bAllowed = true;

            // The span may be negative when dragged leftward, so the low and high ends are ordered
            // here. Example: origin 5 with span -2 gives 3 to 5.
            int iXLow = Math.Min((int)v2ReshapeRoomSelectionOrigin.X, (int)v2ReshapeRoomSelectionOrigin.X + iReshapeRoomSelectionSpan);
            int iXHigh = Math.Max((int)v2ReshapeRoomSelectionOrigin.X, (int)v2ReshapeRoomSelectionOrigin.X + iReshapeRoomSelectionSpan);

            if (v2ReshapeRoomSelectionOrigin.Y == 0)
            {
                for (int i = 0; i < this.xActiveHouse.lxDoorPlacementsUp.Count; i++)
                {
                    // The range starts at iXLow - 1 because a door at byPosition p fills columns p
                    // and p + 1, so a door just left of the span still reaches into it.
                    if (SoG.Utility.IsWithinRange(xActiveHouse.lxDoorPlacementsUp[i].byPosition, iXLow - 1, iXHigh))
                    {
                        bAllowed = false;
                        break;
                    }
                }

                //So there wasn't a door found on your walls, but are you sure there isn't any of your items on these walls?  Check it thoroughly:
                if (bAllowed)
                {
                    this.lxItemsOnMovingWall.Clear(); //And reset it for next wave.
                    foreach (SoG.HousingItem topItem in this.xActiveHouse.dixLoadedHousingItems.Values)
                    {
                        //For wall decorations, it's best to check if they're occupying a position that the moved walls would be in...
                        //Or if they're RESIZING the wall, because then the wall would actually grow/shrink below/above the item, meaning it would then be on the wall!
                        if (topItem.enItemCategory == SoG.HousingItem.Category.WallDecoration)
                        {
                            // A wall decoration is added to the list before its straddle test
                            // only when its floor column lies on the span.
                            if (topItem.pOwnerCell.X / 2 >= iXLow && topItem.pOwnerCell.X / 2 <= iXHigh)
                            {
                                this.lxItemsOnMovingWall.Add(topItem);
                            }
                            // Blocks the selection when a decoration straddles either edge of the
                            // span, starting left of iXLow and reaching into it, or starting
                            // inside and reaching past iXHigh. Pixel columns are halved to floor
                            // columns, so a width-4 item at x 6 covers floor columns 3 to 4.
                            if ((topItem.pOwnerCell.X / 2 < iXLow && (topItem.pOwnerCell.X + (topItem.iItemWidth - 1)) / 2 >= iXLow) || (topItem.pOwnerCell.X / 2 >= iXLow && 
                                topItem.pOwnerCell.X / 2 <= iXHigh && (topItem.pOwnerCell.X + (topItem.iItemWidth - 1)) / 2 > iXHigh))
                            {
                                bAllowed = false;
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                for (int i = 0; i < this.xActiveHouse.lxDoorPlacementsDown.Count; i++)
                {
                    if (SoG.Utility.IsWithinRange(xActiveHouse.lxDoorPlacementsDown[i].byPosition, iXLow - 1, iXHigh))
                    {
                        bAllowed = false;
                        break;
                    }
                }
            }

            this.dsbCheckedPossibilities["allowed"] = bAllowed;
        }
        private void CheckIfCan_RoomReshape_MoveUpAndDown()
        {
            this.dsbCheckedPossibilities.Clear();
            bool bEnoughSpaceFroMovingUp = false;
            int iXLow = Math.Min((int)v2ReshapeRoomSelectionOrigin.X, (int)v2ReshapeRoomSelectionOrigin.X + iReshapeRoomSelectionSpan);
            int iXHigh = Math.Max((int)v2ReshapeRoomSelectionOrigin.X, (int)v2ReshapeRoomSelectionOrigin.X + iReshapeRoomSelectionSpan);

            //Moving up:
            if (v2ReshapeRoomSelectionOrigin.Y == 0)
            {
                for (int i = iXLow; i <= iXHigh; i++)
                {
                    // Moving the upper wall up is allowed when at least one column in the span
                    // would still be pushed down by more than zero after the change.
                    bEnoughSpaceFroMovingUp |= (lbyOriginalWallPushDown[i] + iReshapeRoomDifference) > 0;
                }
                this.dsbCheckedPossibilities["moveupperwallup"] = bEnoughSpaceFroMovingUp;
            }
            else
            {
                bEnoughSpaceFroMovingUp = true; //Yes this is actually checking if we can move DOWN...
                for (int i = iXLow; i <= iXHigh; i++)
                {
                    int position = lbyOriginalWallPushUp[i] + iReshapeRoomDifference;
                    for (int x = -1; x <= 1; x++) //Check this wall, and the walls next to it...    Otherwise you couldn't open a door in this wall, there won't be stairs, and you can't even use the walkway.
                    {
                        // The new lower-wall position must stay under the upper wall of this
                        // column and both neighbours, so a gap of at least one row stays across
                        // adjacent columns.
                        if ((i + x >= 0) && (i + x < this.xActiveHouse.byHouseWidth) && position >= (this.xActiveHouse.byHouseHeight - this.xActiveHouse.lbyWallPushDown[i + x] - 1))
                        {
                            bEnoughSpaceFroMovingUp = false;
                            break;
                        }
                    }

                    // The floor row the lower wall would move onto must be empty of furniture and
                    // carpet. Math.Max clamps the push to zero so the row index never passes
                    // byHouseHeight - 1.
                    if (this.xActiveHouse.GetSlot(new Point(i, this.xActiveHouse.byHouseHeight - 1 - Math.Max(0, lbyOriginalWallPushUp[i] + iReshapeRoomDifference))).liFurniture.Count > 0
                        || this.xActiveHouse.axCarpetGrid[i, this.xActiveHouse.byHouseHeight - 1 - Math.Max(0, lbyOriginalWallPushUp[i] + iReshapeRoomDifference)].liFurniture.Count > 0)
                    {
                        bEnoughSpaceFroMovingUp = false;
                        break;
                    }
                }

                //Check ladders - make sure they don't interfere with the ladder:
                if (iXLow == 0)
                {
                    foreach (SoG.House.DoorWay xLadder in this.xActiveHouse.lxDoorPlacementsLeft)
                    {
                        // A side door sits with two rows of ladder below it; if the row after the
                        // wall's new position reaches that ladder, the move is refused. Every
                        // ladder is checked with no break.
                        if (xLadder.byPosition + 2 >= this.xActiveHouse.byHouseHeight - 1 - (lbyOriginalWallPushUp[iXLow] + iReshapeRoomDifference))
                        {
                            bEnoughSpaceFroMovingUp = false;
                        }
                    }
                }

                if (iXHigh == this.xActiveHouse.byHouseWidth - 1)
                {
                    foreach (SoG.House.DoorWay xLadder in this.xActiveHouse.lxDoorPlacementsRight)
                    {
                        if (xLadder.byPosition + 2 >= this.xActiveHouse.byHouseHeight - 1 - (lbyOriginalWallPushUp[iXHigh] + iReshapeRoomDifference))
                        {
                            bEnoughSpaceFroMovingUp = false;
                        }
                    }
                }

                this.dsbCheckedPossibilities["movelowerwallup"] = bEnoughSpaceFroMovingUp;
            }



            //Moving down:
            bool bEnoughSpaceFroMovingDown = false;
            iXLow = Math.Min((int)v2ReshapeRoomSelectionOrigin.X, (int)v2ReshapeRoomSelectionOrigin.X + iReshapeRoomSelectionSpan);
            iXHigh = Math.Max((int)v2ReshapeRoomSelectionOrigin.X, (int)v2ReshapeRoomSelectionOrigin.X + iReshapeRoomSelectionSpan);
            if (v2ReshapeRoomSelectionOrigin.Y > 0)
            {
                for (int i = iXLow; i <= iXHigh; i++)
                {
                    // Mirrors the upper-wall check: moving the lower wall down needs at least one
                    // column whose push-up stays above zero.
                    bEnoughSpaceFroMovingDown |= (lbyOriginalWallPushUp[i] + iReshapeRoomDifference) > 0;
                }
                this.dsbCheckedPossibilities["movelowerwalldown"] = bEnoughSpaceFroMovingDown;
            }
            else
            {
                bEnoughSpaceFroMovingDown = true;
                for (int i = iXLow; i <= iXHigh; i++)
                {
                    int position = lbyOriginalWallPushDown[i] + iReshapeRoomDifference;
                    for (int x = -1; x <= 1; x++) //Don't let it move down, because then there'd be a doorway slot in there that isn't actually a doorway.
                    {
                        if ((i + x >= 0) && (i + x < this.xActiveHouse.byHouseWidth) && position >= (this.xActiveHouse.byHouseHeight - this.xActiveHouse.lbyWallPushUp[i + x] - 1))
                        {
                            bEnoughSpaceFroMovingDown = false;
                            break;
                        }
                    }

                    if (this.xActiveHouse.GetSlot(new Point(i, Math.Max(0, lbyOriginalWallPushDown[i] + iReshapeRoomDifference))).liFurniture.Count > 0
                        || this.xActiveHouse.axCarpetGrid[i, Math.Max(0, lbyOriginalWallPushDown[i] + iReshapeRoomDifference)].liFurniture.Count > 0)
                    {
                        bEnoughSpaceFroMovingDown = false;
                        break;
                    }
                }

                //Check ladders - make sure they don't interfere with the ladder:
                if (iXLow == 0)
                {
                    foreach (SoG.House.DoorWay xLadder in this.xActiveHouse.lxDoorPlacementsLeft)
                    {
                        // A side ladder needs the row above its door free, so the upper wall may
                        // not come down to byPosition - 1 or below.
                        if (xLadder.byPosition - 1 <= lbyOriginalWallPushDown[iXLow] + iReshapeRoomDifference)
                        {
                            bEnoughSpaceFroMovingDown = false;
                        }
                    }
                }

                if (iXHigh == this.xActiveHouse.byHouseWidth - 1)
                {
                    foreach (SoG.House.DoorWay xLadder in this.xActiveHouse.lxDoorPlacementsRight)
                    {
                        if (xLadder.byPosition - 1 <= lbyOriginalWallPushDown[iXHigh] + iReshapeRoomDifference)
                        {
                            bEnoughSpaceFroMovingDown = false;
                        }
                    }
                }

                this.dsbCheckedPossibilities["moveupperwalldown"] = bEnoughSpaceFroMovingDown;
            }
        }
        /// <summary>
        /// This checks whether the active room may shrink or grow on the selected side (0 = up, 1 = right, 2 = down, 3 = left) and sets the matching dictionary flags.
        /// </summary>
        private void CheckIfCan_RoomResize_Resizing()
        {
            this.dsbCheckedPossibilities.Clear();
            //So there's two conditions: can we enlarge?  Can we shrink?
            List<SoG.House> lxNeighbors = this.xActiveHouse.GetNeighborsInDirection(this.iResizeRoomSelection);
            // Resizing is only checked when the neighbours on that side hang off this room by a
            // single branch; otherwise no flags are set and the caller sees none of the keys.
            if (!this.xActiveHouse.NeighborsAreOnPureBranch(lxNeighbors.ToArray()))
            {
                return;
            }
            Vector2 v2BorderDir = Vector2.Zero;
            bool bCanShrink = true;
            bool bCanEnlarge = true;
            #region shrink_logic
            if (this.iResizeRoomSelection == 0) //Shrink in moving up
            {
                v2BorderDir.Y = -1.0f;
                // Height is kept between 5 and 199 and width (below) between 5 and 124; at the
                // limits only the matching direction is turned off.
                if (this.xActiveHouse.byHouseHeight >= 200)
                {
                    bCanEnlarge = false;
                }
                if (this.xActiveHouse.byHouseHeight <= 4)
                {
                    bCanShrink = false;
                }
                for (int x = 0; x < this.xActiveHouse.byHouseWidth; x++)
                {
                    // The first floor row under the upper wall of every column must be free of
                    // carpet and furniture before the top edge can move in.
                    if (this.xActiveHouse.axCarpetGrid[x, this.xActiveHouse.lbyWallPushDown[x]].liFurniture.Count > 0)
                    {
                        bCanShrink = false;
                    }

                    if (this.xActiveHouse.axHousingGrid[x, this.xActiveHouse.lbyWallPushDown[x]].liFurniture.Count > 0)
                    {
                        bCanShrink = false;
                    }

                    int position = this.xActiveHouse.lbyWallPushDown[x] + 1;
                    for (int i = -1; i <= 1; i++) //Check this wall, and the walls next to it...
                    {
                        // After shrinking, the upper wall of this column must still sit above the
                        // lower wall of itself and its neighbours, keeping the room open across
                        // adjacent columns.
                        if ((x + i >= 0) && (x + i < this.xActiveHouse.byHouseWidth) && position > (this.xActiveHouse.byHouseHeight - this.xActiveHouse.lbyWallPushUp[x + i] - 1))
                        {
                            bCanShrink = false;
                            break;
                        }
                    }
                }
                //Only do the side ladder check if we need to do it:
                foreach (SoG.House.DoorWay xDoor in this.xActiveHouse.lxDoorPlacementsLeft)
                {
                    // A side door at row 1 leaves no room above its ladder, so the top edge cannot
                    // shrink further.
                    if (xDoor.byPosition == 1) //Can't go any more than 1 in this, we need a little extra space for ladders.
                    {
                        bCanShrink = false;
                    }
                }
                foreach (SoG.House.DoorWay xDoor in this.xActiveHouse.lxDoorPlacementsRight)
                {
                    if (xDoor.byPosition == 1) //Can't go any more than 1 in this, we need a little extra space for ladders.
                    {
                        bCanShrink = false;
                    }
                }
            }
            else if (this.iResizeRoomSelection == 1)
            {
                v2BorderDir.X = 1.0f;
                //Cannot shrink below a specific width, this is just so I don't have to create specific stuff for specific house widths:
                if (this.xActiveHouse.byHouseWidth <= 4)
                {
                    bCanShrink = false;
                }
                if (this.xActiveHouse.byHouseWidth >= 125)
                {
                    bCanEnlarge = false;
                }

                //You can only shrink a right wall under these conditions:
                //There's no items down that line:
                for (int y = 0; y < this.xActiveHouse.byHouseHeight; y++)
                {
                    if (this.xActiveHouse.axCarpetGrid[this.xActiveHouse.byHouseWidth - 1, y].liFurniture.Count > 0)
                    {
                        bCanShrink = false;
                    }

                    if (this.xActiveHouse.axHousingGrid[this.xActiveHouse.byHouseWidth - 1, y].liFurniture.Count > 0)
                    {
                        bCanShrink = false;
                    }
                }

                //There's no wall decorations on that wall:
                for (int y = 0; y < this.xActiveHouse.byHouseWallHeight; y++)
                {
                    for (int x = 0; x < 2; x++)
                    {
                        // Each floor column is two decoration columns wide, so the last two
                        // decoration columns are the ones lost when the right edge moves in.
                        if (this.xActiveHouse.axWallDecorations[this.xActiveHouse.byHouseWallWidth - 2 + x, y].liFurniture.Count > 0)
                        {
                            bCanShrink = false;
                        }
                    }
                }
                //The wall hasn't already been forced out of place:
                if (this.xActiveHouse.lbyWallPushUp[this.xActiveHouse.byHouseWidth - 1] > 0 || this.xActiveHouse.lbyWallPushDown[this.xActiveHouse.byHouseWidth - 1] > 0)
                {
                    bCanShrink = false;
                }

                //You can only shrink a right wall under these conditions for doors:
                //There's no doorway on that wall:
                foreach (SoG.House.DoorWay xDoor in this.xActiveHouse.lxDoorPlacementsUp)
                {
                    // Doors fill two columns and need one spare, so any top or bottom door within
                    // the last three columns blocks shrinking from the right.
                    if (xDoor.byPosition >= this.xActiveHouse.byHouseWidth - 3)
                    {
                        bCanShrink = false;
                    }
                }
                foreach (SoG.House.DoorWay xDoor in this.xActiveHouse.lxDoorPlacementsDown)
                {
                    if (xDoor.byPosition >= this.xActiveHouse.byHouseWidth - 3)
                    {
                        bCanShrink = false;
                    }
                }
            }
            else if (this.iResizeRoomSelection == 2)
            {
                v2BorderDir.Y = 1.0f;
                if (this.xActiveHouse.byHouseHeight >= 200)
                {
                    bCanEnlarge = false;
                }
                if (this.xActiveHouse.byHouseHeight <= 4)
                {
                    bCanShrink = false;
                }
                for (int x = 0; x < this.xActiveHouse.byHouseWidth; x++)
                {
                    if (this.xActiveHouse.axCarpetGrid[x, this.xActiveHouse.byHouseHeight - 1 - this.xActiveHouse.lbyWallPushUp[x]].liFurniture.Count > 0)
                    {
                        bCanShrink = false;
                    }

                    if (this.xActiveHouse.axHousingGrid[x, this.xActiveHouse.byHouseHeight - 1 - this.xActiveHouse.lbyWallPushUp[x]].liFurniture.Count > 0)
                    {
                        bCanShrink = false;
                    }

                    int position = this.xActiveHouse.lbyWallPushUp[x] + 1;
                    for (int i = -1; i <= 1; i++) //Check this wall, and the walls next to it...
                    {
                        if ((x + i >= 0) && (x + i < this.xActiveHouse.byHouseWidth) && position > (this.xActiveHouse.byHouseHeight - this.xActiveHouse.lbyWallPushDown[x + i] - 1))
                        {
                            bCanShrink = false;
                            break;
                        }
                    }
                }
                //Only do the side ladder check if we need to do it:
                foreach (SoG.House.DoorWay xDoor in this.xActiveHouse.lxDoorPlacementsLeft)
                {
                    // Mirrors the top-edge ladder rule: a side door at byHouseHeight - 3 already
                    // has its ladder against the bottom edge.
                    if (xDoor.byPosition ==  this.xActiveHouse.byHouseHeight - 3) //Can't go any more than 1 in this, we need a little extra space for ladders.
                    {
                        bCanShrink = false;
                    }
                }
                foreach (SoG.House.DoorWay xDoor in this.xActiveHouse.lxDoorPlacementsRight)
                {
                    if (xDoor.byPosition == this.xActiveHouse.byHouseHeight - 3) //Can't go any more than 1 in this, we need a little extra space for ladders.
                    {
                        bCanShrink = false;
                    }
                }
            }
            else if (this.iResizeRoomSelection == 3)
            {
                v2BorderDir.X = -1.0f;
                if (this.xActiveHouse.byHouseWidth <= 4)
                {
                    bCanShrink = false;
                }
                if (this.xActiveHouse.byHouseWidth >= 125)
                {
                    bCanEnlarge = false;
                }

                //You can only shrink a left wall under these conditions:
                //There's no items down that line:
                for (int y = 0; y < this.xActiveHouse.byHouseHeight; y++)
                {
                    if (this.xActiveHouse.axCarpetGrid[0, y].liFurniture.Count > 0)
                    {
                        bCanShrink = false;
                    }

                    if (this.xActiveHouse.axHousingGrid[0, y].liFurniture.Count > 0)
                    {
                        bCanShrink = false;
                    }
                }

                //There's no wall decorations on that wall:
                for (int y = 0; y < this.xActiveHouse.byHouseWallHeight; y++)
                {
                    for (int x = 0; x < 2; x++)
                    {
                        if (this.xActiveHouse.axWallDecorations[x, y].liFurniture.Count > 0)
                        {
                            bCanShrink = false;
                        }
                    }
                }

                if (this.xActiveHouse.lbyWallPushUp[0] > 0 || this.xActiveHouse.lbyWallPushDown[0] > 0)
                {
                    bCanShrink = false;
                }

                //There's no doorway on that wall:
                foreach (SoG.House.DoorWay xDoor in this.xActiveHouse.lxDoorPlacementsUp)
                {
                    // On the left side a door at column 0 or 1 sits too near the edge to let it
                    // move in.
                    if (xDoor.byPosition <= 1)
                    {
                        bCanShrink = false;
                    }
                }
                foreach (SoG.House.DoorWay xDoor in this.xActiveHouse.lxDoorPlacementsDown)
                {
                    if (xDoor.byPosition <= 1)
                    {
                        bCanShrink = false;
                    }
                }
            }
            #endregion
            if (bCanShrink)
            {
                List<SoG.House> lxModifiedNeighbors = lxAttachedRoomsInSelection.ToList();
                lxModifiedNeighbors.Add(this.xActiveHouse);
                // Shrinking moves the active room and attached rooms one cell against the border
                // direction; a collision with any other room cancels it.
                bCanShrink = !this.RoomsCollide_Resize(lxModifiedNeighbors, -v2BorderDir * this.v2CellSize, true);
            }
            if (bCanEnlarge)
            {
                List<SoG.House> lxModifiedNeighbors = lxAttachedRoomsInSelection.ToList();
                lxModifiedNeighbors.Add(this.xActiveHouse);
                bCanEnlarge = !this.RoomsCollide_Resize(lxModifiedNeighbors, v2BorderDir * this.v2CellSize, false);
                if (bCanEnlarge) // Updated decision - if it resizes off the screen, don't let it.
                {
                    // The grown room with a margin of 15 pixels left and right and 5 top and
                    // bottom must stay fully inside recFullBounds, so rooms cannot grow off the
                    // screen.
                    Rectangle recPlaceholderRoomRect = new Rectangle(
                        (int)(this.xActiveHouse.v2HousingGridOffset.X) - 15 + (int)(v2BorderDir * v2CellSize).X,
                        (int)(this.xActiveHouse.v2HousingGridOffset.Y) - 5 + (int)(v2BorderDir * v2CellSize).Y,
                        (int)(this.xActiveHouse.byHouseWidth * this.xActiveHouse.v2CellSize.X) + 30,
                        (int)(this.xActiveHouse.byHouseHeight * this.xActiveHouse.v2CellSize.Y) + 10
                        );
                    if (!this.recFullBounds.Contains(recPlaceholderRoomRect))
                    {
                        bCanEnlarge = false;
                    }
                }
            }
            this.dsbCheckedPossibilities["canshrink"] = bCanShrink;
            this.dsbCheckedPossibilities["cangrow"] = bCanEnlarge;
        }
        /// <summary>
        /// Checks to see if the new proposed room passes the conditions:
        /// 1) Can't block any existing doorways.
        /// 2) Can't occupy spaces next to eachother like 2 inside each other.
        /// 3) Can't occupy spaces adjacent to eachother.
        /// 4) The doorway you're connecting to must not be occupied.
        /// </summary>
        private void CheckIfCan_RoomConnect_Connecting()
        {
            // Every early return below leaves the dictionary without "noobstructingdoor" and
            // "canconnect", which reads as not allowed.
            this.dsbCheckedPossibilities.Clear(); // <-- Clear this every frame.  We need a fresh perspective.

            //Doing the wall decoration check back to start, this was a bug:
            if (v2AddNewRoomSelection.Y == -1)
            {
                for (int i = 0; i < 4; i++) //Create the 4-wide selection area for wall decorations.
                {
                    for (int y = 0; y < this.xActiveHouse.byHouseWallHeight; y++) //Create the 4-wide selection area for wall decorations.
                    {
                        // The selection is floor-cell based, so doubling X gives the first
                        // decoration column; four columns cover the two-cell doorway.
                        int iActualWallX = (int)this.v2AddNewRoomSelection.X * 2 + i;
                        //Check if it's occupied...
                        if (this.xActiveHouse.axWallDecorations[iActualWallX, y].liFurniture.Count > 0)
                        {
                            return;
                        }
                    }
                }
            }

            //Checking collision each frame is very expensive, so the collisions are only checked if there's no door in the way, because connection is impossible through doors.
            //Check the entire selection area, circa 4 tiles wide, to see if it clips into a door.
            if (v2AddNewRoomSelection.Y == -1)
            {
                for (int i = 0; i < this.xActiveHouse.lxDoorPlacementsUp.Count; i++)
                {
                    // Top and bottom doors are kept at least three cells from the new doorway,
                    // since each fills two columns.
                    if (SoG.Utility.IsWithinRange(xActiveHouse.lxDoorPlacementsUp[i].byPosition, v2AddNewRoomSelection.X - 2, v2AddNewRoomSelection.X + 2))
                    {
                        return; 
                    }
                }
            }
            else if (v2AddNewRoomSelection.Y == this.xActiveHouse.byHouseHeight)
            {
                for (int i = 0; i < this.xActiveHouse.lxDoorPlacementsDown.Count; i++)
                {
                    if (SoG.Utility.IsWithinRange(xActiveHouse.lxDoorPlacementsDown[i].byPosition, v2AddNewRoomSelection.X - 2, v2AddNewRoomSelection.X + 2))
                    {
                        return;
                    }
                }
            }
            else if (v2AddNewRoomSelection.X == -1)
            {
                for (int i = 0; i < this.xActiveHouse.lxDoorPlacementsLeft.Count; i++)
                {
                    //Doorways here are checked at the TOP of the ladder to avoid similar rooms.
                    if (SoG.Utility.IsWithinRange(xActiveHouse.lxDoorPlacementsLeft[i].byPosition, v2AddNewRoomSelection.Y - 8, v2AddNewRoomSelection.Y + 8))
                    {
                        return;
                    }
                }
            }
            else
            {
                for (int i = 0; i < this.xActiveHouse.lxDoorPlacementsRight.Count; i++)
                {
                    //Doorways here are checked at the TOP of the ladder to avoid similar rooms.
                    if (SoG.Utility.IsWithinRange(xActiveHouse.lxDoorPlacementsRight[i].byPosition, v2AddNewRoomSelection.Y - 8, v2AddNewRoomSelection.Y + 8))
                    {
                        return;
                    }
                }
            }

            //If we've made it this far, there's no door in the way of this new prospective room.
            this.dsbCheckedPossibilities["noobstructingdoor"] = true;

            //Finally, let's find the house that we're connecting our new room entrance to.
            Vector2 v2WorldConnectPosition;
            if (v2AddNewRoomSelection.X == -1)
            {
                // The probe point lies 80 pixels left, 80 right or 77 above or below the active
                // room, where a neighbouring room would sit.
                v2WorldConnectPosition = this.xActiveHouse.v2HousingGridOffset + new Vector2(-80, v2AddNewRoomSelection.Y * this.xActiveHouse.v2CellSize.Y);
            }
            else if (v2AddNewRoomSelection.X == this.xActiveHouse.byHouseWidth)
            {
                v2WorldConnectPosition = this.xActiveHouse.v2HousingGridOffset + new Vector2(80 + this.xActiveHouse.byHouseWidth * this.xActiveHouse.v2CellSize.X, v2AddNewRoomSelection.Y * this.xActiveHouse.v2CellSize.Y);
            }
            else if (v2AddNewRoomSelection.Y == -1)
            {
                v2WorldConnectPosition = this.xActiveHouse.v2HousingGridOffset + new Vector2(v2AddNewRoomSelection.X * this.xActiveHouse.v2CellSize.X, -77);
            }
            else
            {
                v2WorldConnectPosition = this.xActiveHouse.v2HousingGridOffset + new Vector2(v2AddNewRoomSelection.X * this.xActiveHouse.v2CellSize.X, this.xActiveHouse.byHouseHeight * this.xActiveHouse.v2CellSize.Y + 77);
            }
            this.xConnectingHouse = this.FindHouseByWorldPosition(v2WorldConnectPosition);

            {
                if (this.xConnectingHouse != null)
                {
                    if (this.enMenuLevel == MenuLevel.DoorwayMovement)
                    {
                        // While moving a doorway, only the room it already connects to may be the
                        // target.
                        if (this.xConnectingHouse != this.xSelectedDoorway.xConnectedDoorway.xOwnerHouse)
                        {
                            this.xConnectingHouse = null;
                            return;
                        }
                    }

                // The target's wall pushes are copied before any change so they can be restored if
                // the connection is dropped.
                lbyConnectingHouse_OriginalWallPushUp = this.xConnectingHouse.lbyWallPushUp.ToList();
                lbyConnectingHouse_OriginalWallPushDown = this.xConnectingHouse.lbyWallPushDown.ToList();

                Vector2 v2Offset = (this.xActiveHouse.v2HousingGridOffset - this.xConnectingHouse.v2HousingGridOffset);
                //This is the offset of the grid cells, where everything inside it draws EXCLUDING the walls:
                v2Offset /= this.xParentHouse.v2CellSize;

                byte byDoorwayPosition;
                if (v2AddNewRoomSelection.X == -1 || v2AddNewRoomSelection.X == this.xActiveHouse.byHouseWidth)
                {
                    float fPos = (byte)(v2AddNewRoomSelection.Y + v2Offset.Y);
                    // A side doorway needs row byPosition plus two ladder rows below it, so the
                    // door row is held between 1 and byHouseHeight - 3.
                    if (fPos < 1 || fPos > this.xConnectingHouse.byHouseHeight - 3) //Ladder space between cells 0, 1, and cell 2.  Going down, 2 spaces
                    {
                        return;
                    }
                    byDoorwayPosition = (byte)fPos;

                    //Lastly we need to check if we're obstructing another room:
                    if (v2AddNewRoomSelection.X == -1)
                    {
                        // The rooms must leave a horizontal gap of more than 40 pixels; on the
                        // right side the gap must also stay under 80.
                        if (this.xConnectingHouse.v2HousingGridOffset.X + this.xConnectingHouse.v2CellSize.X * this.xConnectingHouse.byHouseWidth - this.xActiveHouse.v2HousingGridOffset.X >= -40)
                        {
                            return;
                        }

                        for (int i = 0; i < xConnectingHouse.lxDoorPlacementsRight.Count; i++)
                        {
                            if (SoG.Utility.IsWithinRange(xConnectingHouse.lxDoorPlacementsRight[i].byPosition, byDoorwayPosition - 8, byDoorwayPosition + 8))
                            {
                                return;
                            }
                        }
                    }
                    else
                    {
                        if (this.xActiveHouse.v2HousingGridOffset.X + this.xActiveHouse.v2CellSize.X * this.xActiveHouse.byHouseWidth - this.xConnectingHouse.v2HousingGridOffset.X >= -40)
                        {
                            return;
                        }

                        if (this.xActiveHouse.v2HousingGridOffset.X + this.xActiveHouse.v2CellSize.X * this.xActiveHouse.byHouseWidth - this.xConnectingHouse.v2HousingGridOffset.X <= -80)
                        {
                            return;
                        }

                        for (int i = 0; i < xConnectingHouse.lxDoorPlacementsLeft.Count; i++)
                        {
                            if (SoG.Utility.IsWithinRange(xConnectingHouse.lxDoorPlacementsLeft[i].byPosition, byDoorwayPosition - 8, byDoorwayPosition + 8))
                            {
                                return;
                            }
                        }
                    }
                }
                else
                {
                    float fPos = v2AddNewRoomSelection.X + v2Offset.X;
                    if (fPos < 1 || fPos > this.xConnectingHouse.byHouseWidth - 3) //Ladder space between cells 0, 1, and cell 2.  Going down, 2 spaces
                    {
                        return;
                    }
                    byDoorwayPosition = (byte)fPos;

                    //Lastly we need to check if we're obstructing another room:
                    if (v2AddNewRoomSelection.Y == -1)
                    {
                        for (int i = 0; i < xConnectingHouse.lxDoorPlacementsDown.Count; i++)
                        {
                            if (SoG.Utility.IsWithinRange(xConnectingHouse.lxDoorPlacementsDown[i].byPosition, byDoorwayPosition - 2, byDoorwayPosition + 2))
                            {
                                return;
                            }
                        }
                    }
                    else
                    {
                        for (int i = 0; i < xConnectingHouse.lxDoorPlacementsUp.Count; i++)
                        {
                            if (SoG.Utility.IsWithinRange(xConnectingHouse.lxDoorPlacementsUp[i].byPosition, byDoorwayPosition - 2, byDoorwayPosition + 2))
                            {
                                return;
                            }
                        }
                        //Check if this wall is occupied by a wall item, where the doorway would fit:
                        for (int i = 0; i < 4; i++)
                        {
                            for (int y = 0; y < this.xConnectingHouse.byHouseWallHeight; y++)
                            {
                                // Checks the four decoration columns on the target wall where the
                                // matching top doorway would be cut.
                                int iCheckX = byDoorwayPosition * 2 + i;
                                //Check if it's occupied...
                                if (this.xConnectingHouse.axWallDecorations[iCheckX, y].liFurniture.Count > 0)
                                {
                                    return;
                                }
                            }
                        }
                    }
                }

                //If we've made it this far, we've passed ALL checks.
                this.dsbCheckedPossibilities["canconnect"] = true;
                }
            }
        }
        /// <summary>
        /// Returns true when a decoration of the given width spans floor columns whose upper wall
        /// is pushed down by different amounts, meaning it would cross a step in the wall.
        /// </summary>
        private bool IsWallitemOnSkarv(int x, int width)
        {
            // Wall decoration columns are half-width, so decoration column x sits over floor
            // column x / 2. Example: x 7 maps to floor column 3.
            int base_wall = x / 2;
            byte base_position = this.xActiveHouse.lbyWallPushDown[base_wall];

            for (int i = 0; i < width; i++)
            {
                base_wall = (x + i) / 2;
                byte current_position = this.xActiveHouse.lbyWallPushDown[base_wall];
                if (base_position != current_position)
                {
                    return true;
                }
            }

            return false;
        }
        private void DeleteHouse(SoG.House xToDelete, bool bIncludingBranches = true)
        {
            // If the player stands in the room being deleted, control and the player move first to
            // a connected room nearer the parent, so the player is never left inside a removed
            // room.
            if (xToDelete == this.xActiveHouse)
            {
                List<SoG.House> conhouse2 = xToDelete.GetConnectedHouses();
                foreach (SoG.House xConn in conhouse2)
                {
                    if (xConn.iDistanceToParent < xToDelete.iDistanceToParent)
                    {
                        this.ChangeActiveHouse(xConn);
                        SoG.CAS.LocalPlayer.xEntity.xTransform.SetBoth(xConn.GetRoomEntrancePoint());
                        break;
                    }
                }
            }
            if (bIncludingBranches)
            {
                lxHousesDeletedThisFrame.Clear();
                lxHousesDeletedThisFrame.Add(xToDelete);
                // Asks which rooms would still be reached with this one gone; those survive, every
                // other sub-room is treated as cut off and goes with it.
                List<SoG.House> lxHousesBehindRemoved = this.xParentHouse.RecalculateDoorways_SimulateRemovedRoom(this.xParentHouse.lxSubHouses, xToDelete);
                //Let's find all the OTHER houses that will be deleted in the process of this one too:
                List<SoG.House> lxYetUnprocessedHouses = this.xParentHouse.lxSubHouses.ToList();
                lxYetUnprocessedHouses.Remove(xToDelete);
                for (int i = 0; i < lxYetUnprocessedHouses.Count; i++)
                {
                    if (lxHousesBehindRemoved.Contains(lxYetUnprocessedHouses[i]))
                    {
                        // Decrementing i after RemoveAt keeps the loop from skipping the element
                        // that slid into the removed slot.
                        lxYetUnprocessedHouses.RemoveAt(i--);
                    }
                }
                // The refund covers the deleted room plus every cut-off room, each priced by
                // CalculateRoomValue.
                int totalLumberRecoup = this.CalculateRoomValue(xToDelete);
                foreach (SoG.House xSub in lxYetUnprocessedHouses)
                {
                    totalLumberRecoup += this.CalculateRoomValue(xSub);
                    // Branches are deleted with bIncludingBranches false so each one neither
                    // recurses into its own branch search nor adds lumber a second time; the
                    // refund total is gathered here only.
                    this.DeleteHouse(xSub, false);
                    lxHousesDeletedThisFrame.Add(xSub);
                }
                SoG.CAS.LocalPlayer.xInventory.AddItem(SoG.ItemCodex.ItemTypes._KeyItem_Lumber, totalLumberRecoup);
            }
            #region clear_all_items
            this.ClearHouse(xToDelete);
            #endregion clear_all_items
            #region deleting
            byte byIterate;
            // Each doorway is found again by a world point just outside the matching wall (6 cells
            // above, 5 below, 4 left, 3 right), so the linked doorway in the neighbouring room
            // goes too.
            foreach (SoG.House.DoorWay xDoor in xToDelete.lxDoorPlacementsUp)
            {
                byIterate = xDoor.byPosition;
                RemoveDoorwayByWorldPosition(xToDelete.v2HousingGridOffset + new Vector2(byIterate, -6) * this.v2CellSize);
            }
            foreach (SoG.House.DoorWay xDoor in xToDelete.lxDoorPlacementsDown)
            {
                byIterate = xDoor.byPosition;
                RemoveDoorwayByWorldPosition(xToDelete.v2HousingGridOffset + new Vector2(byIterate, xToDelete.byHouseHeight + 5) * this.v2CellSize);
            }
            foreach (SoG.House.DoorWay xDoor in xToDelete.lxDoorPlacementsLeft)
            {
                byIterate = xDoor.byPosition;
                RemoveDoorwayByWorldPosition(xToDelete.v2HousingGridOffset + new Vector2(-4, byIterate) * this.v2CellSize);
            }
            foreach (SoG.House.DoorWay xDoor in xToDelete.lxDoorPlacementsRight)
            {
                byIterate = xDoor.byPosition;
                RemoveDoorwayByWorldPosition(xToDelete.v2HousingGridOffset + new Vector2(xToDelete.byHouseWidth + 3, byIterate) * this.v2CellSize);
            }
            #endregion deleting
            #region deregister-colliders
            // Any collider whose world position falls inside the room's floor rectangle is
            // unregistered; colliders on the wall strip above the floor lie outside this
            // rectangle.
            Rectangle recBounds = new Rectangle((int)xToDelete.v2HousingGridOffset.X, (int)xToDelete.v2HousingGridOffset.Y, (int)(xToDelete.byHouseWidth * xToDelete.v2CellSize.X), (int)(xToDelete.byHouseHeight * xToDelete.v2CellSize.Y));
            // Stepping i back after RemoveAt keeps the scan from skipping the next collider.
            for (int i = 0; i < lcolCurrentColliders.Count; i++)
            {
                if (recBounds.Contains(SoG.Utility.Vector2ToPoint(lcolCurrentColliders[i].WorldPosition)))
                {
                    SoG.Program.game.xCollisionMaster.UnregisterCollider(lcolCurrentColliders[i]);
                    lcolCurrentColliders.RemoveAt(i--);
                }
            }
            #endregion deregister-colliders
            #region deregister-rendercontrollers
            xToDelete.xDarknessRC.Unregister();
            xToDelete.xFloorRC.Unregister();
            xToDelete.xWallsRC.Unregister();
            SoG.Program.game.xRenderMaster.lxLocalDarknessAreas.Remove(xToDelete.xLocalDarknessControls);
            // The room leaves lxSubHouses only after its doorways, colliders and render
            // controllers are gone, since the steps above still read its geometry.
            this.xParentHouse.lxSubHouses.Remove(xToDelete);
            this.bExitingMenu = true;
            #endregion deregister-rendercontrollers
        }
        public int CalculateRoomValue(SoG.House xHouse)
        {
            // Lumber per room is height times width plus a flat 51 (75 - 12 * 2). Example: an 8 by
            // 10 room is worth 80 + 51 = 131.
            return xHouse.byHouseHeight * xHouse.byHouseWidth + 75 - 12 * 2; //Gets LUMBER value, the house itself is constant with no doorways but uses one in determining width.
        }
        public int CalculateFullHouseValue()
        {
            // Sums only lxSubHouses, so the parent house itself adds nothing to the total.
            int iTotalValue = 0; //The parent is NOT included in this - "Full House" refers to your entire plot of all rooms on ALL PARTS (AKA, house, branches, etc)
            foreach (SoG.House xHouse in this.xParentHouse.lxSubHouses)
            {
                iTotalValue += this.CalculateRoomValue(xHouse);
            }
            return iTotalValue;
        }

        private void MoveRoom(SoG.House xToMove, Vector2 v2NewPosition)
        {
            xToMove.v2HousingGridOffset = v2NewPosition;
            // The wall strip is drawn 60 pixels above the floor grid, so it moves with the room.
            xToMove.v2WallStart = v2NewPosition + new Vector2(0, -60);
            xToMove.xDarknessRC.xTransform.v2Pos = xToMove.v2HousingGridOffset;
            xToMove.xWallsRC.xTransform.v2Pos = xToMove.v2HousingGridOffset;
            xToMove.xFloorRC.xTransform.v2Pos = xToMove.v2HousingGridOffset;
            this.RefreshAll(xToMove);
        }
        private void RefreshAll(SoG.House xToRefresh)
        {
            // Sorting and placement use the shared grid offset, so it is set to the room first.
            this.v2GridOffset = xToRefresh.v2HousingGridOffset;
            this.ReSortEverything(xToRefresh);
            foreach (SoG.HousingItem xBoogerFace in xToRefresh.dixLoadedHousingItems.Values)
            {
                if (xBoogerFace.enItemCategory == SoG.HousingItem.Category.Carpet)
                {
                    xBoogerFace.xRenderComponent.xTransform.v2Pos = xToRefresh.v2HousingGridOffset + SoG.Utility.PointToVector2(xBoogerFace.pOwnerCell) * xToRefresh.v2CellSize;
                }
                else if (xBoogerFace.enItemCategory == SoG.HousingItem.Category.WallDecoration)
                {
                    // Wall decorations move down with the upper wall of their floor column, column
                    // X / 2.
                    xBoogerFace.xRenderComponent.xTransform.v2Pos = xToRefresh.v2WallStart + new Vector2(xToRefresh.v2WallCellSize.X * xBoogerFace.pOwnerCell.X, xToRefresh.v2WallCellSize.Y * xBoogerFace.pOwnerCell.Y + xToRefresh.lbyWallPushDown[xBoogerFace.pOwnerCell.X / 2] * xToRefresh.v2CellSize.Y);
                }
            }
            this.UpdateDarkness(xToRefresh);
        }
    }
}
