/*
 * Frees the house screenshot render targets when the zone is left, and keeps a static map from
 * item type to string. It also has a helper that stores the four corners of a highlight quad: it
 * can set them from a rectangle or from a center and size, and can ease them toward another
 * helper's corners. Two enums list the menu categories and the menu levels.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;
using Microsoft.Xna.Framework.Input;
using System.Security.Cryptography;
using System.Runtime.CompilerServices;

namespace Bagmen
{
    public partial class HousingBagman : Bagman, ICanHazInput
    {
		/// <summary>
		/// The null checks cover the case where no screenshot was ever created.
		/// </summary>
		public override void OnZoneOut()
		{
			if (rt2dHouseMiniScreenshot != null)
				rt2dHouseMiniScreenshot.Dispose();
			if (rt2dHouseScreenshot != null)
				rt2dHouseScreenshot.Dispose();
		}

		/// <summary>
		/// Static, so the entries outlive any one instance and its zone changes. Because it is
		/// keyed by item type, it holds at most one string per type.
		/// </summary>
		public static Dictionary<ItemCodex.ItemTypes, string> densRecentAddons = new Dictionary<ItemCodex.ItemTypes, string>();

		public class GUIGlimmerHelper
		{
			public Vector2 v2TopLeft;
			public Vector2 v2TopRight;
			public Vector2 v2BotLeft;
			public Vector2 v2BotRight;

			/// <summary>
			/// Each corner sits 4 units below the rectangle edge. For example, rec (X 10, Y 20, W
			/// 30, H 40) gives TopLeft (10,24) and BotRight (40,64).
			/// </summary>
			public void SetSquareTarget(Rectangle rec)
			{
				v2TopRight = new Vector2(rec.Right, rec.Top + 4);
				v2TopLeft = new Vector2(rec.Left, rec.Top + 4);
				v2BotRight = new Vector2(rec.Right, rec.Bottom + 4);
				v2BotLeft = new Vector2(rec.Left, rec.Bottom + 4);
			}
			/// <summary>
			/// Uses the same 4-unit downward shift. For example, center (100,100) with size (20,10)
			/// gives TopLeft (90,99) and BotRight (110,109).
			/// </summary>
			public void SetSquareTarget(Vector2 v2Center, Vector2 v2SizeOfSquare)
			{
				v2TopLeft = v2Center + new Vector2(-v2SizeOfSquare.X / 2f, -v2SizeOfSquare.Y / 2f + 4);
				v2TopRight = v2Center + new Vector2(+v2SizeOfSquare.X / 2f, -v2SizeOfSquare.Y / 2f + 4);
				v2BotRight = v2Center + new Vector2(+v2SizeOfSquare.X / 2f, +v2SizeOfSquare.Y / 2f + 4);
				v2BotLeft = v2Center + new Vector2(-v2SizeOfSquare.X / 2f, +v2SizeOfSquare.Y / 2f + 4);
			}
			/// <summary>
			/// Moves each corner the given fraction of the way toward the target: 0 keeps the
			/// current corners and 1 snaps to the target. Repeated calls with a fixed fraction keep
			/// closing in on the target.
			/// </summary>
			public void Lerp(GUIGlimmerHelper xTarget, float fAmount)
			{
				v2TopLeft = Vector2.Lerp(v2TopLeft, xTarget.v2TopLeft, fAmount);
				v2TopRight = Vector2.Lerp(v2TopRight, xTarget.v2TopRight, fAmount);
				v2BotLeft = Vector2.Lerp(v2BotLeft, xTarget.v2BotLeft, fAmount);
				v2BotRight = Vector2.Lerp(v2BotRight, xTarget.v2BotRight, fAmount);
			}
		}

		public enum MenuCategory { HandTool, WallPapers, Floors, Chairs, Surfaces, Bigstuff, Decorations, WallDecorations, Carpets, Settings, Troll }

		public enum MenuLevel { None, TopMenu, ContentSelection, FurniturePlacement, CarpetPlacement, CarpetSizeThingy, CarpetSizeThingy_FromSelect, WallDecorationPlacement, HandToolSelector, SelectStackPart, FurnitureMovement, WallDecorationMovement, CarpetMovement, Settings, AddNewRoom, ResizeRoom_SelectWall, ResizeRoom_Resizing, ReshapeRoom_SelectWall, ReshapeRoom_SelectSpan, ReshapeRoom_Reshaping, ConnectRooms, DoorwayMovement }
	}
}
