/*
 * Keeps one room of a player home and, from the parent room, the whole home. Each room has three
 * grids of HousingSlot stacks: floor furniture, carpets and wall decorations. A stack holds item
 * IDs that index dixLoadedHousingItems. Placement always runs a CanAdd check, then Register, then
 * Occupy. Removal runs Vacate, then OnSuccessfulRemove, then an optional refund. Rooms are joined
 * by pairs of DoorWay objects, and breadth-first searches over those links give each room's
 * distance to the parent and answer reachability questions. Init must run before any grid call,
 * and WriteData and LoadHouseFromStream both work on the parent room.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    /// <summary>
    /// One room of a player home: a floor grid of furniture stacks, a carpet grid, a wall strip
    /// with its decorations, doorways to neighbouring rooms and its render components. The parent
    /// room (xParentHouse == null) lists every room of the home, itself included, in lxSubHouses
    /// and owns the entrance door at the bottom.
    /// </summary>
    public class House
    {
        /// <summary>
        /// One cell of any of the three grids; the same type serves floor, carpet and wall cells.
        /// </summary>
        public class HousingSlot
        {
            /// <summary>Unique IDs of the items standing here, bottom first.</summary>
            public List<ushort> liFurniture = new List<ushort>();
            /// <summary>
            /// Sum of the fHeight of the items in this cell, since Occupy adds each item's height;
            /// carpet and wall grids are filled with 0 and stay at 0.
            /// </summary>
            public float fTopHeight;
        }

        /// <summary>
        /// One door on one side of a room; which side it is on is given by the list
        /// (lxDoorPlacementsUp, Right, Down or Left) that holds it.
        /// </summary>
        public class DoorWay
        {
            /// <summary>
            /// Cell index along the wall: a column for up and down doors, a row for left and right
            /// doors, as Resize and GetRoomEntrancePoint use it.
            /// </summary>
            public byte byPosition;
            public House xOwnerHouse;
            /// <summary>
            /// The matching doorway in the neighbouring room, or null when this door leads nowhere;
            /// neighbour lookups skip null links.
            /// </summary>
            public DoorWay xConnectedDoorway;
            /// <summary>
            /// Doorways with this flag are left out by WriteData, so they do not survive a save.
            /// </summary>
            public bool bTemporaryAndInvalid;

            /// <summary>
            /// Creates an unlinked door; xConnectedDoorway stays null until CreateAndConnect or the
            /// loader sets it.
            /// </summary>
            public DoorWay(byte byPosition, House xOwnerHouse)
            {
                this.byPosition = byPosition;
                this.xOwnerHouse = xOwnerHouse;
            }

            /// <summary>
            /// Makes both doors and points each one at the other, so GetConnectedHouses finds the
            /// neighbour from either room.
            /// </summary>
            public static void CreateAndConnect(House xFirst, byte byFirstPosition, House xSecond, byte bySecondPosition, out DoorWay xFirstDoor, out DoorWay xSecondDoor)
            {
                xFirstDoor = new DoorWay(byFirstPosition, xFirst);
                xSecondDoor = new DoorWay(bySecondPosition, xSecond);
                xFirstDoor.xConnectedDoorway = xSecondDoor;
                xSecondDoor.xConnectedDoorway = xFirstDoor;
            }
        }

        /// <summary>
        /// Written first by WriteData.
        /// </summary>
        public const int CurrentVersion = 3;
        /// <summary>
        /// Set to the version number read by LoadHouseFromStream; it equals CurrentVersion until a
        /// load happens.
        /// </summary>
        public static int LoadedVersion = CurrentVersion;
        /// <summary>Set while a saved home is being loaded, so items can tell a load from a placement.</summary>
        public static bool InInitLoading;

        /// <summary>
        /// Shared by all rooms and filled once by LoadTextures.
        /// </summary>
        public static Texture2D txTopLeftDarkness;
        public static Texture2D txInverseTopLeftDarkness;
        public static Texture2D txBotEntranceDarkness;
        public static Texture2D txBotSubEntranceDarkness;
        public static Texture2D txSideDoorDarkness;
        public static Texture2D txSideDoorTransitOverlay;
        public static Texture2D txTopDoorDarkness;
        public static Texture2D txSelectorEdge;
        public static Texture2D txArrow;

        /// <summary>
        /// Sub rooms take this from the parent in Init; its byOwner picks the range used by
        /// GetNextDynamicID.
        /// </summary>
        public Bagmen.HousingBagman xHouseBagman;
        /// <summary>
        /// Refund returns items only when this is the local player.
        /// </summary>
        public PlayerView xOwningPlayer;
        public House xParentHouse;
        /// <summary>
        /// Used on the parent room: Init puts the parent at index 0, and LoadHouseFromStream adds
        /// the other rooms in order.
        /// </summary>
        public List<House> lxSubHouses = new List<House>();
        /// <summary>
        /// Number of doorway steps from the parent room, set by RecalculateDoorways; rooms it
        /// cannot reach keep int.MaxValue.
        /// </summary>
        public int iDistanceToParent;
        /// <summary>
        /// How many connected rooms lie nearer the parent; a room on a chain root–A–B has 1.
        /// </summary>
        public int iConnectionsLeadingToParent;

        /// <summary>
        /// Sizes in cells; a wall cell (10 wide) is half a floor cell (20 wide), so the wall strip
        /// has twice the floor's columns.
        /// </summary>
        public byte byHouseWidth;
        public byte byHouseHeight;
        public byte byHouseWallWidth;
        public byte byHouseWallHeight;
        /// <summary>
        /// World units per floor cell, so a 10 by 8 room covers 200 by 120 units.
        /// </summary>
        public Vector2 v2CellSize = new Vector2(20, 15);
        public Vector2 v2WallCellSize = new Vector2(10, 10);
        /// <summary>
        /// World position of the floor grid's top-left corner; the three render components are
        /// placed here.
        /// </summary>
        public Vector2 v2HousingGridOffset;
        /// <summary>
        /// Set 60 units above the floor grid offset wherever it is recomputed.
        /// </summary>
        public Vector2 v2WallStart;

        /// <summary>
        /// All three grids are indexed [x, y]; the wall grid is byHouseWallWidth by
        /// byHouseWallHeight.
        /// </summary>
        public HousingSlot[,] axHousingGrid;
        public HousingSlot[,] axCarpetGrid;
        public HousingSlot[,] axWallDecorations;
        /// <summary>Per floor column: rows taken by the upper wall, and by the lower wall.</summary>
        public List<byte> lbyWallPushDown = new List<byte>();
        public List<byte> lbyWallPushUp = new List<byte>();
        /// <summary>
        /// Every item of the room, from all three grids, keyed by the unique ID kept in the slot
        /// stacks.
        /// </summary>
        public Dictionary<ushort, HousingItem> dixLoadedHousingItems = new Dictionary<ushort, HousingItem>();
        /// <summary>
        /// Register pre-increments it, so the first ID a room hands out is 1.
        /// </summary>
        public ushort iHousingItemIDPool;
        /// <summary>
        /// Running counter for GetNextDynamicID; only its value modulo 2000 is used.
        /// </summary>
        private ushort iDynamicIDPool;

        /// <summary>
        /// The four side lists; GetDoorList maps directions 0 to 3 (up, right, down, left) onto
        /// them.
        /// </summary>
        public List<DoorWay> lxDoorPlacementsUp = new List<DoorWay>();
        public List<DoorWay> lxDoorPlacementsRight = new List<DoorWay>();
        public List<DoorWay> lxDoorPlacementsDown = new List<DoorWay>();
        public List<DoorWay> lxDoorPlacementsLeft = new List<DoorWay>();

        /// <summary>
        /// The type names are also the asset names of the floor and wall textures.
        /// </summary>
        public ItemCodex.ItemTypes enFloorType = ItemCodex.ItemTypes._Furniture_FloorType00;
        public ItemCodex.ItemTypes enWallType = ItemCodex.ItemTypes._Furniture_WallType00;
        /// <summary>
        /// Saved and loaded per room.
        /// </summary>
        public int iDarknessSetting = 100;
        public Color cDarknessCol;
        /// <summary>
        /// Created for sub rooms in LoadHouseFromStream and taken out of the RenderMaster list on
        /// the next load.
        /// </summary>
        public RenderMaster.LocalDarkness xLocalDarknessControls;

        /// <summary>
        /// Created on the first Init only and reused after that.
        /// </summary>
        public HousingFloorRC xFloorRC;
        public HousingWallsRC xWallsRC;
        public HousingDarknessRC xDarknessRC;
        /// <summary>
        /// Filled by SetWallpaper from the wall asset name with the _DoorTop, _DoorTopStencil and
        /// _DoorSide suffixes.
        /// </summary>
        public Texture2D txTopDoorTexture;
        public Texture2D txTopDoorStencilTexture;
        public Texture2D txSideDoorTexture;

        /// <summary>
        /// Loads through the game's main content manager, while floor and wall textures of each
        /// room come from CAS.RegionContent.
        /// </summary>
        public static void LoadTextures()
        {
            ContentManager Content = Program.game.Content;
            txTopLeftDarkness = Content.Load<Texture2D>("Sprites/Environment/PlayerHome/Darkness/TopLeft");
            txInverseTopLeftDarkness = Content.Load<Texture2D>("Sprites/Environment/PlayerHome/Darkness/TopLeftInverse");
            txBotEntranceDarkness = Content.Load<Texture2D>("Sprites/Environment/PlayerHome/Darkness/BotEntrance");
            txBotSubEntranceDarkness = Content.Load<Texture2D>("Sprites/Environment/PlayerHome/Darkness/BotSubEntrance");
            txSideDoorDarkness = Content.Load<Texture2D>("Sprites/Environment/PlayerHome/Darkness/SideDoor");
            txSideDoorTransitOverlay = Content.Load<Texture2D>("Sprites/Environment/PlayerHome/Darkness/SideDoorTransit");
            txTopDoorDarkness = Content.Load<Texture2D>("Sprites/Environment/PlayerHome/Darkness/TopDoor");
            txSelectorEdge = Content.Load<Texture2D>("GUI/Housing/selectoredge");
            txArrow = Content.Load<Texture2D>("GUI/Housing/Arrow");
        }

        #region Setup

        /// <summary>
        /// Builds a room or rebuilds one, with empty grids and zeroed wall pushes. Items in
        /// dixLoadedHousingItems are not touched, so LoadHouseFromStream clears rooms before
        /// calling it. A sub room takes its bagman and owner from xParent. A parent room puts
        /// itself first in lxSubHouses, once only.
        /// </summary>
        public void Init(byte byWidth, byte byHeight, byte byWallHeight = 6, House xParent = null)
        {
            xParentHouse = xParent;
            if (xParent != null)
            {
                xHouseBagman = xParent.xHouseBagman;
                xOwningPlayer = xParent.xOwningPlayer;
            }
            else if (!lxSubHouses.Contains(this))
                lxSubHouses.Insert(0, this);

            byHouseWidth = byWidth;
            byHouseHeight = byHeight;
            // Example: a floor 10 wide gets a wall strip 20 cells wide.
            byHouseWallWidth = (byte)(byWidth * 2);
            byHouseWallHeight = byWallHeight;
            axHousingGrid = NewGrid(byWidth, byHeight);
            axCarpetGrid = NewGrid(byWidth, byHeight);
            axWallDecorations = NewGrid(byHouseWallWidth, byWallHeight);
            // One entry per floor column, all set to 0 so no wall pushes into the floor yet.
            lbyWallPushDown = Enumerable.Repeat((byte)0, byWidth).ToList();
            lbyWallPushUp = Enumerable.Repeat((byte)0, byWidth).ToList();

            // The entrance door is added once; for a floor width of 10 it sits at position 4.
            if (xParent == null && lxDoorPlacementsDown.Count == 0)
                lxDoorPlacementsDown.Add(new DoorWay((byte)(byWidth / 2 - 1), this));

            // A room has no render components only before its first Init.
            bool bNewParts = xFloorRC == null;
            if (bNewParts)
            {
                xFloorRC = new HousingFloorRC(this);
                xWallsRC = new HousingWallsRC(this);
                xDarknessRC = new HousingDarknessRC(this);
                xFloorRC.xTransform = new TransformComponent(v2HousingGridOffset);
                xWallsRC.xTransform = new TransformComponent(v2HousingGridOffset);
                xDarknessRC.xTransform = new TransformComponent(v2HousingGridOffset);
            }
            else
            {
                // On a rebuild only the positions move, because the components are already
                // registered.
                xFloorRC.xTransform.v2Pos = xWallsRC.xTransform.v2Pos = xDarknessRC.xTransform.v2Pos = v2HousingGridOffset;
            }
            // Runs after the components exist, so the texture loads reach them.
            SetFlooring(enFloorType);
            SetWallpaper(enWallType);
            // New parts are drawn only once they have their textures: a level (Arcadia with its
            // player house) loads on its own thread while the game goes on drawing.
            if (bNewParts)
            {
                Program.game.xRenderMaster.RegisterBelowSorted(xFloorRC);
                Program.game.xRenderMaster.RegisterBelowSorted(xWallsRC);
                Program.game.xRenderMaster.RegisterAboveSorted(xDarknessRC);
            }
        }

        /// <summary>
        /// Every cell gets its own slot, so grid reads never find null.
        /// </summary>
        private static HousingSlot[,] NewGrid(int iWidth, int iHeight)
        {
            HousingSlot[,] ax = new HousingSlot[iWidth, iHeight];
            for (int x = 0; x < iWidth; x++)
                for (int y = 0; y < iHeight; y++)
                    ax[x, y] = new HousingSlot();
            return ax;
        }

        /// <summary>
        /// Before Init the type is stored only; Init calls this again once xFloorRC exists and the
        /// texture is loaded then.
        /// </summary>
        public void SetFlooring(ItemCodex.ItemTypes enType)
        {
            enFloorType = enType;
            if (xFloorRC != null)
                xFloorRC.txTexture = CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/Floors/" + enType.ToString());
        }

        /// <summary>
        /// Like SetFlooring, this only stores the type until Init creates xWallsRC. After that it
        /// loads the wall, side line and three door textures.
        /// </summary>
        public void SetWallpaper(ItemCodex.ItemTypes enType)
        {
            enWallType = enType;
            if (xWallsRC == null)
                return;
            ContentManager Content = CAS.RegionContent;
            string sPath = "Sprites/Environment/PlayerHome/Walls/" + enType.ToString();
            xWallsRC.txTexture = Content.Load<Texture2D>(sPath);
            xWallsRC.txSideLine = Content.Load<Texture2D>(sPath + "_SideLine");
            txTopDoorTexture = Content.Load<Texture2D>(sPath + "_DoorTop");
            txTopDoorStencilTexture = Content.Load<Texture2D>(sPath + "_DoorTopStencil");
            txSideDoorTexture = Content.Load<Texture2D>(sPath + "_DoorSide");
        }

        /// <summary>
        /// Iterates a copy of the values, so the dictionary can change during an item's Update
        /// without breaking the loop.
        /// </summary>
        public void Update()
        {
            foreach (HousingItem xItem in dixLoadedHousingItems.Values.ToList())
                xItem.Update();
        }

        /// <summary>
        /// Gives each owner its own block of 2000 IDs from 50000 up. Example: owner 1 with the pool
        /// at 5 gets 50000 + 2000 + 5 = 52005. Owner 0 stays within 50000–51999, and the modulo
        /// makes a block restart from its start after 2000 calls.
        /// </summary>
        public ushort GetNextDynamicID()
        {
            int iOwner = xHouseBagman != null ? xHouseBagman.byOwner : 0;
            return (ushort)(50000 + iOwner * 2000 + iDynamicIDPool++ % 2000);
        }

        /// <summary>Removes every item of this room from the grids and the world, without refunds.</summary>
        public void ClearHouse()
        {
            // A copy is iterated because OnSuccessfulRemove runs during the loop; passing false,
            // with no Refund call, means nothing returns to the inventory.
            foreach (HousingItem xItem in dixLoadedHousingItems.Values.ToList())
                xItem.OnSuccessfulRemove(false);
            dixLoadedHousingItems.Clear();
            // Grids exist only after the first Init.
            if (axHousingGrid == null)
                return;
            // Resets the stacks and heights of the floor, carpet and wall grids alike.
            foreach (HousingSlot[,] ax in new[] { axHousingGrid, axCarpetGrid, axWallDecorations })
                foreach (HousingSlot xSlot in ax)
                {
                    xSlot.liFurniture.Clear();
                    xSlot.fTopHeight = 0f;
                }
        }

        #endregion

        #region Grid

        /// <summary>
        /// Bounds test for the floor grid, which the carpet grid shares.
        /// </summary>
        private bool InFloor(Point p)
        {
            return p.X >= 0 && p.Y >= 0 && p.X < byHouseWidth && p.Y < byHouseHeight;
        }

        /// <summary>
        /// Does no bounds check; callers test InFloor first.
        /// </summary>
        public HousingSlot GetSlot(Point p)
        {
            return axHousingGrid[p.X, p.Y];
        }

        /// <summary>
        /// Returns an empty list outside the floor; otherwise the items bottom first, looked up by
        /// their IDs.
        /// </summary>
        public List<HousingItem> GetFurnitureStack(Point p)
        {
            if (!InFloor(p))
                return new List<HousingItem>();
            return GetSlot(p).liFurniture.Select(id => dixLoadedHousingItems[id]).ToList();
        }

        /// <summary>
        /// The last ID in the stack is the topmost item.
        /// </summary>
        public HousingItem GetTopMostFurniture(Point p)
        {
            if (!InFloor(p) || GetSlot(p).liFurniture.Count == 0)
                return null;
            return dixLoadedHousingItems[GetSlot(p).liFurniture[GetSlot(p).liFurniture.Count - 1]];
        }

        /// <summary>
        /// Cells outside the floor count as height 0.
        /// </summary>
        public float GetHeight(Point p)
        {
            return InFloor(p) ? GetSlot(p).fTopHeight : 0f;
        }

        /// <summary>
        /// Passes the cell's offset from the item's owner cell. Example: an item owned at (3,2)
        /// asked about cell (4,2) gets (1,0).
        /// </summary>
        public bool TopIsSurface(Point p)
        {
            HousingItem xTop = GetTopMostFurniture(p);
            return xTop != null && xTop.AvailableSurface(new Point(p.X - xTop.pOwnerCell.X, p.Y - xTop.pOwnerCell.Y));
        }

        /// <summary>True if the cell lies outside the floor or under the upper or lower wall.</summary>
        public bool IsOnWall(Point p)
        {
            // Cells outside the floor count as wall, so placement there is refused before any grid
            // index is used.
            if (!InFloor(p))
                return true;
            // Example: a column with push down 2 and push up 1 in a room 8 high has rows 0, 1 and
            // 7 as wall.
            return p.Y < lbyWallPushDown[p.X] || p.Y >= byHouseHeight - lbyWallPushUp[p.X];
        }

        /// <summary>
        /// Tests every cell of the item's width-by-height footprint, anchored at p.
        /// </summary>
        public bool IsOnWall(Point p, HousingItem xItem)
        {
            for (int x = 0; x < xItem.iItemWidth; x++)
                for (int y = 0; y < xItem.iItemHeight; y++)
                    if (IsOnWall(new Point(p.X + x, p.Y + y)))
                        return true;
            return false;
        }

        /// <summary>
        /// Placement rule for floor furniture. Every footprint cell must be free of wall and have
        /// the same stack height as the anchor cell. Any cell that already holds an item needs an
        /// item allowed on surfaces and a free surface at that spot of the top item. Example: a
        /// table under (2,2) but not under (3,2) gives different heights, so a 2-wide item is
        /// refused there.
        /// </summary>
        public bool CanAddItem(Point p, HousingItem xItem)
        {
            if (IsOnWall(p, xItem))
                return false;
            float fBase = GetHeight(p);
            for (int x = 0; x < xItem.iItemWidth; x++)
            {
                for (int y = 0; y < xItem.iItemHeight; y++)
                {
                    Point pCell = new Point(p.X + x, p.Y + y);
                    if (GetHeight(pCell) != fBase)
                        return false;
                    HousingItem xTop = GetTopMostFurniture(pCell);
                    if (xTop != null && (!xItem.bCanBePlacedOnOtherSurface || !xTop.AvailableSurface(new Point(pCell.X - xTop.pOwnerCell.X, pCell.Y - xTop.pOwnerCell.Y))))
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Sets the item's room and cell, hands out the next ID and records the item; it does not
        /// touch any grid.
        /// </summary>
        private ushort Register(HousingItem xItem, Point p)
        {
            xItem.SetBasicInfo(this, p);
            ushort iID = ++iHousingItemIDPool;
            xItem.iUniqueID = iID;
            dixLoadedHousingItems[iID] = xItem;
            return iID;
        }

        /// <summary>
        /// Pushes the ID onto every footprint cell and raises their heights; there is no bounds
        /// check, since the CanAdd checks run first.
        /// </summary>
        private void Occupy(HousingSlot[,] axGrid, Point p, int iWidth, int iHeight, ushort iID, float fHeight)
        {
            for (int x = 0; x < iWidth; x++)
                for (int y = 0; y < iHeight; y++)
                {
                    axGrid[p.X + x, p.Y + y].liFurniture.Add(iID);
                    axGrid[p.X + x, p.Y + y].fTopHeight += fHeight;
                }
        }

        /// <summary>
        /// Clears the item from every footprint cell of the given grid and drops it from
        /// dixLoadedHousingItems. Cells past the grid's size are skipped, which happens after
        /// Resize has shrunk the room under an item.
        /// </summary>
        private void Vacate(HousingSlot[,] axGrid, HousingItem xItem, bool bLowerHeight)
        {
            for (int x = 0; x < xItem.iItemWidth; x++)
                for (int y = 0; y < xItem.iItemHeight; y++)
                {
                    int ix = xItem.pOwnerCell.X + x, iy = xItem.pOwnerCell.Y + y;
                    if (ix >= axGrid.GetLength(0) || iy >= axGrid.GetLength(1))
                        continue;
                    axGrid[ix, iy].liFurniture.Remove(xItem.iUniqueID);
                    // Only TurnIntoSelection asks for this; other callers leave the cell heights
                    // as they were.
                    if (bLowerHeight)
                        axGrid[ix, iy].fTopHeight -= xItem.fHeight;
                }
            dixLoadedHousingItems.Remove(xItem.iUniqueID);
        }

        /// <summary>
        /// Gives back one item of the same type, and only when the room's owner is the local
        /// player.
        /// </summary>
        private void Refund(HousingItem xItem)
        {
            if (xOwningPlayer != null && xOwningPlayer == CAS.LocalPlayer)
                CAS.LocalPlayer.xInventory.AddItem(xItem.enType, 1);
        }

        /// <summary>
        /// The ID is handed out only after the check passes, so a refused placement uses up no ID.
        /// </summary>
        public bool AddItem(Point p, HousingItem xItem)
        {
            if (!CanAddItem(p, xItem))
                return false;
            Occupy(axHousingGrid, p, xItem.iItemWidth, xItem.iItemHeight, Register(xItem, p), xItem.fHeight);
            return true;
        }

        /// <summary>
        /// The top item at p may be removed only if it is also on top in every cell it covers.
        /// Example: a vase on one cell of a 2-wide table blocks removing the table.
        /// </summary>
        public bool CanRemove(Point p)
        {
            HousingItem xTop = GetTopMostFurniture(p);
            if (xTop == null)
                return false;
            for (int x = 0; x < xTop.iItemWidth; x++)
                for (int y = 0; y < xTop.iItemHeight; y++)
                    if (GetTopMostFurniture(new Point(xTop.pOwnerCell.X + x, xTop.pOwnerCell.Y + y)) != xTop)
                        return false;
            return true;
        }

        /// <summary>
        /// Takes the topmost item at the cell out of the room. With bReturnItem the owner, if that
        /// is the local player, gets it back into the inventory.
        /// </summary>
        public HousingItem RemoveItem(Point p, bool bReturnItem)
        {
            HousingItem xTop = GetTopMostFurniture(p);
            if (xTop == null)
                return null;
            // Passing false leaves the cell heights unchanged.
            Vacate(axHousingGrid, xTop, false);
            xTop.OnSuccessfulRemove(true);
            if (bReturnItem)
                Refund(xTop);
            return xTop;
        }

        /// <summary>Lifts the items out of the grid so they can be moved; AddItem puts each back.</summary>
        public void TurnIntoSelection(List<HousingItem> lxItems, HousingItem xMainItem)
        {
            // Picks the grid by category and skips items already gone. Vacate also drops each item
            // from the dictionary, so putting it back through AddItem gives it a new ID.
            foreach (HousingItem xItem in lxItems)
                if (dixLoadedHousingItems.ContainsKey(xItem.iUniqueID))
                    Vacate(xItem.enItemCategory == HousingItem.Category.WallDecoration ? axWallDecorations
                        : xItem.enItemCategory == HousingItem.Category.Carpet ? axCarpetGrid : axHousingGrid, xItem, true);
        }

        /// <summary>
        /// Carpets do not stack: every cell must be inside the floor, free of wall and empty in the
        /// carpet grid.
        /// </summary>
        public bool CanAddCarpet(Point p, int iWidth, int iHeight)
        {
            for (int x = 0; x < iWidth; x++)
                for (int y = 0; y < iHeight; y++)
                {
                    Point pCell = new Point(p.X + x, p.Y + y);
                    if (IsOnWall(pCell) || axCarpetGrid[pCell.X, pCell.Y].liFurniture.Count > 0)
                        return false;
                }
            return true;
        }

        /// <summary>
        /// Carpets are added with height 0, so they never raise furniture stacks.
        /// </summary>
        public bool AddCarpet(Point p, HousingItem xItem)
        {
            if (!CanAddCarpet(p, xItem.iItemWidth, xItem.iItemHeight))
                return false;
            Occupy(axCarpetGrid, p, xItem.iItemWidth, xItem.iItemHeight, Register(xItem, p), 0f);
            return true;
        }

        /// <summary>
        /// A carpet cell holds at most one ID, so the first one is the carpet; the owner is always
        /// refunded.
        /// </summary>
        public void RemoveCarpet(Point p)
        {
            if (!InFloor(p) || axCarpetGrid[p.X, p.Y].liFurniture.Count == 0)
                return;
            HousingItem xItem = dixLoadedHousingItems[axCarpetGrid[p.X, p.Y].liFurniture[0]];
            Vacate(axCarpetGrid, xItem, false);
            xItem.OnSuccessfulRemove(true);
            Refund(xItem);
        }

        /// <summary>
        /// Bounds use the wall grid's size. Example: a strip 20 wide refuses a 2-wide decoration at
        /// x = 19, since 19 + 2 &gt; 20.
        /// </summary>
        public bool CanAddWallDecoration(Point p, int iWidth, int iHeight)
        {
            if (p.X < 0 || p.Y < 0 || p.X + iWidth > byHouseWallWidth || p.Y + iHeight > byHouseWallHeight)
                return false;
            for (int x = 0; x < iWidth; x++)
                for (int y = 0; y < iHeight; y++)
                    if (axWallDecorations[p.X + x, p.Y + y].liFurniture.Count > 0)
                        return false;
            return true;
        }

        public bool AddWallDecoration(Point p, HousingItem xItem)
        {
            if (!CanAddWallDecoration(p, xItem.iItemWidth, xItem.iItemHeight))
                return false;
            Occupy(axWallDecorations, p, xItem.iItemWidth, xItem.iItemHeight, Register(xItem, p), 0f);
            return true;
        }

        /// <summary>
        /// Returns without change for cells outside the strip or empty cells; otherwise it removes
        /// the decoration and refunds it like RemoveCarpet does.
        /// </summary>
        public void RemoveWallDecoration(Point p)
        {
            if (p.X < 0 || p.Y < 0 || p.X >= byHouseWallWidth || p.Y >= byHouseWallHeight || axWallDecorations[p.X, p.Y].liFurniture.Count == 0)
                return;
            HousingItem xItem = dixLoadedHousingItems[axWallDecorations[p.X, p.Y].liFurniture[0]];
            Vacate(axWallDecorations, xItem, false);
            xItem.OnSuccessfulRemove(true);
            Refund(xItem);
        }

        /// <summary>
        /// Moves one wall (0 up, 1 right, 2 down, 3 left) a cell in direction v2Dir: outward grows
        /// the room, inward shrinks it. Contents, doorways and wall data keep their place in the world.
        /// </summary>
        public void Resize(int iSide, Vector2 v2Dir)
        {
            // The step is +1 when v2Dir points the same way as the side, that is outward, and -1
            // otherwise.
            int iDelta = v2Dir == Utility.AnimationDirectionToVector2(iSide) ? 1 : -1;
            // Only the left and top sides move the grid origin; the right and bottom sides just
            // add or drop the last column or row.
            int iShiftX = iSide == 3 ? iDelta : 0;
            int iShiftY = iSide == 0 ? iDelta : 0;
            int iNewWidth = byHouseWidth + (iSide == 1 || iSide == 3 ? iDelta : 0);
            int iNewHeight = byHouseHeight + (iSide == 0 || iSide == 2 ? iDelta : 0);

            axHousingGrid = ShiftGrid(axHousingGrid, iNewWidth, iNewHeight, iShiftX, iShiftY);
            axCarpetGrid = ShiftGrid(axCarpetGrid, iNewWidth, iNewHeight, iShiftX, iShiftY);
            // The wall strip moves two wall cells per floor column and keeps its height.
            axWallDecorations = ShiftGrid(axWallDecorations, iNewWidth * 2, byHouseWallHeight, iShiftX * 2, 0);
            // The push lists keep one entry per floor column; new columns start with no wall push.
            if (iSide == 3 && iDelta > 0) { lbyWallPushDown.Insert(0, 0); lbyWallPushUp.Insert(0, 0); }
            if (iSide == 3 && iDelta < 0) { lbyWallPushDown.RemoveAt(0); lbyWallPushUp.RemoveAt(0); }
            if (iSide == 1 && iDelta > 0) { lbyWallPushDown.Add(0); lbyWallPushUp.Add(0); }
            if (iSide == 1 && iDelta < 0) { lbyWallPushDown.RemoveAt(lbyWallPushDown.Count - 1); lbyWallPushUp.RemoveAt(lbyWallPushUp.Count - 1); }

            // Owner cells move with their grid, so the IDs in the shifted slots still match the
            // items' cells.
            foreach (HousingItem xItem in dixLoadedHousingItems.Values)
            {
                if (xItem.enItemCategory == HousingItem.Category.WallDecoration)
                    xItem.pOwnerCell.X += iShiftX * 2;
                else
                    xItem.pOwnerCell = new Point(xItem.pOwnerCell.X + iShiftX, xItem.pOwnerCell.Y + iShiftY);
            }
            // Up and down doors lie along X, and left and right doors along Y, so each group takes
            // only its own shift.
            foreach (DoorWay xDoor in lxDoorPlacementsUp.Concat(lxDoorPlacementsDown))
                xDoor.byPosition = (byte)(xDoor.byPosition + iShiftX);
            foreach (DoorWay xDoor in lxDoorPlacementsLeft.Concat(lxDoorPlacementsRight))
                xDoor.byPosition = (byte)(xDoor.byPosition + iShiftY);

            byHouseWidth = (byte)iNewWidth;
            byHouseHeight = (byte)iNewHeight;
            byHouseWallWidth = (byte)(iNewWidth * 2);
            // The offset moves against the shift, so old cells keep their world place. Example:
            // growing left gives iShiftX 1, old cell (0,y) becomes (1,y), and the offset moves 20
            // units left.
            v2HousingGridOffset -= new Vector2(iShiftX, iShiftY) * v2CellSize;
            v2WallStart = v2HousingGridOffset + new Vector2(0, -60);
            xFloorRC.xTransform.v2Pos = xWallsRC.xTransform.v2Pos = xDarknessRC.xTransform.v2Pos = v2HousingGridOffset;
        }

        /// <summary>
        /// Moves old slots, stack and height included, to their shifted index; slots that fall
        /// outside the new size are dropped, and new cells start empty.
        /// </summary>
        private static HousingSlot[,] ShiftGrid(HousingSlot[,] axOld, int iWidth, int iHeight, int iShiftX, int iShiftY)
        {
            HousingSlot[,] axNew = NewGrid(iWidth, iHeight);
            for (int x = 0; x < axOld.GetLength(0); x++)
                for (int y = 0; y < axOld.GetLength(1); y++)
                    if (x + iShiftX >= 0 && y + iShiftY >= 0 && x + iShiftX < iWidth && y + iShiftY < iHeight)
                        axNew[x + iShiftX, y + iShiftY] = axOld[x, y];
            return axNew;
        }

        #endregion

        #region Doorways and rooms

        /// <summary>
        /// Any value other than 0, 1 or 2 gives the left list.
        /// </summary>
        public List<DoorWay> GetDoorList(int iDirection)
        {
            switch (iDirection)
            {
                case 0: return lxDoorPlacementsUp;
                case 1: return lxDoorPlacementsRight;
                case 2: return lxDoorPlacementsDown;
                default: return lxDoorPlacementsLeft;
            }
        }

        /// <summary>
        /// Returns the first door at that position, or null.
        /// </summary>
        public DoorWay GetDoorwayAtPosition(List<DoorWay> lxDoors, byte byPosition)
        {
            return lxDoors.FirstOrDefault(d => d.byPosition == byPosition);
        }

        /// <summary>
        /// Does nothing when there is no such door; it does not unlink the partner doorway.
        /// </summary>
        public void RemoveDoorway(List<DoorWay> lxDoors, byte byPosition)
        {
            DoorWay xDoor = GetDoorwayAtPosition(lxDoors, byPosition);
            if (xDoor != null)
                lxDoors.Remove(xDoor);
        }

        /// <summary>
        /// Removes the door from whichever side list holds it.
        /// </summary>
        public void RemoveDoorway(DoorWay xDoor)
        {
            for (int i = 0; i < 4; i++)
                GetDoorList(i).Remove(xDoor);
        }

        /// <summary>
        /// Unlinked doors are skipped, and Distinct merges rooms joined by more than one door on
        /// this side.
        /// </summary>
        public List<House> GetNeighborsInDirection(int iDirection)
        {
            return GetDoorList(iDirection).Where(d => d.xConnectedDoorway != null).Select(d => d.xConnectedDoorway.xOwnerHouse).Distinct().ToList();
        }

        /// <summary>
        /// Each neighbouring room appears once even when it is joined on several sides.
        /// </summary>
        public List<House> GetConnectedHouses()
        {
            List<House> lx = new List<House>();
            for (int i = 0; i < 4; i++)
                lx.AddRange(GetNeighborsInDirection(i));
            return lx.Distinct().ToList();
        }

        /// <summary>Rooms reachable from the start rooms through doorways, never passing xBlocked.</summary>
        private static List<House> Flood(IEnumerable<House> lxStart, House xBlocked, List<House> lxAllowed)
        {
            // Breadth-first search in which lxReached is also the visited set. Start rooms are not
            // filtered by lxAllowed, and a null lxAllowed admits any room.
            List<House> lxReached = new List<House>();
            Queue<House> qx = new Queue<House>();
            foreach (House xStart in lxStart)
                if (xStart != xBlocked && !lxReached.Contains(xStart))
                {
                    lxReached.Add(xStart);
                    qx.Enqueue(xStart);
                }
            while (qx.Count > 0)
            {
                foreach (House xNext in qx.Dequeue().GetConnectedHouses())
                {
                    if (xNext == xBlocked || lxReached.Contains(xNext) || (lxAllowed != null && !lxAllowed.Contains(xNext)))
                        continue;
                    lxReached.Add(xNext);
                    qx.Enqueue(xNext);
                }
            }
            return lxReached;
        }

        /// <summary>
        /// Parent rooms return themselves; sub rooms point straight at the parent.
        /// </summary>
        private House GetRoot()
        {
            return xParentHouse ?? this;
        }

        /// <summary>Sets every room's doorway distance to the parent room and its count of links leading nearer.</summary>
        public void RecalculateDoorways()
        {
            // Breadth-first search from the parent room. Rooms it never reaches keep int.MaxValue.
            // Example: in a chain root–A–B the distances become 0, 1 and 2.
            House xRoot = GetRoot();
            foreach (House xRoom in xRoot.lxSubHouses)
                xRoom.iDistanceToParent = int.MaxValue;
            xRoot.iDistanceToParent = 0;
            Queue<House> qx = new Queue<House>();
            qx.Enqueue(xRoot);
            while (qx.Count > 0)
            {
                House xRoom = qx.Dequeue();
                foreach (House xNext in xRoom.GetConnectedHouses())
                    if (xNext.iDistanceToParent > xRoom.iDistanceToParent + 1)
                    {
                        xNext.iDistanceToParent = xRoom.iDistanceToParent + 1;
                        qx.Enqueue(xNext);
                    }
            }
            // Counts neighbours nearer the parent, which uses the distances set just above.
            foreach (House xRoom in xRoot.lxSubHouses)
                xRoom.iConnectionsLeadingToParent = xRoom.GetConnectedHouses().Count(h => h.iDistanceToParent < xRoom.iDistanceToParent);
        }

        /// <summary>The rooms of lxRooms still reached from the parent room if xRemoved were gone.</summary>
        public List<House> RecalculateDoorways_SimulateRemovedRoom(List<House> lxRooms, House xRemoved)
        {
            // The flood starts at the parent, never passes xRemoved and keeps to lxRooms.
            return Flood(new[] { GetRoot() }, xRemoved, lxRooms);
        }

        public bool CanBeReachedFromEntrance()
        {
            // Unlike RecalculateDoorways, this walks the links afresh and does not use the stored
            // distances.
            return Flood(new[] { GetRoot() }, null, null).Contains(this);
        }

        /// <summary>Direction (0 up, 1 right, 2 down, 3 left) of the doorway leading towards the entrance.</summary>
        public int GetDirectionToHouseExit()
        {
            // The parent always leaves through its entrance door on the down side.
            if (xParentHouse == null)
                return 2;
            // Checks sides in the order up, right, down, left against the stored distances. It
            // returns -1 when no neighbour is nearer, as happens for a room the parent cannot
            // reach.
            for (int i = 0; i < 4; i++)
                if (GetNeighborsInDirection(i).Any(h => h.iDistanceToParent < iDistanceToParent))
                    return i;
            return -1;
        }

        /// <summary>
        /// The flood starts from the neighbours on that side and never passes this room, so rooms
        /// also reachable another way are included.
        /// </summary>
        public List<House> GetAllRemainingHousesInDirection(int iDirection)
        {
            return Flood(GetNeighborsInDirection(iDirection), this, null);
        }

        /// <summary>True if the rooms behind these neighbours reach the rest of the home only through this room.</summary>
        public bool NeighborsAreOnPureBranch(House[] axNeighbors)
        {
            // Floods from the given neighbours without passing this room. The answer is false if
            // the flood meets any of this room's other neighbours, or the parent room when this
            // room is not the parent.
            House xRoot = GetRoot();
            List<House> lxOthers = GetConnectedHouses().Where(h => !axNeighbors.Contains(h)).ToList();
            return !Flood(axNeighbors, this, null).Any(h => lxOthers.Contains(h) || (h == xRoot && xRoot != this));
        }

        public Vector2 GetHouseEntrancePoint()
        {
            // Uses the parent's first down door. Example: door position 4 gives x = offset + 100
            // and y half a cell above the bottom edge.
            House xRoot = GetRoot();
            DoorWay xDoor = xRoot.lxDoorPlacementsDown[0];
            return xRoot.v2HousingGridOffset + new Vector2((xDoor.byPosition + 1) * v2CellSize.X, (xRoot.byHouseHeight - 0.5f) * v2CellSize.Y);
        }

        /// <summary>A point just inside the doorway by which this room is entered from the entrance side.</summary>
        public Vector2 GetRoomEntrancePoint()
        {
            // The parent room, and rooms without a nearer neighbour, fall back to the house
            // entrance.
            int iDirection = GetDirectionToHouseExit();
            if (xParentHouse == null || iDirection < 0)
                return GetHouseEntrancePoint();
            // Such a door exists, since GetDirectionToHouseExit found a nearer neighbour on this
            // side.
            DoorWay xDoor = GetDoorList(iDirection).First(d => d.xConnectedDoorway != null && d.xConnectedDoorway.xOwnerHouse.iDistanceToParent < iDistanceToParent);
            Vector2 v2Cell;
            // Half a cell in from that side's wall, and byPosition + 1 cells along it, the same
            // way as GetHouseEntrancePoint.
            if (iDirection == 0)
                v2Cell = new Vector2(xDoor.byPosition + 1, 0.5f);
            else if (iDirection == 2)
                v2Cell = new Vector2(xDoor.byPosition + 1, byHouseHeight - 0.5f);
            else if (iDirection == 3)
                v2Cell = new Vector2(0.5f, xDoor.byPosition + 1);
            else
                v2Cell = new Vector2(byHouseWidth - 0.5f, xDoor.byPosition + 1);
            // Turns the cell coordinates into world units from this room's grid origin.
            return v2HousingGridOffset + v2Cell * v2CellSize;
        }

        #endregion

        #region Saving and loading

        /// <summary>Writes the whole home; call on the parent room.</summary>
        public void WriteData(BinaryWriter xWriter)
        {
            // The layout is the version, then room shapes, then doorways for every room, then
            // items for every room, in the order LoadHouseFromStream reads them.
            xWriter.Write(CurrentVersion);
            // The count is stored as a byte; the parent comes first because Init put it at index
            // 0.
            xWriter.Write((byte)lxSubHouses.Count);
            foreach (House xRoom in lxSubHouses)
            {
                xWriter.Write(xRoom.byHouseWidth);
                xWriter.Write(xRoom.byHouseHeight);
                xWriter.Write(xRoom.byHouseWallHeight);
                // Offsets are stored relative to the parent, so the parent writes (0, 0).
                xWriter.Write(xRoom.v2HousingGridOffset.X - v2HousingGridOffset.X);
                xWriter.Write(xRoom.v2HousingGridOffset.Y - v2HousingGridOffset.Y);
                xWriter.Write((int)xRoom.enFloorType);
                xWriter.Write((int)xRoom.enWallType);
                xWriter.Write(xRoom.iDarknessSetting);
                // The raw bytes go out with no length prefix; the loader reads one byte per floor
                // column.
                xWriter.Write(xRoom.lbyWallPushDown.ToArray());
                xWriter.Write(xRoom.lbyWallPushUp.ToArray());
            }
            foreach (House xRoom in lxSubHouses)
            {
                for (int i = 0; i < 4; i++)
                {
                    // Flagged doors are left out before counting, so the count matches the records
                    // that follow.
                    List<DoorWay> lxDoors = xRoom.GetDoorList(i).Where(d => !d.bTemporaryAndInvalid).ToList();
                    xWriter.Write((byte)lxDoors.Count);
                    foreach (DoorWay xDoor in lxDoors)
                    {
                        xWriter.Write(xDoor.byPosition);
                        // A link is stored as the partner's room index and position, or 255 when
                        // the partner is missing or not in this home. The partner's side is not
                        // written; the loader takes the opposite side.
                        bool bLinked = xDoor.xConnectedDoorway != null && lxSubHouses.Contains(xDoor.xConnectedDoorway.xOwnerHouse);
                        xWriter.Write((byte)(bLinked ? lxSubHouses.IndexOf(xDoor.xConnectedDoorway.xOwnerHouse) : 255));
                        xWriter.Write(bLinked ? xDoor.xConnectedDoorway.byPosition : (byte)0);
                    }
                }
            }
            foreach (House xRoom in lxSubHouses)
            {
                // Items are sorted by stack level so supports are written, and on load added,
                // before what stands on them.
                List<HousingItem> lxItems = xRoom.dixLoadedHousingItems.Values.OrderBy(xItem => xRoom.GetStackLevel(xItem)).ToList();
                xWriter.Write(lxItems.Count);
                foreach (HousingItem xItem in lxItems)
                    xItem.WriteData(xWriter);
            }
        }

        /// <summary>
        /// Returns the highest index of the item's ID across its cells, and 0 for carpets and wall
        /// decorations. Example: a table at index 0 with a lamp on it gives the lamp level 1. An ID
        /// not found gives -1, which Max keeps at 0.
        /// </summary>
        private int GetStackLevel(HousingItem xItem)
        {
            if (xItem.enItemCategory != HousingItem.Category.Furniture)
                return 0;
            int iLevel = 0;
            for (int x = 0; x < xItem.iItemWidth; x++)
                for (int y = 0; y < xItem.iItemHeight; y++)
                {
                    Point p = new Point(xItem.pOwnerCell.X + x, xItem.pOwnerCell.Y + y);
                    if (InFloor(p))
                        iLevel = Math.Max(iLevel, GetSlot(p).liFurniture.IndexOf(xItem.iUniqueID));
                }
            return iLevel;
        }

        /// <summary>Replaces the whole home by the one in the stream; call on the parent room.</summary>
        public void LoadHouseFromStream(Stream xStream)
        {
            // A null stream leaves the home unchanged.
            if (xStream == null)
                return;
            // Reads from the start, and leaveOpen true leaves the stream to the caller.
            xStream.Position = 0;
            BinaryReader xReader = new BinaryReader(xStream, Encoding.UTF8, true);
            LoadedVersion = xReader.ReadInt32();

            // Empties every room. Sub rooms also lose their render components and darkness area,
            // while the parent keeps its own for Init to reuse.
            foreach (House xRoom in lxSubHouses.ToList())
            {
                xRoom.ClearHouse();
                if (xRoom != this)
                {
                    xRoom.xFloorRC.Unregister();
                    xRoom.xWallsRC.Unregister();
                    xRoom.xDarknessRC.Unregister();
                    Program.game.xRenderMaster.lxLocalDarknessAreas.Remove(xRoom.xLocalDarknessControls);
                }
            }
            // Init on this room, the first record, puts it back at index 0.
            lxSubHouses.Clear();

            int iRooms = xReader.ReadByte();
            List<House> lxRooms = new List<House>();
            for (int i = 0; i < iRooms; i++)
            {
                byte byWidth = xReader.ReadByte(), byHeight = xReader.ReadByte(), byWallHeight = xReader.ReadByte();
                Vector2 v2Offset = new Vector2(xReader.ReadSingle(), xReader.ReadSingle());
                // The first stored room is always this room; the rest are new instances.
                House xRoom = i == 0 ? this : new House();
                xRoom.enFloorType = (ItemCodex.ItemTypes)xReader.ReadInt32();
                xRoom.enWallType = (ItemCodex.ItemTypes)xReader.ReadInt32();
                xRoom.iDarknessSetting = xReader.ReadInt32();
                // The parent keeps its current offset; sub rooms are placed relative to it.
                if (i == 0)
                    xRoom.Init(byWidth, byHeight, byWallHeight, null);
                else
                {
                    xRoom.v2HousingGridOffset = v2HousingGridOffset + v2Offset;
                    xRoom.v2WallStart = xRoom.v2HousingGridOffset + new Vector2(0, -60);
                    xRoom.Init(byWidth, byHeight, byWallHeight, this);
                    // The area reaches 25 units past each side, 60 above and 20 below. Example: a
                    // 10 by 8 room gets a 250 by 200 rectangle.
                    xRoom.xLocalDarknessControls = new RenderMaster.LocalDarkness(new Rectangle((int)xRoom.v2HousingGridOffset.X - 25, (int)xRoom.v2HousingGridOffset.Y - 60,
                        (int)(v2CellSize.X * byWidth) + 50, (int)(v2CellSize.Y * byHeight) + 60 + 20), Color.White, Color.White);
                    lxSubHouses.Add(xRoom);
                }
                // Clears doors Init may have made, including the parent's entrance, because the
                // stream holds the full set.
                for (int d = 0; d < 4; d++)
                    xRoom.GetDoorList(d).Clear();
                // Replaces the zeroed lists from Init with the stored ones.
                xRoom.lbyWallPushDown = xReader.ReadBytes(byWidth).ToList();
                xRoom.lbyWallPushUp = xReader.ReadBytes(byWidth).ToList();
                lxRooms.Add(xRoom);
            }

            // Links are resolved after all doors exist, since a target can belong to a later room.
            // Each entry holds target room, opposite side and target position; a door on side 1
            // looks in the target's list for side 3.
            List<int[]> laiLinks = new List<int[]>();
            List<DoorWay> lxAllDoors = new List<DoorWay>();
            for (int i = 0; i < iRooms; i++)
                for (int d = 0; d < 4; d++)
                {
                    int iDoors = xReader.ReadByte();
                    for (int k = 0; k < iDoors; k++)
                    {
                        DoorWay xDoor = new DoorWay(xReader.ReadByte(), lxRooms[i]);
                        lxRooms[i].GetDoorList(d).Add(xDoor);
                        lxAllDoors.Add(xDoor);
                        laiLinks.Add(new int[] { xReader.ReadByte(), (d + 2) % 4, xReader.ReadByte() });
                    }
                }
            // Links to 255 stay null, as do links whose target position has no door.
            for (int i = 0; i < lxAllDoors.Count; i++)
                if (laiLinks[i][0] != 255)
                    lxAllDoors[i].xConnectedDoorway = lxRooms[laiLinks[i][0]].GetDoorwayAtPosition(lxRooms[laiLinks[i][0]].GetDoorList(laiLinks[i][1]), (byte)laiLinks[i][2]);
            // Distances are ready before any item is created.
            RecalculateDoorways();

            foreach (House xRoom in lxRooms)
            {
                int iItems = xReader.ReadInt32();
                for (int k = 0; k < iItems; k++)
                {
                    // The item gets its room before the add checks run; the add then registers it
                    // with a new ID from this room's pool.
                    HousingItem xItem = HousingItem.ReadData(xReader);
                    xItem.SetBasicInfo(xRoom, xItem.pOwnerCell);
                    bool bAdded;
                    if (xItem.enItemCategory == HousingItem.Category.Carpet)
                        bAdded = xRoom.AddCarpet(xItem.pOwnerCell, xItem);
                    else if (xItem.enItemCategory == HousingItem.Category.WallDecoration)
                    {
                        // Wall decorations are marked as on the wall before they are added.
                        xItem.bIsOnWall = true;
                        bAdded = xRoom.AddWallDecoration(xItem.pOwnerCell, xItem);
                    }
                    else
                        bAdded = xRoom.AddItem(xItem.pOwnerCell, xItem);
                    // Only items that fit are created; an item whose place is refused is not added
                    // to the room.
                    if (bAdded)
                        xItem.Create(true);
                }
            }
        }

        #endregion
    }
}
