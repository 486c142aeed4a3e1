/*
 * Builds the colliders and animated effects that block a roguelike room's exits, choosing a layout
 * by the region of the current floor. Pillar Mountains hands off to a rock routine, passing a
 * variant derived from the room seed. EverelmeVost, HalloweenForest and Winterland each add four
 * box colliders outside the room's edge midpoints. They also add a row of animated effects on each
 * side that has a neighbouring room, then set the zoning helper's disallow flag. Effects are
 * registered with the effect master before going into the supplied bag, which also receives the
 * colliders; any other region gets nothing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Steamworks;
using System.Runtime.ConstrainedExecution;
using System.Security;
using System.Resources;
using System.Security.Cryptography;

namespace SoG
{
	public partial class Game1
	{
		/// <summary>
		/// xBag collects the colliders and effects built here. Every position is computed from
		/// xRoomSize's edges (iLeft, iRight, iTop, iBottom) and midpoints (iMidX, iMidY).
		/// </summary>
		public void _RogueLike_CreateBlockades(Bagmen.OpenGatesAtRoomClear xBag, RogueLikeMode.Room.DimensionHolder xRoomSize)
		{
			// The switch reads the region from the current floor, while the effect template
			// lookups below read enCurrentRegion from the session.
			switch (this.xGameSessionData.xRogueLikeSession.xCurrentFloor.enRegion)
			{
				case Level.WorldRegion.PillarMountains:
					// iRandSeed % 4 gives a variant of 0 to 3 for a non-negative seed, so a given
					// room seed always yields the same rock variant.
					this._RogueLike_PillarMountainRocks(this.xGameSessionData.xRogueLikeSession.xCurrentRoom.iRandSeed % 4, xBag);
					break;

				case Level.WorldRegion.EverelmeVost:
					// Each box sits flush outside one wall, centred on its midpoint: 100 by 50 on
					// north and south, 50 by 100 on east and west. For example, with iMidX 200 and
					// iTop 100 the north box covers x 150 to 250 and y 50 to 100. All four are
					// added whether or not a neighbour exists on that side.
					xBag.AddCollider(new BoxCollider(new Rectangle(xRoomSize.iMidX - 50, xRoomSize.iTop - 50, 100, 50)));
					xBag.AddCollider(new BoxCollider(new Rectangle(xRoomSize.iMidX - 50, xRoomSize.iBottom, 100, 50)));
					xBag.AddCollider(new BoxCollider(new Rectangle(xRoomSize.iLeft - 50, xRoomSize.iMidY - 50, 50, 100)));
					xBag.AddCollider(new BoxCollider(new Rectangle(xRoomSize.iRight, xRoomSize.iMidY - 50, 50, 100)));
					if (this.xGameSessionData.xRogueLikeSession.xCurrentRoom.xNorth != null)
					{
						// Six effects 15 apart give x offsets of -45, -30, -15, 0, 15 and 30 from
						// iMidX.
						for (int i = 0; i < 6; i++)
						{
							// The template is fetched again for every effect rather than once per
							// row.
							SortedAnimated.SortedAnimatedEffects xTemplate = RogueLikeMode.GetBlockadeEffect(this.xGameSessionData.xRogueLikeSession.enCurrentRegion);
							// The jitter comes from randomInVisual rather than the room seed, so
							// these positions do not follow iRandSeed. Next(10) returns 0 to 9,
							// which puts y between iTop - 10 and iTop - 1. The value returned by
							// _EffectMaster_AddEffect is what the bag stores.
							xBag.AddBlockadeEffect(this._EffectMaster_AddEffect(new SortedAnimated(new Vector2(xRoomSize.iMidX - 45 + 15 * i, xRoomSize.iTop - 10 + this.randomInVisual.Next(10)), xTemplate, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
						}
					}
					if (this.xGameSessionData.xRogueLikeSession.xCurrentRoom.xSouth != null)
					{
						for (int j = 0; j < 6; j++)
						{
							SortedAnimated.SortedAnimatedEffects xTemplate2 = RogueLikeMode.GetBlockadeEffect(this.xGameSessionData.xRogueLikeSession.enCurrentRegion);
							// The south row uses the same x offsets as the north row, with y
							// jittered between iBottom + 17 and iBottom + 26.
							xBag.AddBlockadeEffect(this._EffectMaster_AddEffect(new SortedAnimated(new Vector2(xRoomSize.iMidX - 45 + 15 * j, xRoomSize.iBottom + 17 + this.randomInVisual.Next(10)), xTemplate2, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
						}
					}
					if (this.xGameSessionData.xRogueLikeSession.xCurrentRoom.xEast != null)
					{
						// Five effects 10 apart cover y offsets of -20 to +20 from iMidY.
						for (int k = 0; k < 5; k++)
						{
							SortedAnimated.SortedAnimatedEffects xTemplate3 = RogueLikeMode.GetBlockadeEffect(this.xGameSessionData.xRogueLikeSession.enCurrentRegion);
							// x is jittered between iRight + 5 and iRight + 14, a 10-unit band
							// just outside the east wall.
							xBag.AddBlockadeEffect(this._EffectMaster_AddEffect(new SortedAnimated(new Vector2(xRoomSize.iRight + 5 + this.randomInVisual.Next(10), xRoomSize.iMidY - 20 + 10 * k), xTemplate3, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
						}
					}
					if (this.xGameSessionData.xRogueLikeSession.xCurrentRoom.xWest != null)
					{
						for (int l = 0; l < 5; l++)
						{
							SortedAnimated.SortedAnimatedEffects xTemplate4 = RogueLikeMode.GetBlockadeEffect(this.xGameSessionData.xRogueLikeSession.enCurrentRegion);
							// x is jittered between iLeft - 15 and iLeft - 6, mirroring the east
							// band on the west side.
							xBag.AddBlockadeEffect(this._EffectMaster_AddEffect(new SortedAnimated(new Vector2(xRoomSize.iLeft - 15 + this.randomInVisual.Next(10), xRoomSize.iMidY - 20 + 10 * l), xTemplate4, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
						}
					}
					// The three region branches with this layout set the flag after their
					// blockades are placed. The Pillar Mountains branch leaves it unchanged.
					this.xLevelMaster.xZoningHelper.bDisallowZoning = true;
					break;
				// Same layout as EverelmeVost. Only the blockade effect template changes, through
				// the region lookup.
				case Level.WorldRegion.HalloweenForest:
					xBag.AddCollider(new BoxCollider(new Rectangle(xRoomSize.iMidX - 50, xRoomSize.iTop - 50, 100, 50)));
					xBag.AddCollider(new BoxCollider(new Rectangle(xRoomSize.iMidX - 50, xRoomSize.iBottom, 100, 50)));
					xBag.AddCollider(new BoxCollider(new Rectangle(xRoomSize.iLeft - 50, xRoomSize.iMidY - 50, 50, 100)));
					xBag.AddCollider(new BoxCollider(new Rectangle(xRoomSize.iRight, xRoomSize.iMidY - 50, 50, 100)));
					if (this.xGameSessionData.xRogueLikeSession.xCurrentRoom.xNorth != null)
					{
						for (int m = 0; m < 6; m++)
						{
							SortedAnimated.SortedAnimatedEffects xTemplate5 = RogueLikeMode.GetBlockadeEffect(this.xGameSessionData.xRogueLikeSession.enCurrentRegion);
							xBag.AddBlockadeEffect(this._EffectMaster_AddEffect(new SortedAnimated(new Vector2(xRoomSize.iMidX - 45 + 15 * m, xRoomSize.iTop - 10 + this.randomInVisual.Next(10)), xTemplate5, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
						}
					}
					if (this.xGameSessionData.xRogueLikeSession.xCurrentRoom.xSouth != null)
					{
						for (int n = 0; n < 6; n++)
						{
							SortedAnimated.SortedAnimatedEffects xTemplate6 = RogueLikeMode.GetBlockadeEffect(this.xGameSessionData.xRogueLikeSession.enCurrentRegion);
							xBag.AddBlockadeEffect(this._EffectMaster_AddEffect(new SortedAnimated(new Vector2(xRoomSize.iMidX - 45 + 15 * n, xRoomSize.iBottom + 17 + this.randomInVisual.Next(10)), xTemplate6, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
						}
					}
					if (this.xGameSessionData.xRogueLikeSession.xCurrentRoom.xEast != null)
					{
						for (int iBlockade = 0; iBlockade < 5; iBlockade++)
						{
							SortedAnimated.SortedAnimatedEffects xTemplate7 = RogueLikeMode.GetBlockadeEffect(this.xGameSessionData.xRogueLikeSession.enCurrentRegion);
							xBag.AddBlockadeEffect(this._EffectMaster_AddEffect(new SortedAnimated(new Vector2(xRoomSize.iRight + 5 + this.randomInVisual.Next(10), xRoomSize.iMidY - 20 + 10 * iBlockade), xTemplate7, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
						}
					}
					if (this.xGameSessionData.xRogueLikeSession.xCurrentRoom.xWest != null)
					{
						for (int iBlockade = 0; iBlockade < 5; iBlockade++)
						{
							SortedAnimated.SortedAnimatedEffects xTemplate8 = RogueLikeMode.GetBlockadeEffect(this.xGameSessionData.xRogueLikeSession.enCurrentRegion);
							xBag.AddBlockadeEffect(this._EffectMaster_AddEffect(new SortedAnimated(new Vector2(xRoomSize.iLeft - 15 + this.randomInVisual.Next(10), xRoomSize.iMidY - 20 + 10 * iBlockade), xTemplate8, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
						}
					}
					this.xLevelMaster.xZoningHelper.bDisallowZoning = true;
					break;
				// Winterland repeats the same colliders and rows, except that its south row sits
				// 10 units higher.
				case Level.WorldRegion.Winterland:
					xBag.AddCollider(new BoxCollider(new Rectangle(xRoomSize.iMidX - 50, xRoomSize.iTop - 50, 100, 50)));
					xBag.AddCollider(new BoxCollider(new Rectangle(xRoomSize.iMidX - 50, xRoomSize.iBottom, 100, 50)));
					xBag.AddCollider(new BoxCollider(new Rectangle(xRoomSize.iLeft - 50, xRoomSize.iMidY - 50, 50, 100)));
					xBag.AddCollider(new BoxCollider(new Rectangle(xRoomSize.iRight, xRoomSize.iMidY - 50, 50, 100)));
					if (this.xGameSessionData.xRogueLikeSession.xCurrentRoom.xNorth != null)
					{
						for (int iBlockade = 0; iBlockade < 6; iBlockade++)
						{
							SortedAnimated.SortedAnimatedEffects xTemplate9 = RogueLikeMode.GetBlockadeEffect(this.xGameSessionData.xRogueLikeSession.enCurrentRegion);
							xBag.AddBlockadeEffect(this._EffectMaster_AddEffect(new SortedAnimated(new Vector2(xRoomSize.iMidX - 45 + 15 * iBlockade, xRoomSize.iTop - 10 + this.randomInVisual.Next(10)), xTemplate9, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
						}
					}
					if (this.xGameSessionData.xRogueLikeSession.xCurrentRoom.xSouth != null)
					{
						for (int iBlockade = 0; iBlockade < 6; iBlockade++)
						{
							SortedAnimated.SortedAnimatedEffects xTemplate10 = RogueLikeMode.GetBlockadeEffect(this.xGameSessionData.xRogueLikeSession.enCurrentRegion);
							// The offset here is +7 where the other regions use +17, so y falls
							// between iBottom + 7 and iBottom + 16.
							xBag.AddBlockadeEffect(this._EffectMaster_AddEffect(new SortedAnimated(new Vector2(xRoomSize.iMidX - 45 + 15 * iBlockade, xRoomSize.iBottom + 7 + this.randomInVisual.Next(10)), xTemplate10, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
						}
					}
					if (this.xGameSessionData.xRogueLikeSession.xCurrentRoom.xEast != null)
					{
						for (int iBlockade = 0; iBlockade < 5; iBlockade++)
						{
							SortedAnimated.SortedAnimatedEffects xTemplate11 = RogueLikeMode.GetBlockadeEffect(this.xGameSessionData.xRogueLikeSession.enCurrentRegion);
							xBag.AddBlockadeEffect(this._EffectMaster_AddEffect(new SortedAnimated(new Vector2(xRoomSize.iRight + 5 + this.randomInVisual.Next(10), xRoomSize.iMidY - 20 + 10 * iBlockade), xTemplate11, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
						}
					}
					if (this.xGameSessionData.xRogueLikeSession.xCurrentRoom.xWest != null)
					{
						for (int iBlockade = 0; iBlockade < 5; iBlockade++)
						{
							SortedAnimated.SortedAnimatedEffects xTemplate12 = RogueLikeMode.GetBlockadeEffect(this.xGameSessionData.xRogueLikeSession.enCurrentRegion);
							xBag.AddBlockadeEffect(this._EffectMaster_AddEffect(new SortedAnimated(new Vector2(xRoomSize.iLeft - 15 + this.randomInVisual.Next(10), xRoomSize.iMidY - 20 + 10 * iBlockade), xTemplate12, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
						}
					}
					this.xLevelMaster.xZoningHelper.bDisallowZoning = true;
					break;
				// Regions without a case return without adding colliders or effects and without
				// touching the zoning flag.
				default:
					return;
			}
		}
	}
}
