/*
 * Blocks each exit of the current roguelike room that has a neighbouring room, using an invisible
 * box collider plus a row or column of animated sprites, in one of six hard-coded layouts chosen
 * by a variant number. The method first settles which gate helper receives everything: the one the
 * caller passes, an OpenGatesAtEnemyClear the entity master already holds, or a new one registered
 * there. It then picks a layout by variant range and tests the room's neighbours in turn, handing
 * a collider and its sprites to the helper for each neighbour that exists. The session data it
 * reads is xGameSessionData.xRogueLikeSession: the current room for the neighbour tests and the
 * current region for the sprite look. Coordinates are literal pixel values in each branch, with no
 * shared table, so moving a barrier means editing every value for that direction in that layout.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


using Lidgren.Network;

namespace SoG
{
	public partial class Game1 : Game
	{
		/// <summary>
		/// Places a collider and a row of animated barrier effects on each exit of the current room
		/// that leads somewhere, that is, each direction whose neighbour is non-null. The placement
		/// depends on the layout variant. Callers rely on the helper that receives these to remove
		/// them when the gates open.
		/// </summary>
		public void _RogueLike_CreateMtBloomBlockades(int iVariant, Bagmen.OpenGatesAtRoomClear xBagToUse = null)
		{
			// These are read through xRogueLikeSession with no null checks, so this must only be
			// called while a roguelike session with a current room is active.
			RogueLikeMode.Room xCurrentRoom = xGameSessionData.xRogueLikeSession.xCurrentRoom;
			RogueLikeMode.Floor xCurrentFloor = xGameSessionData.xRogueLikeSession.xCurrentFloor;

			// A helper passed by the caller is used as is, with no lookup and no registration.
			// Only when none is given is an existing OpenGatesAtEnemyClear reused, or a new one
			// created. Either way, every collider and effect below goes to that single helper, so
			// repeated calls add to the same gate set rather than starting a new one.
			Bagmen.OpenGatesAtRoomClear xBag = xBagToUse;
			// Null here means the caller gave no helper; since the parameter defaults to null, a
			// call that passes only the variant always takes this path.
			if (xBag == null)
			{
				// An existing helper is reused so that a second call in the same room does not
				// register a second one. With two helpers, each would hold its own share of the
				// barriers.
				Bagmen.OpenGatesAtEnemyClear xBagClear = _EntityMaster_GetBagmanOfType<Bagmen.OpenGatesAtEnemyClear>();
				// The OpenGatesAtEnemyClear found is assigned to the OpenGatesAtRoomClear variable
				// and used through that type from here on; if the lookup returned null, xBag stays
				// null until the next step replaces it.
				xBag = xBagClear;
				// Only a null result creates a helper; a helper that is found is reused even if it
				// already holds barriers from an earlier call, and the new ones are added
				// alongside them.
				if (xBagClear == null)
				{
					// The new helper is an OpenGatesAtEnemyClear even though the parameter type is
					// OpenGatesAtRoomClear, so a call without a helper always ends up with that
					// kind, found or created.
					xBag = new Bagmen.OpenGatesAtEnemyClear();
					// The new helper is registered before any barrier is added to it. The second
					// argument is passed straight to the entity master.
					_EntityMaster_AddBagman(xBag, 2);
				}
			}

			// Variant ranges are checked in ascending order, so each branch covers every value
			// above the previous bound: 0 and any negative value use this layout, 2–3 the next,
			// 4–6, 7–8 and 9–11 the ones after. Values from 12 to 99, and above 100, match no
			// branch, so no barrier is placed and the helper gets nothing for this call.
			if (iVariant <= 1)
			{
				// The checks depend only on whether a neighbour exists. An exit with no
				// neighbouring room gets no collider and no effect.
				if (xCurrentRoom.xNorth != null)
				{
					// The collider is what actually blocks movement; the effects added after it
					// are only visual. Moving the collider without moving its effects leaves the
					// two out of line.
					xBag.AddCollider(new BoxCollider(new Rectangle(300, 83, 38, 24)));

					// Each effect is registered with the effect master first, and the returned
					// instance is cast back and stored in the helper. The cast uses "as", so if
					// the effect master returned a different type, a null would be stored.
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(312f, 121f - 14f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					// The three north sprites sit 8 px apart at x 312, 320 and 328, all at y 107
					// (121 − 14), which is the collider's bottom edge: 83 + 24 = 107.
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(320f, 121f - 14f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					// Every sprite asks GetBlockadeEffect for the session's current region, so the
					// region at call time picks the look of all the sprites; the positions do not
					// depend on it.
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(328f, 121f - 14f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
				}

				// Each direction is tested on its own, so in this layout a room with neighbours on
				// all four sides gets four colliders and 3 + 8 + 8 + 8 = 27 sprites.
				if (xCurrentRoom.xEast != null)
				{
					// The east collider spans x 542 to 582 and y 173 to 264. The eight sprites
					// below run from y 192 to 234 in steps of 6, so they cover the upper part of
					// the opening.
					xBag.AddCollider(new BoxCollider(new Rectangle(542, 173, 40, 91)));

					// The first and last sprites in each vertical column sit 2 px further out than
					// the middle six. The same pattern is repeated for every east and west column
					// in this method.
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(547f, 178f + 14f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					// Each following row adds 6 to y: 198 here, then 204, 210, 216, 222 and 228,
					// with the last outer sprite at 234.
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(545f, 178f + 14f + 6f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(545f, 178f + 14f + 12f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(545f, 178f + 14f + 18f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					// The outer sprites sit 5 px and the middle ones 3 px right of the collider's
					// left edge at 542, so the whole column stays inside the 40 px width.
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(545f, 178f + 14f + 24f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(545f, 178f + 14f + 30f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(545f, 178f + 14f + 36f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					// The last sprite at y 234 is 30 px above the collider's bottom edge at 264
					// (173 + 91), and that lower span blocks movement with no sprite drawn over
					// it.
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(547f, 178f + 14f + 42f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
				}

				// South is tested after north and east, so when several exits exist the helper
				// receives their colliders and sprites in the order north, east, south, west.
				if (xCurrentRoom.xSouth != null)
				{
					// The south collider is 108 wide, from x 275 to 383. Its eight sprites run
					// from x 295 to 344 in steps of 7; the two end sprites sit 2 px lower than the
					// six between them.
					xBag.AddCollider(new BoxCollider(new Rectangle(275, 322, 108, 34)));

					// The first sprite at x 295 is 20 px in from the collider's left edge at 275,
					// while the last at 344 is 39 px from its right edge at 383, so the row is not
					// centred in the box.
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(295f, 328f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					// The middle row's y 326 is 4 px below the collider's top at 322, so the
					// sprites are drawn inside the 34 px high box.
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(302f, 326f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(309f, 326f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(316f, 326f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(323f, 326f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(330f, 326f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(337f, 326f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					// The last sprite's x 344 equals 295 + 7 × 7, the seventh 7 px step after the
					// first sprite.
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(344f, 328f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
				}

				// A room with no neighbours passes all four tests without adding anything,
				// although the helper may already have been created and registered above.
				if (xCurrentRoom.xWest != null)
				{
					// The west collider spans x 60 to 99 and y 168 to 277; at 109 px it is taller
					// than the 91 px east collider, so the two side openings are blocked over
					// different heights.
					xBag.AddCollider(new BoxCollider(new Rectangle(60, 168, 39, 109)));

					// The west column mirrors the east one. The outer sprites are at x 90 and the
					// middle six at x 92, so the outer pair sits 2 px further out, here to the
					// left.
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(90f, 177f + 15f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					// The middle rows run y 198 to 228 in 6 px steps; since 177 + 15 equals 178 +
					// 14, this column covers the same rows as the east column, 192 to 234.
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(92f, 177f + 15f + 6f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(92f, 177f + 15f + 12f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(92f, 177f + 15f + 18f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(92f, 177f + 15f + 24f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(92f, 177f + 15f + 30f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(92f, 177f + 15f + 36f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					// The last sprite at x 90 is 30 px right of the collider's left edge at 60 and
					// 9 px left of its right edge at 99, so the column lies on the right-hand side
					// of the box.
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(90f, 177f + 15f + 42f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
				}

				// Variant 1 also ends here, because the first test is iVariant <= 1. Each branch
				// returns, so code placed after the if-else chain would run only for the unmatched
				// values, 12 to 99 and above 100.
				return;
			}
			else if (iVariant <= 3)
			{
				// Variants 2 and 3 take this layout. The north row keeps the first layout's three
				// sprite positions, while its collider moves 6 px right, to x 306, and is shorter.
				if (xCurrentRoom.xNorth != null)
				{
					// The north collider here is 18 high, from y 89 to 107, so its bottom still
					// meets the sprite row at 107, as in the first layout.
					xBag.AddCollider(new BoxCollider(new Rectangle(306, 89, 38, 18)));

					// The sprites at x 312 to 328 are now 6 to 22 px from the collider's left edge
					// at 306, closer to its middle than in the first layout.
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(312f, 121f - 14f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(320f, 121f - 14f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(328f, 121f - 14f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
				}

				// The east exit here is the first layout's barrier moved sideways only, so its y
				// range, 173 to 264, is unchanged.
				if (xCurrentRoom.xEast != null)
				{
					// The collider keeps the 40 × 91 size but moves 97 px left, from x 542 to 445.
					xBag.AddCollider(new BoxCollider(new Rectangle(445, 173, 40, 91)));

					// The sprites move by the same 97 px, 547 to 450 for the outer pair and 545 to
					// 448 for the middle six, so each keeps its 5 or 3 px inset from the
					// collider's left edge.
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(450f, 178f + 14f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(448f, 178f + 14f + 6f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(448f, 178f + 14f + 12f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(448f, 178f + 14f + 18f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(448f, 178f + 14f + 24f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(448f, 178f + 14f + 30f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(448f, 178f + 14f + 36f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					// The last sprite's y of 234 matches the first layout, since only x changes
					// for this column.
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(450f, 178f + 14f + 42f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
				}

				if (xCurrentRoom.xSouth != null)
				{
					// The south collider sits 8 px higher than in the first layout, 322 to 314,
					// keeping x 275 and the 108 × 34 size.
					xBag.AddCollider(new BoxCollider(new Rectangle(275, 314, 108, 34)));

					// The sprites rise by the same 8 px: 328 to 320 for the ends and 326 to 318
					// for the middle six.
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(295f, 320f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(302f, 318f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(309f, 318f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(316f, 318f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(323f, 318f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(330f, 318f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(337f, 318f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					// The x positions 295 to 344 are unchanged from the first layout; only y
					// differs.
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(344f, 320f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
				}

				if (xCurrentRoom.xWest != null)
				{
					// The west collider moves 89 px right, from x 60 to 149, keeping y 168 and the
					// 39 × 109 size.
					xBag.AddCollider(new BoxCollider(new Rectangle(149, 168, 39, 109)));

					// The sprite x values move by the same 89 px, 90 to 179 and 92 to 181, which
					// keeps them 30 and 32 px from the collider's left edge.
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(179f, 177f + 15f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(181f, 177f + 15f + 6f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(181f, 177f + 15f + 12f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(181f, 177f + 15f + 18f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(181f, 177f + 15f + 24f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(181f, 177f + 15f + 30f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(181f, 177f + 15f + 36f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(179f, 177f + 15f + 42f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
				}

				// Variants 2 and 3 stop here; 4 fails the test above and goes on to the next
				// layout.
				return;
			}
			else if (iVariant <= 6)
			{
				// Variants 4, 5 and 6 take this layout, which moves the north, east and west
				// barriers 30 px down while the south one moves up.
				if (xCurrentRoom.xNorth != null)
				{
					// This is the second layout's 38 × 18 north collider at x 306, moved from y 89
					// to 119; its bottom edge is now at 119 + 18 = 137.
					xBag.AddCollider(new BoxCollider(new Rectangle(306, 119, 38, 18)));

					// Adding 30 to the row gives y 107 + 30 = 137, so the sprites again meet the
					// collider's bottom edge.
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(312f, 121f - 14f + 30f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(320f, 121f - 14f + 30f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(328f, 121f - 14f + 30f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
				}

				if (xCurrentRoom.xEast != null)
				{
					// This is the first layout's east collider moved 30 px down, y 173 to 203,
					// with x 542 unchanged, so it now reaches y 294.
					xBag.AddCollider(new BoxCollider(new Rectangle(542, 203, 40, 91)));

					// Each sprite's y gains the same + 30, so the column runs y 222 to 264 instead
					// of 192 to 234, following the collider's shift.
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(547f, 178f + 14f + 30f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(545f, 178f + 14f + 6f + 30f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(545f, 178f + 14f + 12f + 30f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(545f, 178f + 14f + 18f + 30f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(545f, 178f + 14f + 24f + 30f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					// Here + 30f + 30f is the row step of 30 plus the 30 px layout shift, giving y
					// 252.
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(545f, 178f + 14f + 30f + 30f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(545f, 178f + 14f + 36f + 30f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(547f, 178f + 14f + 42f + 30f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
				}

				// South is the only side that moves up in this layout, while the other three move
				// down.
				if (xCurrentRoom.xSouth != null)
				{
					// The south collider is raised 37 px from the first layout (322 to 285). The
					// sprites move by the same amount: 328 to 291 and 326 to 289.
					xBag.AddCollider(new BoxCollider(new Rectangle(275, 285, 108, 34)));

					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(295f, 291f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(302f, 289f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(309f, 289f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(316f, 289f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(323f, 289f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(330f, 289f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(337f, 289f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					// The last sprite at x 344, y 291 keeps the first layout's x; only the y
					// values changed.
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(344f, 291f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
				}

				if (xCurrentRoom.xWest != null)
				{
					// This is the first layout's west collider moved 30 px down, y 168 to 198; at
					// 109 high it now reaches y 307.
					xBag.AddCollider(new BoxCollider(new Rectangle(60, 198, 39, 109)));

					// The sprites also add 30, giving y 222 to 264, the same rows as this layout's
					// east column.
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(90f, 177f + 15f + 30f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(92f, 177f + 15f + 6f + 30f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(92f, 177f + 15f + 12f + 30f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(92f, 177f + 15f + 18f + 30f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(92f, 177f + 15f + 24f + 30f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(92f, 177f + 15f + 30f + 30f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(92f, 177f + 15f + 36f + 30f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(90f, 177f + 15f + 42f + 30f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
				}


				// Variants 4 to 6 end here.
				return;
			}
			else if (iVariant <= 8)
			{
				// Variants 7 and 8 take this layout; only the north and side barriers differ from
				// the first one.
				if (xCurrentRoom.xNorth != null)
				{
					// The north collider keeps the first layout's 38 × 24 size at x 300 but moves
					// 21 px up, from y 83 to 62.
					xBag.AddCollider(new BoxCollider(new Rectangle(300, 62, 38, 24)));

					// The sprites rise by the same 21 px to 107 − 21 = 86, which is again the
					// collider's bottom edge: 62 + 24 = 86.
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(312f, 121f - 14f - 21f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(320f, 121f - 14f - 21f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(328f, 121f - 14f - 21f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));

				}

				if (xCurrentRoom.xEast != null)
				{
					// The east collider moves 140 px left of the first layout, x 542 to 402,
					// keeping y 173 and the 40 × 91 size.
					xBag.AddCollider(new BoxCollider(new Rectangle(402, 173, 40, 91)));

					// The outer sprites at 407 and the middle ones at 405 keep the 5 and 3 px
					// insets from the collider's left edge; their y values are the first layout's
					// 192 to 234.
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(407f, 178f + 14f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(405f, 178f + 14f + 6f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(405f, 178f + 14f + 12f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(405f, 178f + 14f + 18f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(405f, 178f + 14f + 24f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(405f, 178f + 14f + 30f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(405f, 178f + 14f + 36f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(407f, 178f + 14f + 42f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
				}


				if (xCurrentRoom.xSouth != null)
				{
					// South here has the same collider and sprite values as the first layout, but
					// they are separate literal values, so editing one layout's south barrier
					// leaves the other unchanged.
					xBag.AddCollider(new BoxCollider(new Rectangle(275, 322, 108, 34)));

					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(295f, 328f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(302f, 326f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(309f, 326f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(316f, 326f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(323f, 326f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(330f, 326f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(337f, 326f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(344f, 328f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
				}

				if (xCurrentRoom.xWest != null)
				{
					// The west collider moves 124 px right of the first layout, x 60 to 184,
					// keeping y 168 and the 39 × 109 size.
					xBag.AddCollider(new BoxCollider(new Rectangle(184, 168, 39, 109)));

					// The sprites move by 124 as well, 90 to 214 and 92 to 216, so they stay 30
					// and 32 px from the collider's left edge, over y 192 to 234.
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(214f, 177f + 15f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(216f, 177f + 15f + 6f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(216f, 177f + 15f + 12f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(216f, 177f + 15f + 18f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(216f, 177f + 15f + 24f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(216f, 177f + 15f + 30f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(216f, 177f + 15f + 36f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(214f, 177f + 15f + 42f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
				}

				// Variants 7 and 8 end here.
				return;
			}
			else if (iVariant <= 11)
			{
				// Variants 9, 10 and 11 take this layout, in which every side gets its own new
				// position rather than a plain shift of an earlier one.
				if (xCurrentRoom.xNorth != null)
				{
					// The north collider is 38 × 24 at x 294, y 86, so its bottom edge is at 110.
					xBag.AddCollider(new BoxCollider(new Rectangle(294, 86, 38, 24)));

					// The row is written as 116 − 6 rather than 121 − 14, which gives y 110, the
					// collider's bottom; the sprites at x 306, 314 and 322 keep the 8 px spacing
					// and sit 12 to 28 px from the collider's left edge.
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(306f, 116f - 6f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(314f, 116f - 6f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(322f, 116f - 6f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
				}

				if (xCurrentRoom.xEast != null)
				{
					// The east collider is 40 × 91 at x 473, y 194, reaching y 285.
					xBag.AddCollider(new BoxCollider(new Rectangle(473, 194, 40, 91)));

					// 183 + 30 puts the first sprite at y 213. The collider starts at y 194, so
					// the sprites begin 19 px below its top edge.
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(478f, 183f + 30f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					// With 30 added to each row, the middle sprites run y 219 to 249 and the last
					// sits at 255, 30 px above the collider's bottom at 285; their x values keep
					// the 5 and 3 px insets from 473.
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(476f, 183f + 6f + 30f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(476f, 183f + 12f + 30f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(476f, 183f + 18f + 30f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(476f, 183f + 24f + 30f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(476f, 183f + 30f + 30f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(476f, 183f + 36f + 30f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(478f, 183f + 42f + 30f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
				}

				if (xCurrentRoom.xSouth != null)
				{
					// The south collider is 1 px right of and 16 px above the first layout's, at x
					// 276, y 306.
					xBag.AddCollider(new BoxCollider(new Rectangle(276, 306, 108, 34)));

					// The sprites shift by the same 1 px and 16 px: x 296 to 345, with y 312 for
					// the ends and 310 for the middle six.
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(296f, 312f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(303f, 310f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(310f, 310f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(317f, 310f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(324f, 310f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(331f, 310f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(338f, 310f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(345f, 312f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
				}

				if (xCurrentRoom.xWest != null)
				{
					// The west collider is 39 × 109 at x 125, y 188, reaching y 297.
					xBag.AddCollider(new BoxCollider(new Rectangle(125, 188, 39, 109)));

					// The west sprites start at y 212, which is 24 px below the collider's top at
					// 188. The east column in this layout starts 19 px below its collider, so the
					// two offsets differ.
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(155f, 212f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					// Sprite x values 155 and 157 sit 30 and 32 px from the collider's left edge
					// at 125, the same insets as in the west columns of the four earlier layouts.
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(157f, 212f + 6f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(157f, 212f + 12f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(157f, 212f + 18f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(157f, 212f + 24f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(157f, 212f + 30f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(157f, 212f + 36f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					// The last sprite at y 254 leaves 43 px of the collider below it, down to 297.
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(155f, 212f + 42f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
				}


				// Variants 9 to 11 end here.
				return;
			}
			else if (iVariant == 100)
			{
				// Only a variant of exactly 100 takes this layout. It has no north test, so this
				// method places nothing on a north exit here, and its y values, 558 and below, lie
				// far below those of the other layouts.
				if (xCurrentRoom.xEast != null)
				{
					// This collider spans x 450 to 524 and y 561 to 678, larger than the 40 × 91
					// east collider used in every other layout.
					xBag.AddCollider(new BoxCollider(new Rectangle(450, 561, 74, 117)));

					// This column has seven sprites, spaced 7 px apart, starting 28 px below the
					// collider's top at 561. The y values therefore run from 589 to 631.
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(450f + 2, 561 + 28f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					// Unlike the earlier columns, the middle sprites sit exactly on the collider's
					// left edge at x 450, with the outer pair 2 px right of it at 452.
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(450f, 561 + 28f + 7f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(450f, 561 + 28f + 14f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(450f, 561 + 28f + 21f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(450f, 561 + 28f + 28f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(450f, 561 + 28f + 35f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					// The offsets 0 to 42 in steps of 7 give seven rows, ending at y 631, which is
					// 47 px above the collider's bottom at 678.
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(452f, 561 + 28f + 42f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
				}

				if (xCurrentRoom.xSouth != null)
				{
					// The south collider spans x 266 to 369 and y 713 to 746.
					xBag.AddCollider(new BoxCollider(new Rectangle(266, 713, 103, 33)));

					// The loop places eight sprites 10 px apart, at x 291, 301, … 361, all at y
					// 715. The collider spans x 266 to 369.
					for (int i = 0; i < 8; ++i)
					{
						// For i = 7 the float sum gives x 361, 8 px inside the collider's right
						// edge. Every sprite shares y 715, 2 px below the collider's top, so
						// unlike the other south rows there are no offset ends.
						xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(291 + 10f * i, 715f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					}
				}

				if (xCurrentRoom.xWest != null)
				{
					// The west collider spans x 151 to 185 and y 558 to 663.
					xBag.AddCollider(new BoxCollider(new Rectangle(151, 558, 34, 105)));

					// This column also has seven sprites spaced 7 px apart, starting at 591, which
					// is 33 px below the collider's top at 558.
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(178f, 586f + 5f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					// The middle five sprites, at x 180, take y 598, 605, 612, 619 and 626 from
					// 586 + step + 5; the outer pair at x 178 sits 2 px left, at y 591 and 633.
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(180f, 586f + 7f + 5f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(180f, 586f + 14f + 5f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(180f, 586f + 21f + 5f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(180f, 586f + 28f + 5f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(180f, 586f + 35f + 5f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
					// At x 178 and y 633, this sprite is 27 px right of the collider's left edge
					// and 30 px above its bottom at 663.
					xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(178f, 586f + 42f + 5f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion))));
				}

				// This is the last return in the chain; past it the method ends with no result, so
				// an unmatched variant is never reported to the caller.
				return;
			}
		}
	}
}
