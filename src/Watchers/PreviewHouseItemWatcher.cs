/*
 * Previews housing decoration in a separate small house. Init builds a 12×12 house held by its own
 * HousingBagman, plus a farsight render component that views part of it, and Update queues that
 * view for prerendering and updates the house each frame. Only one previewed item is kept at a
 * time, in xCurrentItem: SetNewItem replaces it, RotateIfPossible and NextSkin change it in place,
 * and RemoveItem takes it out. The wall and floor setters restyle the preview house directly.
 * OnRemove releases the item and the house's render components, so Init must have run before any
 * of these methods use xContainerHouse.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;

namespace Watchers
{
    public class PreviewHouseItemWatcher : Watcher
    {
        public Bagmen.HousingBagman xContainerHouseBag;
        public SoG.House xContainerHouse;
        public SoG.HousingItem xCurrentItem = null;

        /// <summary>
        /// The local player's own house wall and floor, filled in by GetDefaultWallpaper.
        /// </summary>
        public SoG.ItemCodex.ItemTypes enOwnHouseWall, enOwnHouseFloor;

        /// <summary>
        /// Defaults used for the preview house in Init and as fallbacks in GetDefaultWallpaper.
        /// </summary>
        public SoG.ItemCodex.ItemTypes enCurrentWall = SoG.ItemCodex.ItemTypes._Furniture_WallType00, enCurrentFloor = SoG.ItemCodex.ItemTypes._Furniture_FloorType00;

        public SoG.FarsightViewRenderComponent rcFarsight;

        public void ClearAndDestroy()
        {
            // Empties the preview house and flags the watcher for destruction.
            this.xContainerHouse.ClearHouse();
            this.bToBeDestroyed = true;
        }

        public void GetDefaultWallpaper()
        {
            // The player's own house bagman is looked up by ID 100 plus the local player's server
            // number, so player 2 gives ID 102.
            Bagmen.HousingBagman xOwnHouse = SoG.Program.game._EntityMaster_GetBagmanOfIDAndType<Bagmen.HousingBagman>((byte)(100 + SoG.CAS.LocalPlayer.xEntity.byPlayerNumberOnServer));
            if (xOwnHouse != null && xOwnHouse.xParentHouse != null)
            {
                this.enOwnHouseFloor = xOwnHouse.xParentHouse.enFloorType;
                this.enOwnHouseWall = xOwnHouse.xParentHouse.enWallType;
            }
            else
            {
                // Without an own house, falls back to the preview's current wall and floor.
                this.enOwnHouseWall = this.enCurrentWall;
                this.enOwnHouseFloor = this.enCurrentFloor;
            }
        }



        public void Init()
        {
            this.xContainerHouseBag = new Bagmen.HousingBagman(4);
            this.xContainerHouse = this.xContainerHouseBag.xParentHouse;
            this.xContainerHouse.v2HousingGridOffset = this.xContainerHouseBag.v2GridOffset;
            // The wall area starts 60 units above the grid offset, matching the -60 used in the
            // farsight rectangle.
            this.xContainerHouse.v2WallStart = this.xContainerHouse.v2HousingGridOffset + new Vector2(0f, -60f);

            this.xContainerHouse.Init(12, 12);

            this.xContainerHouse.SetFlooring(this.enCurrentFloor);
            this.xContainerHouse.SetWallpaper(this.enCurrentWall);

            // The viewed region is 100 by 135 and starts at the grid offset moved 60 up, so it
            // includes the wall area.
            this.rcFarsight = new SoG.FarsightViewRenderComponent(new Rectangle((int)this.xContainerHouse.v2HousingGridOffset.X, (int)this.xContainerHouse.v2HousingGridOffset.Y - 60, 100, 135), new Vector2(524f, 92f));
        }

        public override void Update()
        {
            SoG.Program.game.xRenderMaster.AddToPrerenderQueue(this.rcFarsight);
            this.xContainerHouse.Update();
        }

        public void SetNewWallpaper(SoG.ItemCodex.ItemTypes enType)
        {
            this.xContainerHouse.SetWallpaper(enType);
        }

        public void SetNewFloor(SoG.ItemCodex.ItemTypes enType)
        {
            this.xContainerHouse.SetFlooring(enType);
        }

        public void RemoveItem()
        {
            // Removal goes through the house call that matches the item's category, and
            // xCurrentItem is cleared even if nothing was removed.
            if (this.xCurrentItem != null)
            {
                if (this.xCurrentItem.enItemCategory == SoG.HousingItem.Category.Furniture)
                {
                    this.xContainerHouse.RemoveItem(this.xCurrentItem.pOwnerCell, true);
                }
                else if (this.xCurrentItem.enItemCategory == SoG.HousingItem.Category.Carpet)
                {
                    this.xContainerHouse.RemoveCarpet(this.xCurrentItem.pOwnerCell);
                }
                else if (this.xCurrentItem.enItemCategory == SoG.HousingItem.Category.WallDecoration)
                {
                    this.xContainerHouse.RemoveWallDecoration(this.xCurrentItem.pOwnerCell);
                }
            }

            this.xCurrentItem = null;
        }

        public void SetNewItem(SoG.ItemCodex.ItemTypes enType)
        {
            // The previous preview item is taken out the same way as in RemoveItem before the new
            // one is placed.
            if (this.xCurrentItem != null)
            {
                if (this.xCurrentItem.enItemCategory == SoG.HousingItem.Category.Furniture)
                {
                    this.xContainerHouse.RemoveItem(this.xCurrentItem.pOwnerCell, true);
                }
                else if (this.xCurrentItem.enItemCategory == SoG.HousingItem.Category.Carpet)
                {
                    this.xContainerHouse.RemoveCarpet(this.xCurrentItem.pOwnerCell);
                }
                else if (this.xCurrentItem.enItemCategory == SoG.HousingItem.Category.WallDecoration)
                {
                    this.xContainerHouse.RemoveWallDecoration(this.xCurrentItem.pOwnerCell);
                }
            }

            SoG.HousingItem xNew = SoG.HousingItemCodex.GetBasicInstance(enType);

            // Even widths are widened by one and flagged SubPositionX, so a width of 2 is treated
            // as 3.
            if (xNew.iItemWidth % 2 == 0)
            {
                xNew.iItemWidth += 1;
                xNew.enSpecialAttributes = SoG.HousingItem.SpecialAttributes.SubPositionX;
            }

            // Centres the item around column 2. Width 3 gives X = 2 − 1 = 1 and width 1 gives 2,
            // while width 7 gives -1 and is clamped to 0 below.
            Point pCell = new Point(2 - xNew.iItemWidth / 2, 0);

            if (xNew.enItemCategory == SoG.HousingItem.Category.WallDecoration)
            {
                // Wall decorations centre around column 5 and pick a row by height: up to 3 gives
                // row 2, 4 gives row 1, and taller items get row 0.
                pCell = new Point(5 - xNew.iItemWidth / 2, 0);

                if (xNew.iItemHeight <= 3)
                {
                    pCell.Y = 2;
                }
                else if (xNew.iItemHeight <= 4)
                {
                    pCell.Y = 1;
                }
                else
                {
                    pCell.Y = 0;
                }
            }

            if (pCell.X < 0)
                pCell.X = 0;
            if (pCell.Y < 0)
                pCell.Y = 0;

            xNew.SetBasicInfo(this.xContainerHouse, pCell);
            if (xNew.enItemCategory == SoG.HousingItem.Category.Furniture)
            {
                this.xContainerHouse.AddItem(pCell, xNew);
            }
            else if (xNew.enItemCategory == SoG.HousingItem.Category.Carpet)
            {
                // Carpet renderers are fixed to 3 wide and 4 tall in the preview.
                if (xNew.xRenderComponent is SoG.HousingCarpetsRC)
                {
                    (xNew.xRenderComponent as SoG.HousingCarpetsRC).iHeight = 4;
                    (xNew.xRenderComponent as SoG.HousingCarpetsRC).iWidth = 3;
                }
                this.xContainerHouse.AddCarpet(pCell, xNew);
            }
            else if (xNew.enItemCategory == SoG.HousingItem.Category.WallDecoration)
            {
                this.xContainerHouse.AddWallDecoration(pCell, xNew);
            }

            xNew.pOwnerCell = pCell;
            // Create(true) runs only after the item has been added and pOwnerCell has been set.
            xNew.Create(true);


            this.xCurrentItem = xNew;
        }

        public void RotateIfPossible()
        {
            if (this.xCurrentItem != null && this.xCurrentItem.bCanRotate)
            {
                // Standing weapon displays rotate in place. Everything else is removed, rotated
                // and re-added at the same cell, with anything that is not a wall decoration going
                // back through AddItem.
                if ((this.xCurrentItem.enType == SoG.ItemCodex.ItemTypes._Furniture_Decoration_WeaponDisplayStanding2H) ||
                    (this.xCurrentItem.enType == SoG.ItemCodex.ItemTypes._Furniture_Decoration_WeaponDisplayStanding1H))
                {
                    this.xCurrentItem.Rotate();
                }
                else
                {
                    if (this.xCurrentItem.enItemCategory == SoG.HousingItem.Category.Furniture)
                    {
                        this.xContainerHouse.RemoveItem(this.xCurrentItem.pOwnerCell, true);
                    }
                    else if (this.xCurrentItem.enItemCategory == SoG.HousingItem.Category.WallDecoration)
                    {
                        this.xContainerHouse.RemoveWallDecoration(this.xCurrentItem.pOwnerCell);
                    }

                    this.xCurrentItem.Rotate();

                    if (this.xCurrentItem.enItemCategory == SoG.HousingItem.Category.WallDecoration)
                        this.xContainerHouse.AddWallDecoration(this.xCurrentItem.pOwnerCell, this.xCurrentItem);
                    else
                        this.xContainerHouse.AddItem(this.xCurrentItem.pOwnerCell, this.xCurrentItem);
                    this.xCurrentItem.Create(true);
                }
            }
        }

        public void NextSkin()
        {
            if (this.xCurrentItem != null)
            {
                // Only items with more than one skin change.
                if (this.xCurrentItem.lsSkinListOrder.Count > 1)
                {
                    string sNextSkin = "";
                    // Skins cycle in list order and wrap around, so with three skins the one at
                    // index 2 advances to index 0. A current skin missing from the list gives
                    // IndexOf -1, which selects the first skin.
                    int iSkin = this.xCurrentItem.lsSkinListOrder.IndexOf(this.xCurrentItem.sCurrentSkin);
                    iSkin++;
                    if (iSkin >= this.xCurrentItem.lsSkinListOrder.Count)
                    {
                        iSkin = 0;
                    }
                    sNextSkin = this.xCurrentItem.lsSkinListOrder[iSkin];

                    (this.xCurrentItem as SoG.DynamicHousingItem).SetNewSkin(sNextSkin);
                }
            }
        }

        public override void OnRemove()
        {
            if (this.xCurrentItem != null)
            {
                // The previewed item gets OnSuccessfulRemove(true) before the preview house's
                // darkness, floor and wall renderers are unregistered.
                this.xCurrentItem.OnSuccessfulRemove(true);
            }
            this.xContainerHouse.xDarknessRC.Unregister();
            this.xContainerHouse.xFloorRC.Unregister();
            this.xContainerHouse.xWallsRC.Unregister();
        }
    }
}
