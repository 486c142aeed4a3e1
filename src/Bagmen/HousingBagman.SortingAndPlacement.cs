/*
 * Handles the geometry and ordering work behind the Housing menu. It tests whether a room being
 * resized or added would leave recFullBounds or overlap a sibling in xParentHouse.lxSubHouses,
 * sets each room's darkness overlay, and plays the fade-out effect for removed furniture. It also
 * collects furniture stacked on a base item, orders a selection by cell and height, and recomputes
 * the world position and virtual render height of every furniture item so stacks draw in the right
 * order. Most methods share the instance state xActiveHouse, xParentHouse and lxSelectedGroup.
 * ReSortEverything relies on SortStackByHeight ordering items lowest first, so that bases are
 * handled before the items resting on them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using SoG;

namespace Bagmen
{
    //Handles the updates and checks for the Housing menu
    public partial class HousingBagman : Bagman, ICanHazInput
    {
        #region Housing Menu and Edit mode

        /// <summary>
        /// Returns true as soon as any room in lxRoomsToCheck, shifted by v2Offset, either leaves
        /// recFullBounds or overlaps the padded rectangle of another sub-house, and false
        /// otherwise. When shrinking, the active room's own rectangle is not shifted. Instead,
        /// whenever the active room is the one being compared against, its rectangle is trimmed by
        /// the offset.
        /// </summary>
        private bool RoomsCollide_Resize(List<House> lxRoomsToCheck, Vector2 v2Offset, bool bIsShrinking = false, params House[] axHousesToIgnore)
        {
            // This flag stays false; every collision returns true directly, so reaching the end
            // means nothing collided.
            bool bCollides = false;
            List<House> lxIgnore = axHousesToIgnore.ToList();
            foreach (House xRoom in lxRoomsToCheck)
            {
                Vector2 v2LocalOffset = v2Offset;
                if (xRoom == xActiveHouse)
                {
                    if (bIsShrinking)
                    {
                        v2LocalOffset = Vector2.Zero;
                    }
                }

                // The padded rectangle reaches 9 px past each side, 65 px above the grid offset
                // (60 plus 5) and 10 px below the floor. For example, offset (100,200) with 4
                // cells of width 30 gives X 91 and width 138 before the adjustments below.
                Rectangle recTest = new Rectangle((int)xRoom.v2HousingGridOffset.X - 9 + (int)v2LocalOffset.X, (int)xRoom.v2HousingGridOffset.Y - 60 - 5 + (int)v2LocalOffset.Y, (int)(xRoom.byHouseWidth * xRoom.v2CellSize.X) + 18, (int)(xRoom.byHouseHeight * xRoom.v2CellSize.Y) + 15 + 60);
                // Moving X left by 5 and then widening by 10 adds 5 px of margin on both the left
                // and the right.
                recTest.X = recTest.X - 5;
                recTest.Width = recTest.Width + 5;
                recTest.Width = recTest.Width + 5;

                if (!recFullBounds.Contains(recTest))
                {
                    return true;
                }

                foreach (House xHouse in xParentHouse.lxSubHouses)
                {
                    // A sibling is compared only if it is the active room or is not itself in the
                    // set being moved. It must also not be in the ignore list and not be the room
                    // under test, so rooms that move together are not tested against each other.
                    if (xHouse == xActiveHouse || !lxRoomsToCheck.Contains(xHouse))
                    {
                        if (!lxIgnore.Contains(xHouse))
                        {
                            if (xHouse != xRoom)
                            {
                                // The sibling rectangle uses +10 rather than +15 in height, so its
                                // bottom margin is 5 px against the 10 px of the room under test.
                                Rectangle recSubHouse = new Rectangle((int)xHouse.v2HousingGridOffset.X - 9, (int)xHouse.v2HousingGridOffset.Y - 60 - 5, (int)(xHouse.byHouseWidth * xHouse.v2CellSize.X) + 18, (int)(xHouse.byHouseHeight * xHouse.v2CellSize.Y) + 10 + 60);
                                if (xHouse == xActiveHouse)
                                {
                                    if (bIsShrinking)
                                    {
                                        // The sign of each offset component picks the edge to pull
                                        // in. Offset X = 30 moves the left edge right by 30 and
                                        // narrows by 30. Offset X = -30 only narrows by 30, which
                                        // pulls the right edge in. Y works the same way on the top
                                        // and bottom edges.
                                        if (v2Offset.X > 0)
                                        {
                                            recSubHouse.X += (int)v2Offset.X;
                                            recSubHouse.Width -= (int)v2Offset.X;
                                        }
                                        else if (v2Offset.X < 0)
                                        {
                                            recSubHouse.Width += (int)v2Offset.X;
                                        }
                                        if (v2Offset.Y > 0)
                                        {
                                            recSubHouse.Y += (int)v2Offset.Y;
                                            recSubHouse.Height -= (int)v2Offset.Y;
                                        }
                                        else if (v2Offset.Y < 0)
                                        {
                                            recSubHouse.Height += (int)v2Offset.Y;
                                        }
                                    }
                                }
                                // Rooms with doors on a side get 5 px more on that side, so a door
                                // cannot touch a neighbour.
                                if (xHouse.lxDoorPlacementsLeft.Count > 0)
                                {
                                    recSubHouse.X = recSubHouse.X - 5;
                                    recSubHouse.Width += 5;
                                }
                                if (xHouse.lxDoorPlacementsRight.Count > 0)
                                {
                                    recSubHouse.Width += 5;
                                }
                                if (recSubHouse.Intersects(recTest))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            return bCollides;
        }

        /// <summary>
        /// When the new-room selection row is -1, placement is refused if any wall decoration slot
        /// in the four columns starting at selection X * 2 holds furniture, at any wall row. After
        /// that, a fixed 140 x 126 footprint must fit inside recFullBounds and clear every padded
        /// sub-house rectangle.
        /// </summary>
        private bool CanPlaceRoomAt(Vector2 v2TopLeftNewRoom)
        {
            if (enMenuLevel == MenuLevel.AddNewRoom && v2AddNewRoomSelection.Y == -1)
            {
                for (int c = 0; c < 4; c++)
                {
                    for (int y = 0; y < xActiveHouse.byHouseWallHeight; y++)
                    {
                        // For example, selection X = 1 checks wall columns 2 through 5.
                        int iX = (int)v2AddNewRoomSelection.X * 2;
                        iX += c;
                        if (xActiveHouse.axWallDecorations[iX, y].liFurniture.Count > 0)
                        {
                            return false;
                        }
                    }
                }
            }
            // The footprint starts 10 px left of and 3 px above the requested top-left corner,
            // whatever size the new room will be.
            Rectangle recTotal = new Rectangle((int)v2TopLeftNewRoom.X - 10, (int)v2TopLeftNewRoom.Y - 3, 140, 126);
            if (!recFullBounds.Contains(recTotal))
            {
                return false;
            }
            foreach (House xRoom in xParentHouse.lxSubHouses)
            {
                // Same padding as the sibling rectangle in RoomsCollide_Resize: 9 px per side plus
                // 5 more on the left and right, 65 px above and 5 px below.
                Rectangle recTest = new Rectangle((int)xRoom.v2HousingGridOffset.X - 9, (int)xRoom.v2HousingGridOffset.Y - 60 - 5, (int)(xRoom.byHouseWidth * xRoom.v2CellSize.X) + 18, (int)(xRoom.byHouseHeight * xRoom.v2CellSize.Y) + 10 + 60);
                recTest.X = recTest.X - 5;
                recTest.Width += 10;
                // A room with no parent house gets 20 px more clearance below it.
                if (xRoom.xParentHouse == null)
                {
                    recTest.Height += 20;
                }

                if (recTest.Intersects(recTotal))
                {
                    return false;
                }
            }
            return true;
        }
        #endregion

        /// <summary>
        /// Refreshes the overlay of every sub-house in list order, including the active one, which
        /// picks up iLightLevel.
        /// </summary>
        private void UpdateDarknessAll()
        {
            foreach (House xRoom in xParentHouse.lxSubHouses)
            {
                UpdateDarkness(xRoom);
            }
        }

        /// <summary>
        /// The active room first takes the current iLightLevel, so edits to the light level show at
        /// once. Other rooms keep their stored iDarknessSetting.
        /// </summary>
        private void UpdateDarkness(House xThisHouse)
        {
            if (xThisHouse == xActiveHouse)
            {
                xThisHouse.iDarknessSetting = iLightLevel;
            }

            // The setting is a percentage, so 50 becomes 0.5.
            float fPercent = xThisHouse.iDarknessSetting / 100f;

            Color cRegularColor = new Color(29, 55, 237);

            // Scaling by 1.1 and clamping at 1 makes any setting of about 91 or more give the full
            // blue tint. For example, 50 gives 0.55, so the colour ends 45% of the way toward the
            // near-black colour.
            float fLerpAmount = fPercent * 1.1f;
            if (fLerpAmount > 1)
            {
                fLerpAmount = 1;
            }

            cRegularColor = Color.Lerp(cRegularColor, new Color(7, 8, 11), 1 - fLerpAmount);

            if (xThisHouse.xLocalDarknessControls != null)
            {
                // The area reaches 25 px past each side, 60 px above and 15 px below the room's
                // cells, plus 5 px more for the parent house. The cell size comes from the menu's
                // v2CellSize, not the room's own.
                xThisHouse.xLocalDarknessControls.recArea = new Rectangle((int)xThisHouse.v2HousingGridOffset.X - 25, (int)xThisHouse.v2HousingGridOffset.Y - 60, (int)(v2CellSize.X * xThisHouse.byHouseWidth) + 50, (int)(v2CellSize.Y * xThisHouse.byHouseHeight) + 60 + 15 + (xThisHouse == xParentHouse ? 5 : 0));
                // The overlay colour is scaled by the remaining darkness. A setting of 100
                // multiplies by 0, which zeroes every channel including alpha, while 0 keeps the
                // full near-black colour.
                xThisHouse.xLocalDarknessControls.cDarknessCol = cRegularColor * (1 - fPercent);
                xThisHouse.xLocalDarknessControls.cToDiscard = cDarknessColor;
                // The controls object is added to the shared render list only once, so calling
                // this every update does not stack duplicate overlays.
                if (!Program.game.xRenderMaster.lxLocalDarknessAreas.Contains(xThisHouse.xLocalDarknessControls))
                {
                    Program.game.xRenderMaster.lxLocalDarknessAreas.Add(xThisHouse.xLocalDarknessControls);
                }
            }
        }

        private void CreateRemovalEffect(HousingItem x)
        {
            // A non-empty sCurrentSkin means the skin's render component is the one on screen, so
            // that one is exploded instead of the base.
            RenderComponent xCopyRender = x.xRenderComponent;
            if (x.sCurrentSkin != "")
            {
                xCopyRender = x.dsxFurnitureSkins[x.sCurrentSkin];
            }

            Program.game._EntityMaster_AddWatcher(new Watchers.FadeAwayInPixelExplosion(xCopyRender, 0, 2.0f, 0.95f, 5, 15, false), true);

            // Each attached entity gets its own explosion, so nothing attached is left visible
            // while the item fades.
            foreach (IEntity xEntity in x.lxAttachedEntities)
            {
                Program.game._EntityMaster_AddWatcher(new Watchers.FadeAwayInPixelExplosion(xEntity.GetRenderComponentIfAny(), 0, 2.0f, 0.95f, 5, 15, false), true);
            }
        }

        /// <summary>
        /// Only lx[0] is used as the base; an empty list gives an empty result. Starting from the
        /// base's footprint, cells are explored outward. Any item in a visited cell whose height is
        /// at or above the base's height pulls its own footprint into the search. So items that
        /// bridge onto neighbouring cells bring those cells, and everything at or above that height
        /// in them, into the result.
        /// </summary>
        private List<HousingItem> GetConnectedItems(List<HousingItem> lx)
        {
            List<HousingItem> liObjects = new List<HousingItem>();
            if (lx.Count > 0)
            {
                HousingItem xBase = lx[0];
                // Render offset Y becomes more negative as items stack higher, so its negation is
                // the height above the floor.
                float fInitialHeightOffset = -xBase.xRenderComponent.v2OffsetRenderPos.Y;

                List<Point> lpOriginalCells = new List<Point>();
                List<Point> lpCellsToVisit = new List<Point>();

                for (int x = 0; x < xBase.iItemWidth; x++)
                {
                    for (int y = 0; y < xBase.iItemHeight; y++)
                    {
                        Point pScan = new Point(xBase.pOwnerCell.X + x, xBase.pOwnerCell.Y + y);
                        if (!lpOriginalCells.Contains(pScan))
                        {
                            lpOriginalCells.Add(pScan);
                        }
                    }
                }

                // Each cell is moved from the frontier to lpCellsToVisit exactly once and is never
                // re-added while it sits in either list, so the loop ends.
                while (lpOriginalCells.Count > 0)
                {
                    List<HousingItem> lxCheck = xActiveHouse.GetFurnitureStack(lpOriginalCells[0]);
                    for (int i = 0; i < lxCheck.Count; i++)
                    {
                        HousingItem xStack = lxCheck[i];
                        if (-xStack.xRenderComponent.v2OffsetRenderPos.Y >= fInitialHeightOffset)
                        {
                            for (int x = 0; x < xStack.iItemWidth; x++)
                            {
                                for (int y = 0; y < xStack.iItemHeight; y++)
                                {
                                    Point pScan = new Point(xStack.pOwnerCell.X + x, xStack.pOwnerCell.Y + y);
                                    if (!lpOriginalCells.Contains(pScan) && !lpCellsToVisit.Contains(pScan))
                                    {
                                        lpOriginalCells.Add(pScan);
                                    }
                                }
                            }
                        }
                    }
                    lpCellsToVisit.Add(lpOriginalCells[0]);
                    lpOriginalCells.RemoveAt(0);
                }

                // Second pass: the unique items at or above the base height in every explored
                // cell, with a stack shared by two cells added once.
                while (lpCellsToVisit.Count > 0)
                {
                    List<HousingItem> lxCells = xActiveHouse.GetFurnitureStack(lpCellsToVisit[0]);
                    for (int x = 0; x < lxCells.Count; x++)
                    {
                        if (-lxCells[x].xRenderComponent.v2OffsetRenderPos.Y >= fInitialHeightOffset)
                        {
                            if (!liObjects.Contains(lxCells[x]))
                            {
                                liObjects.Add(lxCells[x]);
                            }
                        }
                    }
                    lpCellsToVisit.RemoveAt(0);
                }
            }
            return liObjects;
        }


        /// <summary>
        /// Only a single selected item whose bCanRotate is set may rotate, and its current rotation
        /// is kept in byOriginalRotationOfSelected. Empty or multi-item selections leave
        /// bCanRotateSelection false.
        /// </summary>
        private void CheckRotationForSelection()
        {
            bCanRotateSelection = false;
            if (lxSelectedGroup.Count == 0)
            {
                return;
            }
            if (!lxSelectedGroup[0].bCanRotate)
            {
                return;
            }
            if (lxSelectedGroup.Count == 1)
            {
                bCanRotateSelection = true;
                byOriginalRotationOfSelected = lxSelectedGroup[0].byRotation;
            }
        }

        /// <summary>
        /// The item must be a DynamicHousingItem, or the casts throw. Left and Right move
        /// iAddonSelection between 0 and dsxFurnitureSkins.Count - k, stopping at each end. After a
        /// move, the skin at that index in lsSkinListOrder is applied right away as a preview.
        /// </summary>
        private void AddonSelectInput(LocalInputHelper xMenuInput, HousingItem xAffectedItem)
        {
            bool bResoundHighlight = false;
            int k = 0;
            // When the base is hidden while skins show, the top of the range drops by one. For
            // example, 3 skins give 0..2 with the base hidden and 0..3 otherwise.
            if (((DynamicHousingItem)xAffectedItem).bHideBaseWhenSkinsAreShown)
            {
                k = 1;
            }
            if (xMenuInput.Left.bPressed)
            {
                if (iAddonSelection > 0)
                {
                    iAddonSelection--;
                    if (iAddonSelection < 0)
                    {
                        iAddonSelection = xAffectedItem.dsxFurnitureSkins.Count - k;
                    }
                    bResoundHighlight = true;
                }
            }
            else if (xMenuInput.Right.bPressed)
            {
                if (iAddonSelection < xAffectedItem.dsxFurnitureSkins.Count - k)
                {
                    iAddonSelection++;
                    if (iAddonSelection > xAffectedItem.dsxFurnitureSkins.Count - k)
                    {
                        iAddonSelection = 0;
                    }
                    bResoundHighlight = true;
                }
            }
            if (bResoundHighlight)
            {
                Program.game.xSoundSystem.PlayInterfaceCue("Menu_Move");
                List<string> lsSkinsForSelect = xAffectedItem.lsSkinListOrder;
                xAffectedItem.sCurrentSkin = lsSkinsForSelect[iAddonSelection];
                ((DynamicHousingItem)xAffectedItem).SetNewSkin(xAffectedItem.sCurrentSkin);
            }
            // Leaving the add-on picker puts back the skin recorded in densRecentAddons for this
            // item type, not the skin just previewed.
            if (xMenuInput.MenuBack.bPressed || xMenuInput.MenuButton.bPressed)
            {
                bInAddonSelect = false;
                ((DynamicHousingItem)xAffectedItem).SetNewSkin(densRecentAddons[xAffectedItem.enType]);
                Program.game.xSoundSystem.PlayInterfaceCue("Menu_Cancel");
            }
        }

        /// <summary>
        /// Regroups the selection in row-major order over the first item's footprint, so each owner
        /// cell's items come out together, ordered lowest first. With a footprint 2 wide and 2
        /// tall, j = 0..3 maps to offsets (0,0), (1,0), (0,1), (1,1). An item whose owner cell lies
        /// outside that footprint is not carried into the rebuilt list.
        /// </summary>
        private void SortSelectionStackByCel()
        {
            HousingItem xBase = lxSelectedGroup[0];
            int iSize = xBase.iItemHeight * xBase.iItemWidth;
            List<HousingItem>[] lxNew = new List<HousingItem>[iSize];

            for (int j = 0; j < iSize; j++)
            {
                lxNew[j] = new List<HousingItem>();
                int iX = j % xBase.iItemWidth;
                int iY = j / xBase.iItemWidth;
                Point pScan = new Point(xBase.pOwnerCell.X + iX, xBase.pOwnerCell.Y + iY);

                for (int i = 0; i < lxSelectedGroup.Count; i++)
                {
                    if (lxSelectedGroup[i].pOwnerCell == pScan)
                    {
                        lxNew[j].Add(lxSelectedGroup[i]);
                        // Stepping i back after RemoveAt keeps the next element from being
                        // skipped.
                        lxSelectedGroup.RemoveAt(i--);
                    }
                }
                lxNew[j].Sort(new Comparison<HousingItem>((x1, x2) =>
                {
                    return (-x1.xRenderComponent.v2OffsetRenderPos.Y).CompareTo(-x2.xRenderComponent.v2OffsetRenderPos.Y);
                }));
            }

            lxSelectedGroup.Clear();

            for (int i = 0; i < iSize; i++)
            {
                for (int j = 0; j < lxNew[i].Count; j++)
                {
                    lxSelectedGroup.Add(lxNew[i][j]);
                }
            }
        }

        private void SortStackByHeight(List<HousingItem> lxToSort)
        {
            // Ascending by negated render offset Y puts the lowest item first and the highest
            // last.
            lxToSort.Sort(new Comparison<HousingItem>((x1, x2) =>
            {
                return (-x1.xRenderComponent.v2OffsetRenderPos.Y).CompareTo(-x2.xRenderComponent.v2OffsetRenderPos.Y);
            }));
        }

        /// <summary>
        /// lxToCheck must not be empty, since its first owner cell sets the reference floor height.
        /// A cell counts as blocked when it holds a top item that is either not a surface or lands
        /// where surfaces are disallowed. It also counts as blocked when its floor height differs
        /// from the reference.
        /// </summary>
        private List<HousingItem> GetObstructingItems(List<HousingItem> lxToCheck, bool bCanBeOnSurface)
        {
            List<HousingItem> lxObstructs = new List<HousingItem>();
            float fCurHeight = xActiveHouse.GetHeight(lxToCheck[0].pOwnerCell);
            foreach (HousingItem xItem in lxToCheck)
            {
                for (int j = 0; j < xItem.iItemWidth; j++)
                {
                    for (int i = 0; i < xItem.iItemHeight; i++)
                    {
                        Point pCell = new Point(xItem.pOwnerCell.X + j, xItem.pOwnerCell.Y + i);
                        HousingItem xTopMost = xActiveHouse.GetTopMostFurniture(pCell);
                        // The && binds tighter than ||, so a differing floor height flags the cell
                        // even when no furniture is on it.
                        if (xTopMost != null && (!xTopMost.bIsSurface || !bCanBeOnSurface) || xActiveHouse.GetHeight(pCell) != fCurHeight)
                        {
                            if (!lxObstructs.Contains(xTopMost))
                            {
                                lxObstructs.Add(xTopMost);
                            }
                        }
                    }
                }
            }
            return lxObstructs;
        }

        /// <summary>
        /// Poorly named. This method should probably be named "Fix pixel positions"
        /// </summary>
        private void ReSortEverything()
        {
            // Runs the per-house overload for each sub-house in list order. The selected-group
            // pass inside it runs once per house.
            foreach (House xThisHouse in xParentHouse.lxSubHouses)
            {
                ReSortEverything(xThisHouse);
            }
        }

        
        // this method always assumes that the first item in a stack is at the true height
        private void ReSortEverything(House xThisHouse)
        {
            // fMaxY tracks the highest stacked top in render-offset units, and iMaxH tracks a
            // virtual-height layer count. Both are reused by the selection pass and the main pass
            // and reset in between.
            float fMaxY = 0; int iMaxH = 0;

            bool bWeHaveSelectedStack = false; //Does the player have anything currently held? 

            // Only Furniture-category items are restacked. Sorting them lowest first lets each
            // item's base be placed before it.
            List<HousingItem> lxFurniture = xThisHouse.dixLoadedHousingItems.Values.ToList<HousingItem>();
            for (int x = 0; x < lxFurniture.Count; x++)
            {
                if (lxFurniture[x].enItemCategory != HousingItem.Category.Furniture)
                {
                    lxFurniture.RemoveAt(x--);
                }
            }
            SortStackByHeight(lxFurniture);

            if (lxSelectedGroup != null && lxSelectedGroup.Count > 0) //If we have anything selected
            {
                #region Sort the selected group
                bWeHaveSelectedStack = true;
                float fMaxOffsetY = 0f; float fMinY = -10000f;
                HousingItem xLowestItem = null;
                HousingItem xMinYItem = null;

                for (int i = 0; i < lxSelectedGroup.Count; i++)
                {
                    HousingItem xItem = lxSelectedGroup[i];
                    // fMinY ends as the largest, lowest-drawn offset among the selected items, and
                    // with >= a later item wins ties. The -10000 start lets the first item always
                    // qualify. For each such item, the floor height and top furniture under every
                    // footprint cell are checked. The topmost piece with the largest virtual
                    // height plus screen Y becomes xLowestItem, and the selected item over it
                    // becomes xMinYItem.
                    if (lxSelectedGroup[i].xRenderComponent.v2OffsetRenderPos.Y >= fMinY)
                    {
                        fMinY = lxSelectedGroup[i].xRenderComponent.v2OffsetRenderPos.Y;
                        if (xMinYItem == null)
                        {
                            xMinYItem = lxSelectedGroup[i];
                        }
                        for (int x = 0; x < xItem.iItemWidth; x++)
                        {
                            for (int j = 0; j < xItem.iItemHeight; j++)
                            {
                                float fCurrentHeight = xThisHouse.GetHeight(new Point(x + xItem.pOwnerCell.X, j + xItem.pOwnerCell.Y));
                                if (fCurrentHeight >= fMaxOffsetY)
                                {
                                    fMaxOffsetY = fCurrentHeight;
                                    HousingItem xCurTop = xThisHouse.GetTopMostFurniture(new Point(x + xItem.pOwnerCell.X, j + xItem.pOwnerCell.Y));

                                    if (xCurTop != null)
                                    {
                                        if (xLowestItem == null || (xCurTop.xRenderComponent.fVirtualHeight + xCurTop.xRenderComponent.xTransform.v2Pos.Y) > (xLowestItem.xRenderComponent.fVirtualHeight + xLowestItem.xRenderComponent.xTransform.v2Pos.Y))
                                        {
                                            xLowestItem = xCurTop;
                                            xMinYItem = lxSelectedGroup[i];
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Adding this moves the lowest selected item's offset to -fMaxOffsetY, so it rests
                // on the highest floor under it, and the rest of the group keeps its spacing. For
                // example, fMinY = -4 and fMaxOffsetY = 10 give -6, so that item's offset becomes
                // -10.
                float fYCorrection = -fMaxOffsetY - fMinY;
                for (int i = 0; i < lxSelectedGroup.Count; i++)
                {
                    lxSelectedGroup[i].xRenderComponent.v2OffsetRenderPos.Y += fYCorrection;
                    HousingItem xItem = lxSelectedGroup[i];
                    // World position = house grid offset + the item's cell times the cell size,
                    // plus half a cell when bPlacementOffset is set. For example, grid offset
                    // (100,50), cell (3,2) and cell size 16 give (148,82). The SubPosition flags
                    // add another half cell on their axis.
                    xItem.xEntity.xTransform.v2Pos = (xThisHouse.v2HousingGridOffset + ((xItem.bPlacementOffset ? v2CellSize / 2 : Vector2.Zero)) +
                        Utility.PointToVector2(xItem.pOwnerCell) * v2CellSize);

                    if (xItem.enSpecialAttributes.HasFlag(HousingItem.SpecialAttributes.SubPositionX))
                    {
                        xItem.xEntity.xTransform.v2Pos.X += v2CellSize.X / 2;
                    }
                    if (xItem.enSpecialAttributes.HasFlag(HousingItem.SpecialAttributes.SubPositionY))
                    {
                        xItem.xEntity.xTransform.v2Pos.Y += v2CellSize.Y / 2;
                    }

                    // Update runs after both the offset and the position are final.
                    xItem.Update();
                }

                // Each selected item's virtual height is stored relative to xMinYItem, so the
                // group can be lifted as one and keep its internal draw order.
                Dictionary<HousingItem, float> dixRenderOffsets = new Dictionary<HousingItem, float>();
                for (int i = 0; i < lxSelectedGroup.Count; i++)
                {
                    dixRenderOffsets[lxSelectedGroup[i]] = lxSelectedGroup[i].xRenderComponent.fVirtualHeight - xMinYItem.xRenderComponent.fVirtualHeight;
                }
                if (xLowestItem != null)
                {
                    fMaxY = 0f;
                    iMaxH = 0;
                    HousingItem xCurTop = xLowestItem;
                    float fSubtractOffset = -1f;
                    HousingItem xCurBase = xMinYItem;
                    if (xCurBase != null)
                    {
                        if (-xCurBase.xRenderComponent.v2OffsetRenderPos.Y + xCurBase.fHeight > fMaxY)
                        {
                            fMaxY = -xCurBase.xRenderComponent.v2OffsetRenderPos.Y + xCurBase.fHeight;
                        }

                        // The layer count must clear the stack under the base's owner cell by one.
                        // It rises to floor(fHeight) + 1 when the item beneath already sits more
                        // than one layer above that.
                        int iNewCheckLength = xThisHouse.GetFurnitureStack(xCurBase.pOwnerCell).Count;
                        if (iMaxH < iNewCheckLength + 1)
                        {
                            iMaxH = iNewCheckLength + 1;
                        }

                        float fHeight = xCurTop.xRenderComponent.fVirtualHeight;
                        
                        if (fHeight > iMaxH + 1)
                        {
                            iMaxH = (int)(fHeight) + 1;
                        }
                        // Screen-Y distance from the base to the item beneath, plus that item's
                        // virtual height, is the height the base must exceed to draw in front of
                        // it.
                        float fThisHeight = xCurTop.xRenderComponent.xTransform.v2Pos.Y - xCurBase.xRenderComponent.xTransform.v2Pos.Y;
                        fThisHeight += xCurTop.xRenderComponent.fVirtualHeight;
                        fSubtractOffset = fThisHeight;

                    }
                    // The base takes the larger of the layer count and that clearance plus 0.5.
                    // For example, iMaxH 3 and clearance 4.2 give 4.7, while iMaxH 6 gives 6.
                    xMinYItem.xRenderComponent.fVirtualHeight = iMaxH; 
                    if (iMaxH <= fSubtractOffset + 0.50f)
                    {
                        xMinYItem.xRenderComponent.fVirtualHeight = fSubtractOffset + 0.50f;
                    }
                    //resort selected group 
                    for (int i = 0; i < lxSelectedGroup.Count; i++)
                    {
                        lxSelectedGroup[i].xRenderComponent.fVirtualHeight = xMinYItem.xRenderComponent.fVirtualHeight + dixRenderOffsets[lxSelectedGroup[i]];
                    }

                }
                else
                {
                    // With nothing beneath, the group sits at the base's own fOffsetVirtualHeight,
                    // keeping its relative offsets.
                    float fOffset = xMinYItem.fOffsetVirtualHeight;
                    for (int i = 0; i < lxSelectedGroup.Count; i++)
                    {
                        lxSelectedGroup[i].xRenderComponent.fVirtualHeight = fOffset + dixRenderOffsets[lxSelectedGroup[i]];
                    }
                }
                #endregion
            }

            // With no furniture in this house, only the selection adjustment above is applied.
            if (lxFurniture.Count == 0)
            {
                return;
            }

            fMaxY = 0;
            iMaxH = 0;

            //Sort the rest, based on bottom to top

            Dictionary<Point, float> dixStackLowest = new Dictionary<Point, float>();
            // Per cell, dixBaseRenderHeights holds the render offset of the current stack top,
            // which grows more negative as items pile up. dixStackLowest holds the virtual height
            // of the last item placed there. New cells start at 0 because fMaxY and iMaxH were
            // just reset.
            Dictionary<Point, float> dixBaseRenderHeights = new Dictionary<Point, float>();

            for (int i = 0; i < lxFurniture.Count; i++)
            {
                HousingItem xCurBase = lxFurniture[i];
                if (!dixStackLowest.ContainsKey(xCurBase.pOwnerCell))
                {
                    dixStackLowest[xCurBase.pOwnerCell] = iMaxH;
                }
                if (!dixBaseRenderHeights.ContainsKey(xCurBase.pOwnerCell))
                {
                    dixBaseRenderHeights[xCurBase.pOwnerCell] = -fMaxY;
                }

                xCurBase.xEntity.xTransform.v2Pos = (xThisHouse.v2HousingGridOffset + ((xCurBase.bPlacementOffset ? v2CellSize / 2 : Vector2.Zero)) +
                    Utility.PointToVector2(xCurBase.pOwnerCell) * v2CellSize);

                if (xCurBase.enSpecialAttributes.HasFlag(HousingItem.SpecialAttributes.SubPositionX))
                {
                    xCurBase.xEntity.xTransform.v2Pos.X += v2CellSize.X / 2;
                }
                if (xCurBase.enSpecialAttributes.HasFlag(HousingItem.SpecialAttributes.SubPositionY))
                {
                    xCurBase.xEntity.xTransform.v2Pos.Y += v2CellSize.Y / 2;
                }

                // An item's offset and starting virtual height come only from its owner cell, even
                // when its footprint covers more cells.
                xCurBase.xRenderComponent.v2OffsetRenderPos.Y = dixBaseRenderHeights[xCurBase.pOwnerCell];
                xCurBase.xRenderComponent.fVirtualHeight = dixStackLowest[xCurBase.pOwnerCell] + 1;

                for (int x = 0; x < xCurBase.iItemWidth; x++)
                {
                    for (int y = 0; y < xCurBase.iItemHeight; y++)
                    {
                        Point pGridCell = new Point(xCurBase.pOwnerCell.X + x, xCurBase.pOwnerCell.Y + y);

                        if (!dixStackLowest.ContainsKey(pGridCell))
                        {
                            dixStackLowest[pGridCell] = iMaxH;
                        }
                        if (!dixBaseRenderHeights.ContainsKey(pGridCell))
                        {
                            dixBaseRenderHeights[pGridCell] = -fMaxY;
                        }

                        // Every covered cell's top rises by the item's height. For example, a
                        // piece with fHeight 6 on an empty cell gets offset 0 and leaves the cell
                        // at -6, so the next piece there gets offset -6.
                        dixBaseRenderHeights[pGridCell] -= xCurBase.fHeight;
                        dixStackLowest[pGridCell] = xCurBase.xRenderComponent.fVirtualHeight;
                    }
                }
            }
            // Second pass: virtual heights are refined against items already handled in this pass
            // that sit directly under each footprint cell.
            List<HousingItem> lxSortedAlready = new List<HousingItem>();
            for (int i = 0; i < lxFurniture.Count; i++)
            {
                HousingItem xCurBase = lxFurniture[i];
                fMaxY = 0;
                iMaxH = 0;
                HousingItem xCurTop = null;
                float fSubtractOffset = -1;
                for (int x = 0; x < xCurBase.iItemWidth; x++)
                {
                    for (int j = 0; j < xCurBase.iItemHeight; j++)
                    {
                        // The cell's id list is copied so trimming leaves the house slot
                        // untouched. Entries are removed from the top down through this item's own
                        // id, leaving only the items beneath it. If the id is absent, the whole
                        // list empties.
                        List<ushort> liCurrentStack = xThisHouse.GetSlot(new Point(xCurBase.pOwnerCell.X + x, xCurBase.pOwnerCell.Y + j)).liFurniture;
                        liCurrentStack = liCurrentStack.ToList<ushort>();

                        for (int p = liCurrentStack.Count - 1; p >= 0; p--)
                        {
                            if (liCurrentStack[p] == xCurBase.iUniqueID)
                            {
                                liCurrentStack.RemoveAt(p);
                                break;
                            }
                            liCurrentStack.RemoveAt(p);
                        }

                        if (liCurrentStack.Count != 0)
                        {
                            // The last remaining id is the item directly under this one in that
                            // cell.
                            HousingItem xCurHousing = xThisHouse.dixLoadedHousingItems[liCurrentStack[liCurrentStack.Count - 1]];
                            if (xCurHousing != null)
                            {
                                if (lxSortedAlready.Contains(xCurHousing)) //only process if we've gotten an item that's already been sorted
                                {
                                    float fThisHeight = -xCurHousing.xRenderComponent.v2OffsetRenderPos.Y + xCurHousing.fHeight;
                                    if (fThisHeight > fMaxY)
                                    {
                                        fMaxY = fThisHeight;
                                    }

                                    int iNewCheckLength = xThisHouse.GetFurnitureStack(xCurHousing.pOwnerCell).Count;
                                    if (iMaxH < iNewCheckLength + 1)
                                    {
                                        iMaxH = iNewCheckLength + 1;
                                    }
                                    float fHeight = xCurHousing.xRenderComponent.fVirtualHeight;
                                    if (fHeight > iMaxH + 1)
                                    {
                                        iMaxH = (int)(fHeight) + 1;
                                    }

                                    if (xCurTop == null)
                                    {
                                        xCurTop = xCurHousing;
                                        float fThisHeight2 = xCurHousing.xRenderComponent.xTransform.v2Pos.Y - xCurBase.xRenderComponent.xTransform.v2Pos.Y;
                                        fThisHeight2 += xCurHousing.xRenderComponent.fVirtualHeight;
                                        fSubtractOffset = fThisHeight2;
                                    }
                                    else
                                    {
                                        float fThisHeight2 = xCurHousing.xRenderComponent.xTransform.v2Pos.Y - xCurBase.xRenderComponent.xTransform.v2Pos.Y;
                                        fThisHeight2 += xCurHousing.xRenderComponent.fVirtualHeight;
                                        if (fThisHeight2 > fSubtractOffset)
                                        {
                                            fSubtractOffset = fThisHeight2;
                                            xCurTop = xCurHousing;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // As in the selection pass, the larger of the layer count and clearance plus 0.5
                // wins. Because a tie goes to the clearance, the result is never just equal to an
                // item beneath.
                if (iMaxH <= fSubtractOffset)
                {
                    xCurBase.xRenderComponent.fVirtualHeight = fSubtractOffset + 0.5f;
                }
                else
                {
                    xCurBase.xRenderComponent.fVirtualHeight = iMaxH;
                }
                if (fMaxY == 0) //if we dont depend on another item for height, set to offset
                {
                    xCurBase.xRenderComponent.fVirtualHeight += xCurBase.fOffsetVirtualHeight;
                }
                lxSortedAlready.Add(xCurBase);
            }
        }
    
        /// <summary>
        /// The list is laid out as a grid four columns wide, with row = index / 4. iScrollOffset is
        /// the first visible row and six rows show at once. Each pressed direction plays the move
        /// cue and is applied in the order Down, Up, Right, Left. The return value reports whether
        /// any of them was pressed.
        /// </summary>
        public bool ProcessMovementInput(LocalInputHelper xMenuInput, List<ItemCodex.ItemTypes> list)
        {
            bool bMovedCursor = false;
            if (xMenuInput.Down.bPressed)
            {
                Program.game.xSoundSystem.PlayInterfaceCue("Menu_Move");
                iContentSelection += 4;
                // Stepping past the end clamps to the last item when already on the last row, and
                // otherwise wraps to the same column of row 0. With 10 items, 6 becomes 9, and 9
                // becomes 13 - 12 = 1.
                if (iContentSelection >= list.Count)
                {
                    if (iContentSelection / 4 == (list.Count - 1) / 4)
                    {
                        iContentSelection = list.Count - 1;
                    }
                    else
                    {
                        iContentSelection -= (((list.Count - 1) / 4) + 1) * 4;
                    }
                }
                // Keeps the selected row within the six visible rows, scrolling just enough in
                // either direction.
                if (iContentSelection / 4 - 5 > iScrollOffset)
                {
                    iScrollOffset = iContentSelection / 4 - 5;
                    if (iScrollOffset < 0)
                    {
                        iScrollOffset = 0;
                    }
                }
                else if (iContentSelection / 4 < iScrollOffset)
                {
                    iScrollOffset = iContentSelection / 4;
                }
                bMovedCursor = true;
            }
            if (xMenuInput.Up.bPressed)
            {
                Program.game.xSoundSystem.PlayInterfaceCue("Menu_Move");
                iContentSelection -= 4;
                // Stepping above row 0 wraps to the same column of the last row, clamped to the
                // last item. With 10 items, 1 becomes 9, 2 becomes 10 and is clamped to 9, and 0
                // becomes 8.
                if (iContentSelection < 0)
                {
                    iContentSelection += (((list.Count - 1) / 4) + 1) * 4;
                    if (iContentSelection >= list.Count)
                    {
                        iContentSelection = list.Count - 1;
                    }
                }
                if (iContentSelection / 4 - 5 > iScrollOffset)
                {
                    iScrollOffset = iContentSelection / 4 - 5;
                    if (iScrollOffset < 0)
                    {
                        iScrollOffset = 0;
                    }
                }
                else if (iContentSelection / 4 < iScrollOffset)
                {
                    iScrollOffset = iContentSelection / 4;
                }
                bMovedCursor = true;
            }
            if (xMenuInput.Right.bPressed)
            {
                Program.game.xSoundSystem.PlayInterfaceCue("Menu_Move");
                // On the last item, Right jumps to the first column of the last row. Otherwise it
                // steps right or wraps to column 0 of the same row. With 10 items, 9 becomes 8 and
                // 3 becomes 0.
                if (iContentSelection + 1 >= list.Count)
                {
                    iContentSelection = ((list.Count - 1) / 4) * 4;
                }
                else if(iContentSelection % 4 < 3)
                {
                    iContentSelection += 1;
                }
                else
                {
                    iContentSelection -= 3;
                }
                bMovedCursor = true;
            }
            if (xMenuInput.Left.bPressed)
            {
                Program.game.xSoundSystem.PlayInterfaceCue("Menu_Move");
                // From column 0, Left wraps to column 3 of the same row, clamped to the last item.
                // With 10 items, 8 becomes 11 and then 9. Left and Right stay within a row, so the
                // scroll never needs to change.
                if (iContentSelection % 4 > 0)
                {
                    iContentSelection -= 1;
                }
                else
                {
                    iContentSelection += 3;
                    if (iContentSelection + 1 >= list.Count)
                    {
                        iContentSelection = list.Count - 1;
                    }
                }
                bMovedCursor = true;
            }
            return bMovedCursor;
        }

    }
}
