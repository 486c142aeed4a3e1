/*
 * Runs the housing editor's layout, collision and save/load logic. UpdatePosition checks whether
 * the placement ghost, or else the selected item, fits at the cursor cell, and which half-cell
 * shifts a surface allows. RefreshColliders rebuilds every static collider from the sub-houses'
 * grids, door lists and wall push-down and push-up heights. Clearing returns items to the local
 * inventory before the house forgets them. Loading compares a stored configuration with the
 * inventory, falls back to the active config if items are missing, and settles the difference in
 * lumber. Every path that changes the layout ends by calling RefreshColliders.
 */
namespace Bagmen
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Graphics;
	using System.IO;
	using SoG;

    public partial class HousingBagman : Bagman, ICanHazInput
    {
		/// <summary>
		/// Sets rcSelection.bAllowedPosition for the current cursor cell and fills
		/// abSubPixelMovePossible. It may call itself after shrinking an item out of a sub-cell
		/// offset, so the checks run again with the new size.
		/// </summary>
		void UpdatePosition()
		{
			HousingItem xHousingItem = xPlacementGhost;
			// Set when the ghost's type has none left in the inventory; placement then always
			// reads as not allowed, whatever the cell.
			bool bGhostInactive = false;

			if (xPlacementGhost == null)
			{
				// With no ghost, the checks apply to the already placed, selected item instead.
				xHousingItem = xSelectedItem;
			}
			else if (CAS.LocalPlayer.xInventory.GetAmount(xPlacementGhost.enType) == 0)
				bGhostInactive = true;
			
			if (xHousingItem != null)
			{
				if(xHousingItem.enItemCategory == HousingItem.Category.Furniture)
				{
					if (!bGhostInactive && xActiveHouse.CanAddItem(Utility.Vector2ToPoint(v2GridPosition), xHousingItem))
						rcSelection.bAllowedPosition = true;
					else
						rcSelection.bAllowedPosition = false;
				}
				else if (xHousingItem.enItemCategory == HousingItem.Category.Carpet)
				{
					// Carpets are checked by footprint size only, not by the item itself.
					if (!bGhostInactive && xActiveHouse.CanAddCarpet(Utility.Vector2ToPoint(v2GridPosition), xHousingItem.iItemWidth, xHousingItem.iItemHeight))
						rcSelection.bAllowedPosition = true;
					else
						rcSelection.bAllowedPosition = false;
				}
				else if (xHousingItem.enItemCategory == HousingItem.Category.WallDecoration)
				{
					// Wall decorations use the wall cursor position, not the floor grid position.
					if (!bGhostInactive && xActiveHouse.CanAddWallDecoration(Utility.Vector2ToPoint(v2WallPosition), xHousingItem.iItemWidth, xHousingItem.iItemHeight))
						rcSelection.bAllowedPosition = true;
					else
						rcSelection.bAllowedPosition = false;
				}

				//Fade the shit out of it
				cSelectionColor *= fGUIAlpha;

				// Direction flags: index 0 is up (y-1), 1 is right (x+1), 2 is down (y+1) and 3 is
				// left (x-1). They are reset each call so stale permissions never carry over.
				for (byte by = 0; by < 4; by++)
					abSubPixelMovePossible[by] = false;

				if (xHousingItem.bCanBePlacedOnSubCell && xHousingItem.enItemCategory != HousingItem.Category.WallDecoration)
				{
					Point ptStartCell = Utility.Vector2ToPoint(v2GridPosition);
					// Half-cell moves are only possible on top of surface furniture; anything else
					// is dropped so that no direction gets enabled.
					HousingItem xCheck = xActiveHouse.GetTopMostFurniture(ptStartCell);
					int x, y;
					x = ptStartCell.X;
					y = ptStartCell.Y;

					if (xCheck != null) 
					{
						if (xCheck.bIsSurface == false)
							xCheck = null;
					}

					if (xCheck != null)
					{
						// A direction opens only when the same surface object is also the top-most
						// item in the neighbouring cell, i.e. the surface extends that way.
						if (xCheck == xActiveHouse.GetTopMostFurniture(new Point(x - 1, y)))
							abSubPixelMovePossible[3] = true;

						if (xCheck == xActiveHouse.GetTopMostFurniture(new Point(x + 1, y)))
							abSubPixelMovePossible[1] = true;

						if (xCheck == xActiveHouse.GetTopMostFurniture(new Point(x, y - 1)))
							abSubPixelMovePossible[0] = true;

						if (xCheck == xActiveHouse.GetTopMostFurniture(new Point(x, y + 1)))
							abSubPixelMovePossible[2] = true;
					}

					if (xHousingItem.enSpecialAttributes.HasFlag(HousingItem.SpecialAttributes.SubPositionX))
					{
						if (!abSubPixelMovePossible[1])
						{
							// HasFlag confirmed the bit is set, so subtracting the flag clears
							// just that bit. The width was widened by one for the half-cell offset
							// and is narrowed back before the re-check.
							xHousingItem.enSpecialAttributes -= HousingItem.SpecialAttributes.SubPositionX;
							xHousingItem.iItemWidth--;
							UpdatePosition();
						}
						else
							abSubPixelMovePossible[3] = true;
					}

					if (xHousingItem.enSpecialAttributes.HasFlag(HousingItem.SpecialAttributes.SubPositionY))
					{
						if (!abSubPixelMovePossible[2])
						{
							xHousingItem.enSpecialAttributes -= HousingItem.SpecialAttributes.SubPositionY;
							xHousingItem.iItemHeight--;
							UpdatePosition();
							// Returns right after the recursive call so this pass does not keep
							// going with the changed item size.
							return;
						}
						else
							abSubPixelMovePossible[0] = true;
					}
				}
			}
			
		}

		/// <summary>
		/// Unregisters all colliders from the last build and then creates them again from scratch.
		/// All are kept in lcolCurrentColliders so the next call can remove them.
		/// </summary>
		public void RefreshColliders()
		{
			foreach (SoG.Collider col in lcolCurrentColliders)
				Program.game.xCollisionMaster.UnregisterStaticCollider(col);
			
			lcolCurrentColliders.Clear();

			for (int by = 0; by < xParentHouse.lxSubHouses.Count; by++)
			{
				House xCurrHouse = xParentHouse.lxSubHouses[by];
				//Create housing grid collision
				for (int x = 0; x < xCurrHouse.byHouseWidth; x++)
				{
					for (int y = 0; y < xCurrHouse.byHouseHeight; y++)
					{
						// Each grid cell with a positive top height gets a cell-sized blocking
						// box.
						if (xCurrHouse.axHousingGrid[x, y].fTopHeight > 0)
						{
							Vector2 v2Position = xCurrHouse.v2HousingGridOffset + v2CellSize * new Vector2(x, y);

							SoG.Collider colWalkable = new BoxCollider(new Rectangle((int)v2Position.X, (int)v2Position.Y, (int)v2CellSize.X, (int)v2CellSize.Y));
							colWalkable.ibitLayers = Utility.CreateIntMask(1, 31);
							Program.game.xCollisionMaster.RegisterStaticCollider(colWalkable);
							lcolCurrentColliders.Add(colWalkable);
						}
					}
				}

				//Walls

				//Top
				int iPrevPos = (int)xCurrHouse.v2HousingGridOffset.X - 10;
				// Top wall segments go from iPrevPos up to each door's left edge. Each door is 2
				// cells wide, so the next segment starts at byPosition + 2. Example: offset X 100,
				// cell 16, width 4, one door at 1: segment 90..116, then 148..174.
				int iPosition = 0;
				for (int p = 0; p < xCurrHouse.lxDoorPlacementsUp.Count + 1; p++)
				{
					// The extra pass after the last door closes the wall to 10 pixels past the
					// right edge, then stops.
					if (p >= xCurrHouse.lxDoorPlacementsUp.Count)
					{
						iPosition = (int)(xCurrHouse.v2HousingGridOffset.X + xCurrHouse.byHouseWidth * xCurrHouse.v2CellSize.X) + 10;

						Collider col = new BoxCollider(new Rectangle(iPrevPos, (int)xCurrHouse.v2HousingGridOffset.Y - 10, iPosition - iPrevPos, 10));
						col.ibitLayers = Utility.CreateIntMask(1, 31);
						Program.game.xCollisionMaster.RegisterStaticCollider(col);
						lcolCurrentColliders.Add(col);

						break;
					}
					else
						iPosition = (int)(xCurrHouse.v2HousingGridOffset.X + xCurrHouse.lxDoorPlacementsUp[p].byPosition * xCurrHouse.v2CellSize.X);

					Collider col2 = new BoxCollider(new Rectangle(iPrevPos, (int)xCurrHouse.v2HousingGridOffset.Y - 10, iPosition - iPrevPos, 10));
					col2.ibitLayers = Utility.CreateIntMask(1, 31);
					Program.game.xCollisionMaster.RegisterStaticCollider(col2);
					lcolCurrentColliders.Add(col2);

					// Two 10-by-70 posts, at the door's left edge and its right edge (two cells
					// on, less 10), block the sides of the doorway above the wall.
					Collider col3 = new BoxCollider(new Rectangle(iPosition, (int)xCurrHouse.v2HousingGridOffset.Y - 75 + 4, 10, 70));
					col3.ibitLayers = Utility.CreateIntMask(1, 31);
					Program.game.xCollisionMaster.RegisterStaticCollider(col3);
					lcolCurrentColliders.Add(col3);
					
					Collider col4 = new BoxCollider(new Rectangle(iPosition + (int)xCurrHouse.v2CellSize.X*2-10, (int)xCurrHouse.v2HousingGridOffset.Y - 75 + 4, 10, 70));
					col4.ibitLayers = Utility.CreateIntMask(1, 31);
					Program.game.xCollisionMaster.RegisterStaticCollider(col4);
					lcolCurrentColliders.Add(col4);
					

					iPrevPos = (int)(xCurrHouse.v2HousingGridOffset.X + (xCurrHouse.lxDoorPlacementsUp[p].byPosition + 2) * xCurrHouse.v2CellSize.X);
				}

				//Bottom
				iPrevPos = (int)xCurrHouse.v2HousingGridOffset.X - 10;
				iPosition = 0;
				
				// Bottom wall line: 4 pixels below the grid's lower edge.
				int iOffset = (int)(xCurrHouse.v2HousingGridOffset.Y + xCurrHouse.byHouseHeight * xCurrHouse.v2CellSize.Y) + 4;
				for (int p = 0; p < xCurrHouse.lxDoorPlacementsDown.Count + 1; p++)
				{
					if (p >= xCurrHouse.lxDoorPlacementsDown.Count)
					{
						iPosition = (int)(xCurrHouse.v2HousingGridOffset.X + xCurrHouse.byHouseWidth * xCurrHouse.v2CellSize.X) + 10;

						Collider col = new BoxCollider(new Rectangle(iPrevPos, iOffset, iPosition - iPrevPos, 10));
						col.ibitLayers = Utility.CreateIntMask(1, 31);
						Program.game.xCollisionMaster.RegisterStaticCollider(col);
						lcolCurrentColliders.Add(col);

						break;
					}
					else
						iPosition = (int)(xCurrHouse.v2HousingGridOffset.X + xCurrHouse.lxDoorPlacementsDown[p].byPosition * xCurrHouse.v2CellSize.X);

					Collider col2 = new BoxCollider(new Rectangle(iPrevPos, iOffset, iPosition - iPrevPos, 10));
					col2.ibitLayers = Utility.CreateIntMask(1, 31);
					Program.game.xCollisionMaster.RegisterStaticCollider(col2);
					lcolCurrentColliders.Add(col2);
					iPrevPos = (int)(xCurrHouse.v2HousingGridOffset.X + (xCurrHouse.lxDoorPlacementsDown[p].byPosition + 2) * xCurrHouse.v2CellSize.X);

					// Only a house with no xParentHouse gets the extra side and front boxes under
					// each bottom door.
					if (xCurrHouse.xParentHouse == null)
					{
						Collider col3 = new BoxCollider(new Rectangle(iPosition - 7, iOffset, 10, 25));
						col3.ibitLayers = Utility.CreateIntMask(1, 31);
						Program.game.xCollisionMaster.RegisterStaticCollider(col3);
						lcolCurrentColliders.Add(col3);

						Collider col4 = new BoxCollider(new Rectangle(iPosition - 3 + (int)(xCurrHouse.v2CellSize.X * 2), iOffset, 10, 25));
						col4.ibitLayers = Utility.CreateIntMask(1, 31);
						Program.game.xCollisionMaster.RegisterStaticCollider(col4);
						lcolCurrentColliders.Add(col4);

						Collider col5 = new BoxCollider(new Rectangle(iPosition - 2, iOffset + 20, (int)(xCurrHouse.v2CellSize.X) * 2 + 4, 15));
						col5.ibitLayers = Utility.CreateIntMask(1, 31);
						Program.game.xCollisionMaster.RegisterStaticCollider(col5);
						lcolCurrentColliders.Add(col5);
					}
				}

				//Left
				iPrevPos = (int)xCurrHouse.v2HousingGridOffset.Y - 10;
				// The left and right walls run along Y in the same way; door gaps again span 2
				// cells, plus a 3 pixel shift.
				iPosition = 0;
				for (int p = 0; p < xCurrHouse.lxDoorPlacementsLeft.Count + 1; p++)
				{
					if (p >= xCurrHouse.lxDoorPlacementsLeft.Count)
					{
						iPosition = (int)(xCurrHouse.v2HousingGridOffset.Y + xCurrHouse.byHouseHeight * xCurrHouse.v2CellSize.Y) + 10;

						Collider col = new BoxCollider(new Rectangle((int)xCurrHouse.v2HousingGridOffset.X - 10 + 4, iPrevPos, 10, iPosition - iPrevPos));
						col.ibitLayers = Utility.CreateIntMask(1, 31);
						Program.game.xCollisionMaster.RegisterStaticCollider(col);
						lcolCurrentColliders.Add(col);

						break;
					}
					else
						iPosition = (int)(xCurrHouse.v2HousingGridOffset.Y + xCurrHouse.lxDoorPlacementsLeft[p].byPosition * xCurrHouse.v2CellSize.Y);

					Collider col2 = new BoxCollider(new Rectangle((int)xCurrHouse.v2HousingGridOffset.X - 10 + 4, iPrevPos, 10, iPosition - iPrevPos));
					col2.ibitLayers = Utility.CreateIntMask(1, 31);
					Program.game.xCollisionMaster.RegisterStaticCollider(col2);
					lcolCurrentColliders.Add(col2);

					// Two 60-wide boxes outside the left wall, one just above the door and one 3
					// pixels below its 2-cell span, bound the path leading out.
					Collider col4 = new BoxCollider(new Rectangle((int)xCurrHouse.v2HousingGridOffset.X - 60, iPosition - 15, 60, 15));
					col4.ibitLayers = Utility.CreateIntMask(1, 31);
					Program.game.xCollisionMaster.RegisterStaticCollider(col4);
					lcolCurrentColliders.Add(col4);

					Collider col5 = new BoxCollider(new Rectangle((int)xCurrHouse.v2HousingGridOffset.X - 60, iPosition + (int)xCurrHouse.v2CellSize.Y * 2  + 3, 60, 15));
					col5.ibitLayers = Utility.CreateIntMask(1, 31);
					Program.game.xCollisionMaster.RegisterStaticCollider(col5);
					lcolCurrentColliders.Add(col5);

					iPrevPos = (int)(xCurrHouse.v2HousingGridOffset.Y + (xCurrHouse.lxDoorPlacementsLeft[p].byPosition + 2) * xCurrHouse.v2CellSize.Y + 3);
				}

				//Right
				iPrevPos = (int)xCurrHouse.v2HousingGridOffset.Y - 10;
				iPosition = 0;
				// The right wall's X: the grid's right edge. The wall box sits 4 pixels to its
				// left.
				int iRectStart = (int)(xCurrHouse.v2HousingGridOffset.X + xCurrHouse.byHouseWidth * xCurrHouse.v2CellSize.X);

				for(int p = 0; p < xCurrHouse.lxDoorPlacementsRight.Count+1; p++)
				{
					if (p >= xCurrHouse.lxDoorPlacementsRight.Count)
					{
						iPosition = (int)(xCurrHouse.v2HousingGridOffset.Y + xCurrHouse.byHouseHeight * xCurrHouse.v2CellSize.Y) + 10;

						Collider col = new BoxCollider(new Rectangle(iRectStart - 4, iPrevPos, 10, iPosition - iPrevPos));
						col.ibitLayers = Utility.CreateIntMask(1, 31);
						Program.game.xCollisionMaster.RegisterStaticCollider(col);
						lcolCurrentColliders.Add(col);

						break;
					}
					else
						iPosition = (int)(xCurrHouse.v2HousingGridOffset.Y + xCurrHouse.lxDoorPlacementsRight[p].byPosition * xCurrHouse.v2CellSize.Y);

					Collider col2 = new BoxCollider(new Rectangle(iRectStart - 4, iPrevPos, 10, iPosition - iPrevPos));
					col2.ibitLayers = Utility.CreateIntMask(1, 31);
					Program.game.xCollisionMaster.RegisterStaticCollider(col2);
					lcolCurrentColliders.Add(col2);
					iPrevPos = (int)(xCurrHouse.v2HousingGridOffset.Y + (xCurrHouse.lxDoorPlacementsRight[p].byPosition + 2) * xCurrHouse.v2CellSize.Y + 3);
				}

				// Merges neighbouring columns with the same non-zero push-down height into one
				// box. iDiff counts how many columns the open run already holds. Example, heights
				// [0,2,2,1] at cell 16: columns 1–2 give a box 40 wide and 32 tall starting at X
				// 16-4; column 3 gives one 24 wide and 16 tall.
				int iDiff = 0;
				int iStart = 0;
				for (int x = 0; x < xCurrHouse.byHouseWidth; x++)
				{
					if (xCurrHouse.lbyWallPushDown[x] > 0)
					{
						byte byCurHeight = xCurrHouse.lbyWallPushDown[x];

						// A run closes at the last column, or where the next column's height
						// differs; a zero next column also closes it.
						if (x == xCurrHouse.byHouseWidth-1 || xCurrHouse.lbyWallPushDown[x + 1] != byCurHeight)
						{
							//Top right side
							int iLength = (iDiff + 1) * (int)xCurrHouse.v2CellSize.X + 8;

							iStart = (x - iDiff) * (int)xCurrHouse.v2CellSize.X;

							Rectangle rec = new Rectangle((int)(iStart + xCurrHouse.v2HousingGridOffset.X) - 4, (int)(xCurrHouse.v2HousingGridOffset.Y), iLength, byCurHeight * (int)xCurrHouse.v2CellSize.Y);

							Collider col = new BoxCollider(rec);
							col.ibitLayers = Utility.CreateIntMask(1, 31);
							Program.game.xCollisionMaster.RegisterStaticCollider(col);
							lcolCurrentColliders.Add(col);
							iDiff = 0;
						}
						else
							iDiff++;
					}
				}
					
				iDiff = 0;
				iStart = 0;
				// Same run merging for push-up walls, but each box is anchored to the grid's
				// bottom edge and grows upward by its height.
				for (int x = 0; x < xCurrHouse.byHouseWidth; x++)
				{
					if (xCurrHouse.lbyWallPushUp[x] > 0)
					{
						byte byCurHeight = xCurrHouse.lbyWallPushUp[x];

						if (x == xCurrHouse.byHouseWidth - 1 || xCurrHouse.lbyWallPushUp[x + 1] != byCurHeight)
						{
							//Top right side
							int iLength = (iDiff + 1) * (int)xCurrHouse.v2CellSize.X + 8;

							iStart = (x - iDiff) * (int)xCurrHouse.v2CellSize.X - 4;

							Rectangle rec = new Rectangle((int)(iStart + xCurrHouse.v2HousingGridOffset.X), 3 + (int)(xCurrHouse.v2HousingGridOffset.Y + xCurrHouse.v2CellSize.Y * xCurrHouse.byHouseHeight - byCurHeight * (int)xCurrHouse.v2CellSize.Y), iLength, byCurHeight * (int)xCurrHouse.v2CellSize.Y);

							Collider col = new BoxCollider(rec);
							col.ibitLayers = Utility.CreateIntMask(1, 31);
							Program.game.xCollisionMaster.RegisterStaticCollider(col);
							lcolCurrentColliders.Add(col);
							iDiff = 0;
						}
						else
							iDiff++;
					}
				}
			}

			// The phase field becomes a 2-cell-wide, 5 pixel strip 15 pixels below the parent
			// house's first bottom door. This indexes that list, so the parent must have at least
			// one bottom door when this runs.
			xPhaseField.recAreaBounds = new Rectangle((int)(xParentHouse.v2HousingGridOffset.X + xParentHouse.lxDoorPlacementsDown[0].byPosition * xParentHouse.v2CellSize.X),
											(int)(xParentHouse.v2HousingGridOffset.Y + xParentHouse.byHouseHeight * xParentHouse.v2CellSize.Y + 15),
											(int)xParentHouse.v2CellSize.X * 2,
											5);

			// Keeps the size settings in step with the active room after every rebuild.
			iHouseWidthSettings = xActiveHouse.byHouseWidth;
			iHouseHeightSettings = xActiveHouse.byHouseHeight;
		}

		/// <summary>
		/// Refunds the active room's items, re-initialises it at the new size and rebuilds
		/// colliders; the phase field area is emptied afterwards.
		/// </summary>
		public void ResizeHouse(int iWidth, int iHeight)
		{
			ClearHouse(xActiveHouse);
			// The room's items are returned before resizing. ClearHouse afterwards sees an
			// empty item set, so nothing is refunded twice.
			xActiveHouse.Init((byte)iWidth, (byte)iHeight, 6, null);
			ClearHouse(xActiveHouse);

			xPhaseField.recAreaBounds = Rectangle.Empty;
		}

		public void ResetHouse()
		{
			// Clears before anything is discarded, so every sub-house's items go back to the
			// owner's inventory first.
			ClearFullHouse();

			foreach (House house in xParentHouse.lxSubHouses)
			{
				// The parent's own render components stay registered; only the other sub-houses'
				// are removed before the list is emptied.
				if (house != xParentHouse)
				{
					house.xDarknessRC.Unregister();
					house.xFloorRC.Unregister();
					house.xWallsRC.Unregister();
				}
			}
			xParentHouse.lxSubHouses.Clear();
			
			xParentHouse.lxDoorPlacementsUp.Clear();
			xParentHouse.lxDoorPlacementsDown.Clear();
			xParentHouse.lxDoorPlacementsLeft.Clear();
			xParentHouse.lxDoorPlacementsRight.Clear();

			// Sub-houses and door lists are emptied above first, so the parent starts again at 16
			// by 9 with nothing attached.
			xParentHouse.Init(16, 9, 6, null);
		}

		public void ClearFullHouse()
		{
			foreach (House house in xParentHouse.lxSubHouses)
				ClearHouse(house);
		}

		public void ClearActiveHouse()
		{
			ClearHouse(xActiveHouse);
		}

		public void ClearHouse(House xHouse)
		{
			// Items are refunded only when this editor's owner is the local player. The house is
			// cleared either way.
			if (byOwner == CAS.LocalPlayer.xEntity.byPlayerNumberOnServer)
			{
				foreach (HousingItem item in xHouse.dixLoadedHousingItems.Values)
				{
					//Return to inventory
					CAS.LocalPlayer.xInventory.AddItem(item.enType, 1);
				}
			}

			xHouse.ClearHouse();
			// Every clear rebuilds colliders, so furniture collision goes away at once.
			RefreshColliders();
		}

		/// <summary>
		/// Serialises the whole parent house, sub-houses included, into memory and hands the stream
		/// to the session data under the given slot.
		/// </summary>
		public void SaveHouseTo(byte byConfigID)
		{
			MemoryStream xStream = new MemoryStream();
			BinaryWriter xWriter = new BinaryWriter(xStream);
			
			xParentHouse.WriteData(xWriter);

			Program.game.xGameSessionData.SaveHouseConfiguration(byConfigID, xStream);
		}

		public void LoadHouseFrom(byte byConfigID)
		{
			// Active config for the local player, used as the fallback if the stored layout needs
			// items the player no longer has.
			MemoryStream strDefaultHouse = Program.game.xGameSessionData.GetActiveHouseConfig(CAS.LocalPlayer);
			MemoryStream xLoadStream = Program.game.xGameSessionData.GetHouseConfiguration(byConfigID);

			if (xLoadStream == null)
				return;
			
			// The current rooms' darkness areas are taken out of the render master before the
			// house is replaced.
			foreach (House xCurrHouse in xParentHouse.lxSubHouses)
				Program.game.xRenderMaster.lxLocalDarknessAreas.Remove(xCurrHouse.xLocalDarknessControls);
			
			int iBefore = 0;
			// Slot 0 is loaded over the current house without a reset, value snapshot, inventory
			// removal or lumber exchange.
			if (byConfigID != 0)
			{
				// House value before the reset; it is compared with the value after loading to
				// work out the lumber change.
				iBefore = CalculateFullHouseValue();
				ResetHouse();
			}

			xParentHouse.LoadHouseFromStream(xLoadStream);
			
			bool bSuccessful = true;

			//Check if all items are present in inventory

			Dictionary<ItemCodex.ItemTypes, int> dixMissingOnes = new Dictionary<ItemCodex.ItemTypes, int>();
			// Counts every loaded item by type across all sub-houses, e.g. three chairs give Chair
			// → 3.
			Dictionary<ItemCodex.ItemTypes, int> dixCounter = new Dictionary<ItemCodex.ItemTypes,int>();
			foreach (House house in xParentHouse.lxSubHouses)
			{
				foreach (HousingItem item in house.dixLoadedHousingItems.Values)
				{
					if (dixCounter.ContainsKey(item.enType))
						dixCounter[item.enType]++;
					else
						dixCounter[item.enType] = 1;
				}
			}

			Inventory xInventory = CAS.LocalPlayer.xInventory;
			foreach (var keyval in dixCounter)
			{
				if (xInventory.GetAmount(keyval.Key) < keyval.Value)
				{
					bSuccessful = false;
					// Stores the shortfall: a layout needing 3 of a type when 1 is owned records
					// 2.
					dixMissingOnes[keyval.Key] = keyval.Value - xInventory.GetAmount(keyval.Key);
				}
			}

			//Load default house as a fallback, because we're missing stoof:
			if (!bSuccessful)
			{
				CAS.AddChatMessage("You no longer own all the furniture in that house! You're missing:");
				foreach (var keyval in dixMissingOnes)
				{
					CAS.AddChatMessage(keyval.Key.ToString() + ": " + keyval.Value);
				}

				// The fallback layout is counted again, so the removal below takes what is
				// actually placed.
				xParentHouse.LoadHouseFromStream(strDefaultHouse);
				
				//Make dictionary of the object types and the counts
				dixCounter.Clear();
				foreach (House house in xParentHouse.lxSubHouses)
				{
					foreach (HousingItem item in house.dixLoadedHousingItems.Values)
					{
						if (dixCounter.ContainsKey(item.enType))
							dixCounter[item.enType]++;
						else
							dixCounter[item.enType] = 1;
					}
				}
			}

			iLightLevel = xActiveHouse.iDarknessSetting;
			UpdateDarknessAll();
			
			if (byConfigID != 0)
			{
				//Take the items away from the player
				foreach (var keyval in dixCounter)
				{
					// Removes the placed items from the inventory, which matches the refunds done
					// when clearing.
					xInventory.RemoveItem(keyval.Key, keyval.Value);
				}

				//Calculate amount of lumber
				int iAfter = CalculateFullHouseValue();
				// A positive result means the new house is worth less, so the difference is paid
				// back as lumber. A negative result takes lumber. Example: before 50, after 70
				// takes 20 lumber.
				int iResult = iBefore - iAfter;

				//Give or take lumber
				if (iResult > 0)
					CAS.LocalPlayer.xInventory.AddItem(ItemCodex.ItemTypes._KeyItem_Lumber, iResult);
				else
					CAS.LocalPlayer.xInventory.RemoveItem(ItemCodex.ItemTypes._KeyItem_Lumber, -iResult);

				iLightLevel = xParentHouse.iDarknessSetting;

				//Change mouse position as the mouse doesn't move when you load a house
				v2GridPosition = Vector2.Zero;
				// Resets both cursors to the origin so stale positions are not used against the
				// new layout.
				v2WallPosition = Vector2.Zero;
			}

			ReSortEverything();
			RefreshColliders();
		}

		/// <summary>
		/// Shows another player's active house without touching the local inventory: no refunds are
		/// checked and no items or lumber are exchanged.
		/// </summary>
		public void LoadHouseOfPlayer(PlayerView xView)
		{
			MemoryStream strHouseOfPlayer = Program.game.xGameSessionData.GetActiveHouseConfig(xView);

			if (strHouseOfPlayer == null)
				return;

			foreach (House xCurrHouse in xParentHouse.lxSubHouses)
				Program.game.xRenderMaster.lxLocalDarknessAreas.Remove(xCurrHouse.xLocalDarknessControls);

			ResetHouse();

			// The static loading flag is set only while the stream is read and reset right after,
			// so only this load runs with it set.
			House.InInitLoading = true;
			xParentHouse.LoadHouseFromStream(strHouseOfPlayer);
			xParentHouse.xOwningPlayer = xView;
			House.InInitLoading = false;

			ReSortEverything();
			RefreshColliders();

			//Initialize house states if those cause Entity registration
			foreach (House house in xParentHouse.lxSubHouses)
			{
				// Each item's GUI-exit callback runs once after colliders exist, so items that
				// register entities on that callback set up their state.
				foreach (HousingItem item in house.dixLoadedHousingItems.Values)
				{
					if (item.delOnGUIExited != null)
						item.delOnGUIExited();
				}
			}

			iLightLevel = xActiveHouse.iDarknessSetting;
			UpdateDarknessAll();
		}

		
		/// <summary>
		/// Replaces the placement ghost with a fresh instance of the given type, or removes it when
		/// the type is Null.
		/// </summary>
		private void SetItem(ItemCodex.ItemTypes type)
		{
			// The old ghost is removed first, so at most one ghost exists at a time.
			if (xPlacementGhost != null)
				xPlacementGhost.OnSuccessfulRemove(false);

			if (type == ItemCodex.ItemTypes.Null)
			{
				xPlacementGhost = null;
				return;
			}
			
			// The grid position is clamped to zero or more before the ghost gets its start cell.
			if (v2GridPosition.X < 0)
				v2GridPosition.X = 0;
			if (v2GridPosition.Y < 0)
				v2GridPosition.Y = 0;
			
			xPlacementGhost = HousingItemCodex.GetBasicInstance(type);

			xPlacementGhost.SetBasicInfo(xActiveHouse, new Point((int)v2GridPosition.X, (int)v2GridPosition.Y));
			xPlacementGhost.Create(false);

			if (xPlacementGhost.enItemCategory == HousingItem.Category.WallDecoration)
			{
				xPlacementGhost.bIsOnWall = true;
				xPlacementGhost.pOwnerCell = Utility.Vector2ToPoint(v2WallPosition);
			}

			if (enMenuLevel == MenuLevel.ContentSelection)
				xPlacementGhost.xRenderComponent.cColor = Color.White * 0.6f;
			

			//Set X and Y
			if (xPlacementGhost.enItemCategory != HousingItem.Category.WallDecoration)
			{
				// Pulls the position back so the footprint ends inside the house. Example: width
				// 16, item width 2, X 15 → 15 + 2 ≥ 16, so X becomes 14.
				if (v2GridPosition.X + xPlacementGhost.iItemWidth >= xActiveHouse.byHouseWidth)
					v2GridPosition.X = xActiveHouse.byHouseWidth - xPlacementGhost.iItemWidth;

				if (v2GridPosition.Y + xPlacementGhost.iItemHeight >= xActiveHouse.byHouseHeight)
					v2GridPosition.Y = xActiveHouse.byHouseHeight - xPlacementGhost.iItemHeight;
			}
			else
			{
				if (v2WallPosition.X + xPlacementGhost.iItemWidth >= xActiveHouse.byHouseWallWidth)
					v2WallPosition.X = xActiveHouse.byHouseWallWidth - xPlacementGhost.iItemWidth;
				
				// Checked after the right-edge clamp, so an item wider than the wall ends at 0,
				// not at a negative X.
				if (v2WallPosition.X < 0)
					v2WallPosition.X = 0;
				
				if (v2WallPosition.Y + xPlacementGhost.iItemHeight >= xActiveHouse.byHouseWallHeight)
					v2WallPosition.Y = xActiveHouse.byHouseWallHeight - xPlacementGhost.iItemHeight;

				xPlacementGhost.xRenderComponent.fVirtualHeight = xPlacementGhost.fOffsetVirtualHeight;
				// Virtual height grows for decorations nearer the wall top. Example: wall height
				// 4, Y 1, cell height 16: 3 × 16.1 + 6 = 54.3 added to the item's base offset.
				xPlacementGhost.xRenderComponent.fVirtualHeight += (xActiveHouse.byHouseWallHeight - v2WallPosition.Y) * (xActiveHouse.v2WallCellSize.Y + 0.1f) + 6;

				// Skins get the same height so they sort together with the base sprite.
				foreach (RenderComponent rcComp in xPlacementGhost.dsxFurnitureSkins.Values)
					rcComp.fVirtualHeight = xPlacementGhost.xRenderComponent.fVirtualHeight;
			}

			if(xPlacementGhost.enItemCategory != HousingItem.Category.Carpet)
				SetHandIndicator_SingleItem(xPlacementGhost);

			//Regular updates
			UpdatePosition();

			if (xPlacementGhost.xRenderComponent is AnimatedRenderComponent)
			{
				//Tweak new direction because directions are unnamed ffs
				xPlacementGhost.byRotation = xPlacementGhost.xRenderComponent.AsAnimated().GetCurrentAnimation().byAnimationDirection;

				foreach (AnimatedRenderComponent rcComp in xPlacementGhost.dsxFurnitureSkins.Values)
					rcComp.SwitchAnimation(xPlacementGhost.xRenderComponent.AsAnimated().iActiveAnimation);
			}
		}
	}
}
