/*
 * Lays out one player's private housing area in world space and extends it by attaching new rooms,
 * with their doorways, to a root house. It also builds the furniture list for the selector menu
 * from the local player's inventory, and loads a save slot's screenshot on a background thread.
 * xParentHouse is the root that every attached room registers with. xActiveHouse starts as that
 * root, and AttachDoorway measures its offsets from it. The screenshot loader reports its progress
 * through bScreenShotLoading, bSceenShotLoadFAIL, txScreenShot and iScreenShotAppears, which are
 * written on the worker thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using SoG;
using Microsoft.Xna.Framework.Graphics;

using CURRENTSTUFFTOTESTTHISWITH;
using Lidgren.Network;
using Microsoft.Xna.Framework.Input;
using System.IO;
using System.Threading;

namespace Bagmen
{
    /// <summary>
    /// This is a basically a mini state machine dedicated to housing creation.
    /// </summary>
    public partial class HousingBagman : Bagman, ICanHazInput
    {
        public Dictionary<Vector2, House> dv2xHouseLayout = new Dictionary<Vector2, House>();

        /// <summary>
        /// Root room of this player's house. The constructor links it back to this bagman and makes
        /// it the active room. AttachHouse adds every new room to its lxSubHouses, and
        /// AttachDoorway asks it to recalculate doorways.
        /// </summary>
        public House xParentHouse = new House();

        private int iCounter;
        public byte byOwner;
        public bool bHasOwner;

        private byte bySaveAndSendIn;

        /// <summary>
        /// Room the editor currently works on. AttachDoorway treats its top-left as the origin for
        /// the attach position it is given.
        /// </summary>
        public House xActiveHouse;
        HousingItem xPlacementGhost;

        private Vector2 v2GridPosition = Vector2.Zero;
        private Vector2 v2BaseSelectionPosition = Vector2.Zero;
        private Vector2 v2WallPosition = Vector2.Zero;

        //Cached maybe-onscreen references for faster rendering
        DelegateRenderComponent xRCBackground;
        DelegateRenderComponent xRCInterface;
        public Vector2 v2GridOffset;

        private Vector2 v2TopLeftWorld;
        public Rectangle recFullBounds;
        public Vector2 v2KickPoint;
        public int iKickColliderLayer;

        public Color cDarknessColor = new Color(17, 19, 15);
        public DynamicLight xHandLight;
        public Level.PhasingField xPhaseField;
        public RenderMaster.PlayfieldRenderPass enCurrentSeason;

        HousingItemSelectionRenderComponent rcSelection;
        private int iShowGlimmer;

        private bool bInOptions;
        private int iOptionsScrollOffset;
        private bool bInLightOptions;


        private bool bInSave;
        private bool bInLoad;

        private int iDeleteLumberRefund;

        private int iHouseWidthSettings;
        private int iHouseHeightSettings;


        private MenuLevel enMenuLevel;

        private MenuCategory enMenuCategory;

        private HousingItem.Category enSelectorMode;

        private House.DoorWay xSelectedDoorway;
        private int iDoorwaySelectedDirection = -1;

        private List<House> lxHousesDeletedThisFrame = new List<House>();
        private GUIGlimmerHelper xNowGlimmer = new GUIGlimmerHelper();
        private GUIGlimmerHelper xTargetGlimmer = new GUIGlimmerHelper();
        private int iOriginalLight = 100;
        private Color cSelectionColor = Color.Green;

        /// <summary>
        /// Indicates if it is possible to move a piece of furniture on X or Y axis to sub pixel from top left of our current selection.
        /// </summary>
        private bool[] abSubPixelMovePossible = new bool[4];

        /// <summary>
        /// Counter that tells when interface help bar is shown.
        /// </summary>
        private int iHelpBarRenderCounter;

        private SortedAnimated xSelectorHand;
        private RenderComponent rcSelectorIsAttachedTo;

        public bool bRemoteOwnerInGUI;
        private List<Collider> lcolCurrentColliders = new List<Collider>();

        bool bInAddonSelect;
        private int iAddonSelection;
        private int iAddonAppearCounter;

        private bool bExitingMenu;

        public GenericNoticeRenderComponent xDeleteHouseNotice;
        public GenericNoticeRenderComponent xWarningPopup;

        public Vector2 v2AddNewRoomSelection;
        public List<byte> lbyOriginalWallPushDown;
        public List<byte> lbyOriginalWallPushUp;
        public bool bAddNewRoomLatestCheckFailed = false;
        public House.DoorWay xFakeDoor = null;

        public House xConnectingHouse;
        public House.DoorWay xConnectingHouse_FakeDoor = null;
        public List<byte> lbyConnectingHouse_OriginalWallPushDown;
        public List<byte> lbyConnectingHouse_OriginalWallPushUp;

        public Vector2 v2ReshapeRoomSelectionOrigin;
        public int iReshapeRoomSelectionSpan;
        public int iReshapeRoomDifference;
        public int iResizeRoomSelection;
        public int iResizeRoomDifference;

        public List<HousingItem> lxItemsOnMovingWall = new List<HousingItem>();
        public List<House> lxAttachedRoomsInSelection = new List<House>();

        public int iLumberBalance = 0;

        private Dictionary<string, bool> dsbCheckedPossibilities = new Dictionary<string, bool>();
        private HousingItem xSelectedItem;

        private List<HousingItem> lxSelectedGroup = new List<HousingItem>();
        private List<HousingItem> lxCurrentMovementStack = new List<HousingItem>();
        private List<HousingItem> lxBaseSelectionStack = new List<HousingItem>();
        private List<HousingItem> lxCompleteSelection = new List<HousingItem>();
        private List<HousingItem> lxOriginalSelection;

        private int iBaseStackVerticalPosition;
        private Rectangle recSelectionSize;
        private bool bSelectorHoverOverItem;
        private bool bUpdateStackSorting;
        private bool bCanRotateSelection;

        private int iSaveScreenShot = -1;

        /// <summary>
        /// Floor cell size in pixels. AttachHouse uses it to size a new room's darkness rectangle,
        /// but its alignment check and cell conversion read xParentHouse.v2CellSize instead.
        /// </summary>
        private Vector2 v2CellSize = new Vector2(20, 15);
        private Vector2 v2WallCellSize = new Vector2(20, 18);

        Vector2 v2TargetViewport = Vector2.Zero;
        Vector2 v2RoomCenterOverride = Vector2.Zero;
        Rectangle recPreviewSelection = Rectangle.Empty;

        List<ItemCodex.ItemTypes> lenCurrentList = new List<ItemCodex.ItemTypes>();
        private int iLightLevel = 100;

        private ItemCodex.ItemTypes enTrueWallpaper = ItemCodex.ItemTypes._Furniture_WallType00;
        private ItemCodex.ItemTypes enTrueFlooring = ItemCodex.ItemTypes._Furniture_FloorType00;

        private Dictionary<HousingItem, Vector2> dxv2LastSavedValidPosition =
            new Dictionary<HousingItem, Vector2>();


        private Dictionary<HousingItem, HousingItem.SpecialAttributes> dxenLastSavedValidAttributes =
            new Dictionary<HousingItem, HousingItem.SpecialAttributes>();

        byte byOriginalRotationOfSelected = 4;

        public RenderTarget2D rt2dHouseScreenshot;
        public RenderTarget2D rt2dHouseMiniScreenshot;

        public Texture2D txScreenshotOfAHouseJustLoaded;

        bool bScreenshotWaiting;

        /// <summary>
        /// Set on threaded load begin, unset on end.
        /// </summary>
        bool bScreenShotLoading;

        /// <summary>
        /// Set on threaded load fail.
        /// </summary>
        bool bSceenShotLoadFAIL;

        /// <summary>
        /// Written by __LoadScreenShot on a thread-pool thread. It holds RenderMaster.txNullTex
        /// when opening or decoding the file failed.
        /// </summary>
        Texture2D txScreenShot;
        private int iScreenShotSaved;
        /// <summary>
        /// Set to 1 when a screenshot load finishes, whether it succeeded or failed.
        /// </summary>
        private int iScreenShotAppears;
        private int iTwilightSkinSelectedCounter;
        private int iOutOfStockWarning;
        private float fGUIAlpha;
        private int iTopMenuSelection;
        private int iContentSelection;
        private int iScrollOffset;
        /// <summary>
        /// Read by the queued load only when the work item runs, not when _LoadScreenShot is
        /// called.
        /// </summary>
        private int iSaveLoadSlotSelected;

        public Texture2D txMenuBase;
        public Texture2D txIcon_Hand;
        public Texture2D txIcon_Chair;
        public Texture2D txIcon_Table;
        public Texture2D txIcon_Bigstuff;
        public Texture2D txIcon_Carpet;
        public Texture2D txIcon_Floor;
        public Texture2D txIcon_Wallpaper;
        public Texture2D txIcon_Props;
        public Texture2D txIcon_Wallprops;
        public Texture2D txIcon_Settings;

        public Texture2D txHelp_Place;
        public Texture2D txHelp_Cancel;
        public Texture2D txHelp_Rotate;
        public Texture2D txHelp_Remove;
        public Texture2D txHelp_FurnitureMode;
        public Texture2D txHelp_CarpetMode;
        public Texture2D txHelp_Cycle;

        public Texture2D txNewRoom_Down;
        public Texture2D txNewRoom_Right;
        public Texture2D txNewRoom_Left;
        public Texture2D txNewRoom_Up;
        public Texture2D txNewRoom_LumberCost;

        public Texture2D txOptionsRoomBase;
        public Texture2D txOptionsHouseBase;
        public Texture2D txOptionsRoomIcon;
        public Texture2D txOptionsHouseIcon;
        public Texture2D txOptionsLightBaseButton;
        public Texture2D txOptionsSaveBaseButton;
        public Texture2D txOptionsLoadBaseButton;

        public HousingBagman(byte byPlayer)
        {
            xParentHouse.xHouseBagman = this;
            xActiveHouse = xParentHouse;
            // Each player gets a band of world space 5000 units tall below y = 10000. For example,
            // player 1 gets top-left (0, 15000) and grid offset (1840, 17780).
            v2TopLeftWorld = new Vector2(0, 10000 + 5000 * byPlayer);
            v2GridOffset = v2TopLeftWorld + new Vector2(1840, 2780);
            byOwner = byPlayer;
            // The bounds are 4000 tall, less than the 5000 spacing, so the areas of neighbouring
            // player numbers never overlap.
            recFullBounds = new Rectangle(0, 10000 + 5000 * byPlayer, 4000, 4000);
            // The root room's owner is looked up from the same player number that sets the world
            // position, so the two always agree.
            xActiveHouse.xOwningPlayer = Program.game._Player_GetPlayerViewByNumber(byPlayer, true);
        }

        /// <summary>
        /// Indicates if a test on the particular type was already made and what the result was.
        /// </summary>
        public bool CheckPossibility(string sToCheck)
        {
            // A key that was never stored reads as false, the same as a check that was stored with
            // a false result.
            return dsbCheckedPossibilities.ContainsKey(sToCheck) && dsbCheckedPossibilities[sToCheck];
        }

        #region Housing

        #region Logic

        public House AttachHouse(byte iWidth, byte iHeight, Vector2 v2GridTopLeft,
            House xNeighborHouse, Vector2 v2AttachPosition)
        {
            #region Bohemian

            House xHouse = null;

            // Pixel offset from the neighbour's top-left to the new room's top-left. It is later
            // divided into cells to convert door indices between the two rooms.
            Vector2 v2NeighborAttach = v2GridTopLeft - xNeighborHouse.v2HousingGridOffset;
            Vector2 v2NeighborAttachAbs = new Vector2(Math.Abs(v2NeighborAttach.X), Math.Abs(v2NeighborAttach.Y));
            // The new room must sit a whole number of cells away from the neighbour on both axes,
            // or the door indices could not line up.
            if ((int)v2NeighborAttachAbs.X % (int)xParentHouse.v2CellSize.X != 0 || (int)v2NeighborAttachAbs.Y % (int)xParentHouse.v2CellSize.Y != 0)
            {
                // On a misaligned position nothing is created or registered, and the caller gets
                // null.
                return null;
            }

            //Create New House
            xHouse = new House();

            //House layout is in GRID position.
            xHouse.v2HousingGridOffset = v2GridTopLeft;
            // The wall strip starts 60 pixels above the floor grid. The darkness rectangle below
            // extends the same 60 pixels upward to cover it.
            xHouse.v2WallStart = xHouse.v2HousingGridOffset + new Vector2(0, -60);

            xHouse.Init(iWidth, iHeight, xParentHouse.byHouseWallHeight, xParentHouse);

            // The darkness area pads 25 pixels on each side, 60 above and 20 below. For example, a
            // 4x3 room with 20x15 cells at grid (100, 200) gives the rectangle (75, 140, 130,
            // 125).
            xHouse.xLocalDarknessControls = new RenderMaster.LocalDarkness(new Rectangle(
                (int)xHouse.v2HousingGridOffset.X-25, (int)xHouse.v2HousingGridOffset.Y-60,
                (int)(this.v2CellSize.X*xHouse.byHouseWidth)+50, 
                (int)(this.v2CellSize.Y*xHouse.byHouseHeight)+60+20), Color.White, Color.White);
            // The new room is one step further from the root than the neighbour it hangs off.
            xHouse.iDistanceToParent = xNeighborHouse.iDistanceToParent + 1;
            xHouse.iConnectionsLeadingToParent++;

            // Registered with the root before its doorway exists, so the room is kept even if no
            // side case below matches.
            xParentHouse.lxSubHouses.Add(xHouse);

            Vector2 roomGridPosition = v2NeighborAttach;
            // Converts the pixel offset to cells. For example, (-80, 30) with 20x15 cells becomes
            // (-4, 2).
            roomGridPosition /= xParentHouse.v2CellSize;

            House.DoorWay d1;
            House.DoorWay d2;

            // v2AttachPosition is in the neighbour's cell coordinates, and -1 or the neighbour's
            // width or height names the cell just outside a wall. Here -1 on X is the neighbour's
            // left wall, so the door goes on the neighbour's left and the new room's right.
            if (v2AttachPosition.X == -1)
            {
                // The neighbour keeps the row as given. The new room gets that row minus its cell
                // offset, so with offset (-4, 2) and attach (-1, 3) it gets row 1.
                House.DoorWay.CreateAndConnect(xNeighborHouse, (byte)v2AttachPosition.Y,
                    xHouse, (byte)( v2AttachPosition.Y - roomGridPosition.Y), out d1, out d2);

                xNeighborHouse.lxDoorPlacementsLeft.Add(d1);
                xHouse.lxDoorPlacementsRight.Add(d2);
            }
            else if (v2AttachPosition.X == xNeighborHouse.byHouseWidth)
            {
                House.DoorWay.CreateAndConnect(xNeighborHouse, (byte)v2AttachPosition.Y,
                    xHouse, (byte)(v2AttachPosition.Y - roomGridPosition.Y), out d1, out d2);

                xNeighborHouse.lxDoorPlacementsRight.Add(d1);
                xHouse.lxDoorPlacementsLeft.Add(d2);
            }
            else if (v2AttachPosition.Y == -1)
            {
                // Y of -1 puts the door on the neighbour's top wall and the new room's bottom
                // wall, converting the column the same way.
                House.DoorWay.CreateAndConnect(xNeighborHouse, (byte)v2AttachPosition.X,
                    xHouse, (byte)(v2AttachPosition.X - roomGridPosition.X), out d1, out d2);

                xNeighborHouse.lxDoorPlacementsUp.Add(d1);
                xHouse.lxDoorPlacementsDown.Add(d2);
            }
            else if (v2AttachPosition.Y == xNeighborHouse.byHouseHeight)
            {
                House.DoorWay.CreateAndConnect(xNeighborHouse, 
                    (byte)v2AttachPosition.X, 
                    xHouse, 
                    (byte)(v2AttachPosition.X - roomGridPosition.X), out d1, out d2);

                xNeighborHouse.lxDoorPlacementsDown.Add(d1);
                xHouse.lxDoorPlacementsUp.Add(d2);
            }

            // If the attach position lies on none of the four outer edges, the room is still
            // returned and registered but has no doorway.
            return xHouse;
            #endregion
        }

        /// <summary>
        /// Adds a doorway between the active room and an existing neighbour, with v2AttachPosition
        /// given in the active room's cell coordinates. Both sides' doorway lists are updated, and
        /// the root recalculates all doorways afterwards.
        /// </summary>
        public void AttachDoorway(House xNeighborHouse, Vector2 v2AttachPosition, out House.DoorWay xDoorwayFromActive, out House.DoorWay xDoorwayFromNeighbor)
        {
            // Measured from the neighbour to the active room, the reverse of AttachHouse. Because
            // of this, the neighbour's index is the attach value plus the cell offset.
            Vector2 v2NeighborAttach = xActiveHouse.v2HousingGridOffset - xNeighborHouse.v2HousingGridOffset;

            Vector2 roomGridPosition = v2NeighborAttach;
            roomGridPosition /= xParentHouse.v2CellSize;

            if (v2AttachPosition.X == -1)
            {
                // For example, if the active room is 2 cells below the neighbour, row 1 on the
                // active room's left wall becomes row 3 on the neighbour's right wall.
                House.DoorWay.CreateAndConnect(xActiveHouse, (byte)v2AttachPosition.Y,
                    xNeighborHouse, (byte)(v2AttachPosition.Y + roomGridPosition.Y),
                    out xDoorwayFromActive, out xDoorwayFromNeighbor);

                xActiveHouse.lxDoorPlacementsLeft.Add(xDoorwayFromActive);
                xNeighborHouse.lxDoorPlacementsRight.Add(xDoorwayFromNeighbor);
            }
            else if (v2AttachPosition.X == xActiveHouse.byHouseWidth)
            {
                House.DoorWay.CreateAndConnect(xActiveHouse, (byte)v2AttachPosition.Y,
                    xNeighborHouse, (byte)( v2AttachPosition.Y + roomGridPosition.Y ),
                    out xDoorwayFromActive, out xDoorwayFromNeighbor);

                xActiveHouse.lxDoorPlacementsRight.Add(xDoorwayFromActive);
                xNeighborHouse.lxDoorPlacementsLeft.Add(xDoorwayFromNeighbor);
            }
            else if (v2AttachPosition.Y == -1)
            {
                House.DoorWay.CreateAndConnect(xActiveHouse, (byte)v2AttachPosition.X,
                    xNeighborHouse, (byte)( v2AttachPosition.X + roomGridPosition.X ),
                    out xDoorwayFromActive, out xDoorwayFromNeighbor);

                xActiveHouse.lxDoorPlacementsUp.Add(xDoorwayFromActive);
                xNeighborHouse.lxDoorPlacementsDown.Add(xDoorwayFromNeighbor);
            }
            else
            {
                // Any position not matched above is treated as the bottom wall of the active room,
                // so a doorway is always created.
                House.DoorWay.CreateAndConnect(xActiveHouse, 
                    (byte)v2AttachPosition.X, 
                    xNeighborHouse, 
                    (byte)( v2AttachPosition.X + roomGridPosition.X ),
                    out xDoorwayFromActive, out xDoorwayFromNeighbor);

                xActiveHouse.lxDoorPlacementsDown.Add(xDoorwayFromActive);
                xNeighborHouse.lxDoorPlacementsUp.Add(xDoorwayFromNeighbor);
            }
            // Runs after both doorway lists are updated, so the recalculation sees the new pair.
            xParentHouse.RecalculateDoorways();
        }

        #endregion

        #region Graphics

        /// <summary>
        /// Makes the list that is used in Selector menu of the housebagman.
        /// </summary>
        public void SortCurrentFurnitureList()
        {
            // Starts from every inventory entry and narrows the query step by step; it runs only
            // when ToList is reached.
            var template = CAS.LocalPlayer.xInventory.denxInventory.Select(entry => entry);

            #region Extreme Centipede
            // Only items the player still holds at least one of are offered.
            template = template.Where(entry => entry.Value.iAmount > 0);


            // Each furniture category keeps only the entries tagged with the matching item
            // category. Any other menu category applies no category filter and lists all owned
            // items.
            if ( this.enMenuCategory == MenuCategory.Bigstuff )
            {
                template = template.Where(entry => entry.Value.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Furniture_Bigstuff));
            }
            else if ( this.enMenuCategory == MenuCategory.Carpets )
            {
                template = template.Where(entry => entry.Value.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Furniture_Carpet));
            }
            else if ( this.enMenuCategory == MenuCategory.Chairs )
            {
                template = template.Where(entry => entry.Value.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Furniture_Chair));
            }
            else if ( this.enMenuCategory == MenuCategory.Decorations )
            {
                template = template.Where(entry => entry.Value.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Furniture_Decoration));
            }
            else if ( this.enMenuCategory == MenuCategory.Floors )
            {
                template = template.Where(entry => entry.Value.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Furniture_Flooring));
            }
            else if ( this.enMenuCategory == MenuCategory.Surfaces )
            {
                template = template.Where(entry => entry.Value.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Furniture_Surface));
            }
            else if ( this.enMenuCategory == MenuCategory.WallDecorations )
            {
                template = template.Where(entry => entry.Value.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Furniture_WallDecoration));
            }
            else if ( this.enMenuCategory == MenuCategory.WallPapers )
            {
                template = template.Where(entry => entry.Value.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Furniture_WallPaper));
            }
            #endregion


            // Keeps only the item types of the remaining entries. Their order follows the
            // inventory's enumeration order, not any sort.
            lenCurrentList = template.ToDictionary(pair => pair.Key, pair => pair.Value).Keys.ToList();
               
        }
        public void _LoadScreenShot()
        {
            // The file read and texture decode run on a thread-pool thread so the caller is not
            // blocked. The caller watches the loading flags instead of waiting.
            ThreadPool.QueueUserWorkItem(delegate(object state)
            {
                try
                {
                    // Any exception from building the path or loading is swallowed here. If the
                    // path step throws, the loading flags are never touched.
                    __LoadScreenShot(this.GetScreenshotPath(this.iSaveLoadSlotSelected));
                }
                catch (Exception)
                {

                }
            });


        }

        /// <summary>
        /// Overload for threadpool work item.
        /// </summary>
        /// <param name="Path"></param>
        public void __LoadScreenShot(object Path)
        {
            String MyPath = (String)Path;
            // Loading is raised and the failure flag cleared before any file access, so a previous
            // failure does not linger into this attempt.
            bScreenShotLoading = true;
            bSceenShotLoadFAIL = false;
            FileStream file = null;
            try
            {
                // Opening or decoding can throw, for example when the slot has no screenshot file.
                // Both are handled by the catch below.
                file = new FileStream(MyPath, FileMode.Open);
                this.txScreenShot = Texture2D.FromStream(Program.game.GraphicsDevice, file);
            }
            catch
            {
                // On failure a placeholder texture is stored, so readers of txScreenShot still get
                // a texture, and the failure flag tells them apart.
                this.txScreenShot = RenderMaster.txNullTex;
                bSceenShotLoadFAIL = true;
            }

            // The stream is closed after the try/catch, so it is released whether decoding
            // succeeded or failed. It is null only if opening the file itself failed.
            if (file != null)
            {
                file.Close();
            }

            // Cleared only after txScreenShot has been assigned, so a reader that sees loading end
            // also sees the final texture or placeholder.
            bScreenShotLoading = false;
            iScreenShotAppears = 1;
        }
        #endregion
        #endregion
    }
}
