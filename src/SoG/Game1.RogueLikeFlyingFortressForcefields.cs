/*
 * Builds the door barriers for the current rogue-like room by handing them to a gates bagman. For
 * each side the room links to, it either adds one BoxCollider and a row of SortedAnimated blockade
 * effects, or, in layouts 5 to 7, passes an anchor point and a side index with the same bagman to
 * _RogueLike_FlyingFortressForcefields_SpawnForcefields. The bagman is resolved first, from the
 * argument or from key 0 of the entity master's bagman dictionary, and every later step appends to
 * it, so it has to exist before any barrier is made. The coordinate table is chosen in three
 * steps: boss encounter first, then the RoomVarianceA flag, then iVariant. Each effect is created
 * through _EffectMaster_AddEffect before the bagman receives it, and nothing here checks for
 * barriers already added, so each call appends a full new set.
 */
using System.Linq;
using Color = Microsoft.Xna.Framework.Color;
using Point = Microsoft.Xna.Framework.Point;
using Rectangle = Microsoft.Xna.Framework.Rectangle;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace SoG
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        #region Rogue Mode
        
        /// <summary>
        /// A helper method that places the forcefield traps in Aeon's Bastion.
        /// </summary>
        /// <param name="iVariant">In a room without RoomVarianceA, a number from 5 to 7 spawns a set of forcefields instead of blockades.</param>
        public void _RogueLike_FlyingFortressForcefields(int iVariant, Bagmen.OpenGatesAtRoomClear xBagToUse = null)
        {
            //Get a reference to the current room.
            RogueLikeMode.Room xCurrentRoom = xGameSessionData.xRogueLikeSession.xCurrentRoom;

            //If we don't have a ref to the Bagman, create one.
            Bagmen.OpenGatesAtRoomClear xBagRef;
            // A caller-supplied bagman takes priority, so its colliders and effects are appended
            // to whatever it already holds rather than to the bagman stored under key 0.
            if (xBagToUse != null)
            {
                // Nothing in this branch registers the supplied bagman with the entity master,
                // unlike the key-0 branch below. The key-0 lookup is skipped entirely, even when
                // key 0 already holds a bagman, so that one receives nothing from this call.
                xBagRef = xBagToUse;
            }
            else if (xEntityMaster.dbyxBagmen.ContainsKey(0) == false)
            {
                // Key 0 is empty, so an enemy-clear bagman is created and registered under key 0.
                // It can sit in an OpenGatesAtRoomClear variable, so it is a subtype of that
                // class. Later calls in the same room then find it under key 0 and add to it.
                xBagRef = new Bagmen.OpenGatesAtEnemyClear();
                // The bagman is registered before any collider or effect is added, so it is
                // already under key 0 while the barriers below are appended. A second call for the
                // same room then takes the lookup branch and appends to this same object instead
                // of creating another.
                _EntityMaster_AddBagman(xBagRef, 0);
            }
            else
            {
                // Reuses the bagman already registered under key 0, so blockades from repeated
                // calls collect on one object.
                xBagRef = xEntityMaster.dbyxBagmen[0] as Bagmen.OpenGatesAtRoomClear;
            }

#region Normal Rooms
            // Only rooms without a boss encounter pick a layout by iVariant. Boss encounter rooms
            // ignore iVariant and the exits the room links to.
            if (xCurrentRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.None)
            {
                // Rooms without RoomVarianceA accept variants 0 to 7. Any other value, including a
                // negative one, places nothing, but the bagman is still created or fetched above.
                if (!xCurrentRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceA))
                {
                    // In every variant, an exit is blocked only when the room links to a neighbour
                    // on that side. An unlinked side has no opening to seal, so it gets neither a
                    // collider nor an effect.
                    if (iVariant == 0)
                    {
                        // Each sealed side gets one BoxCollider that blocks movement and several
                        // SortedAnimated effects that draw the barrier. The effect positions
                        // follow the shape of the doorway in this layout and sit roughly inside or
                        // along the collider.
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xNorth != null)
                        {
                            // The north collider covers X 292 to 350 and Y 109 to 132. Its four
                            // sprites run from X 306 to 336 in steps of 10, leaving 14 pixels on
                            // each side, so the sprite row and the collider share the centre X
                            // 321. The two middle sprites sit at Y 126, 2 pixels lower than the
                            // ends. In every barrier in this method, the middle sprites sit a few
                            // pixels nearer the room's interior than the end sprites.
                            xBagRef.AddCollider(new BoxCollider(new Rectangle(292, 109, 58, 23)));
                            // The effect sprite comes from the session's current region, so the
                            // same coordinates show a different barrier art per region. The result
                            // of _EffectMaster_AddEffect is cast with "as", and the bagman
                            // receives whatever that cast yields.
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(306, 124), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            // Each effect line calls GetBlockadeEffect again with the same
                            // enCurrentRegion, so the region is read once per sprite, not once per
                            // door.
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(316, 126), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            // Third north sprite, at the same Y 126 as the second. The two middle
                            // sprites form the low point of the shallow arc.
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(326, 126), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            // The last north sprite at X 336 mirrors the first at 306 around X
                            // 321, the collider's centre.
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(336, 124), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                        }
                        // East and west barriers stand vertically, four sprites stacked in Y. The
                        // middle two are offset inward by 5 pixels in X, which bows the line
                        // toward the room.
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xEast != null)
                        {
                            // The east collider spans X 481 to 519 and Y 166 to 248. The four
                            // sprites use only Y 184 to 215 of that, so the collider reaches 33
                            // pixels below the visible line.
                            xBagRef.AddCollider(new BoxCollider(new Rectangle(481, 166, 38, 82)));
                            // First east sprite, at the outer X 488. The sprites step down the
                            // door at intervals of 10, 11 and 10 pixels.
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(488, 184), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            // X 483 lies 2 pixels inside the collider's left edge at 481, the side
                            // that faces the room.
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(483, 194), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            // Third east sprite, 11 pixels below the second and at the same inner
                            // X 483.
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(483, 205), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            // The closing sprite returns to X 488, matching the first, so the row
                            // is symmetric about Y 199.5 ((184 + 215) / 2).
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(488, 215), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                        }
                        // The south doorway in this layout is wider, so it takes five sprites
                        // about 12 to 13 pixels apart, spanning X 297 to 347, inside a
                        // 99-pixel-wide collider that starts at 275.
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xSouth != null)
                        {
                            // The south collider spans X 275 to 374 and Y 312 to 362, so it
                            // extends more than 40 pixels below the sprite row at Y 316 to 320.
                            // The sprites' centre X is 322, against the collider's 324.5.
                            xBagRef.AddCollider(new BoxCollider(new Rectangle(275, 312, 99, 50)));
                            // Leftmost south sprite, 22 pixels right of the collider's left edge
                            // at 275.
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(297, 319), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            // Second south sprite, 12 pixels right of the first and 2 pixels
                            // higher.
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(309, 317), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            // The middle south sprite at Y 316 is the highest of the five, so it
                            // sits furthest into the room.
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(322, 316), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(335, 317), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            // Rightmost sprite at X 347 and Y 320, 27 pixels short of the
                            // collider's right edge at 374, so the row sits slightly left of the
                            // collider's middle.
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(347, 320), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                        }
                        // The west collider begins at X 124 and is 38 wide, reaching X 162. That
                        // is where the middle sprites sit, while the outer two sit at X 157.
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xWest != null)
                        {
                            // The west collider starts at Y 157, 9 pixels higher than the east one
                            // at 166. Even so, the west sprites (Y 184 to 216) line up with the
                            // east sprites (Y 184 to 215). The sprite rows nearly mirror each
                            // other, but the colliders do not.
                            xBagRef.AddCollider(new BoxCollider(new Rectangle(124, 157, 38, 82)));
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(157, 184), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            // X 162 equals the collider's right edge (124 + 38), so the middle
                            // sprites are drawn right on the boundary that faces the room.
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(162, 194), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(162, 206), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            // The Y steps here are 10, 12 and 10, against 10, 11 and 10 on the
                            // east side.
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(157, 216), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                        }
                    }

                    else if (iVariant == 1)
                    {
                        // Variant 1 uses different doorway geometry. None of the coordinates below
                        // can be shared with variant 0 even though the structure is identical.
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xNorth != null)
                        {
                            // Layout 1's north collider covers X 289 to 351 and Y 109 to 138. It
                            // is 4 pixels wider and 6 pixels taller than layout 0's and takes five
                            // sprites instead of four.
                            xBagRef.AddCollider(new BoxCollider(new Rectangle(289, 109, 62, 29)));
                            // The sprite X positions 295, 308, 322, 335 and 346 centre on about
                            // 320.5, matching the collider's centre of 320.
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(295, 126), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(308, 132), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            // The middle sprite at Y 134 sits 8 pixels below the end sprites at
                            // 126, a deeper arc than layout 0's 2-pixel sag.
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(322, 134), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(335, 132), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            // Last north sprite, 5 pixels inside the collider's right edge at 351.
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(346, 126), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                        }
                        // Like every side check, a null link skips the collider and its sprites
                        // together, so one never appears without the other.
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xEast != null)
                        {
                            // The east collider is 47 by 53, starting at (439, 171). The four
                            // effects at X 445 to 449 and Y 179 to 212 lie within it.
                            xBagRef.AddCollider(new BoxCollider(new Rectangle(439, 171, 47, 53)));
                            // The outer east sprites sit at X 449 and the two middle ones at 445,
                            // 4 pixels nearer the room.
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(449, 179), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(445, 189), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(445, 201), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            // The sprite row spans Y 179 to 212, leaving 8 pixels of collider
                            // above it and 12 below (171 to 224).
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(449, 212), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                        }
                        // The south side of layout 1 takes five sprites, spaced symmetrically like
                        // the north row.
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xSouth != null)
                        {
                            // The south collider covers X 279 to 363 and Y 319 to 369. Its sprites
                            // sit at Y 323 to 327, within its top 8 pixels.
                            xBagRef.AddCollider(new BoxCollider(new Rectangle(279, 319, 84, 50)));
                            // Leftmost south sprite, 15 pixels right of the collider's left edge
                            // at 279.
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(294, 327), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(307, 324), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            // Centre sprite at X 322 and Y 323. The gaps on either side of it are
                            // 15 pixels, wider than the 13 and 12 pixel gaps at the ends.
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(322, 323), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(337, 324), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            // The rightmost sprite at X 349 is 14 pixels left of the collider's
                            // right edge at 363, so the row is nearly centred.
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(349, 327), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                        }
                        // At 35 pixels, this west collider is the narrowest west one among layouts
                        // 0 to 4 without RoomVarianceA.
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xWest != null)
                        {
                            // The west sprites here are listed bottom-to-top (Y 210 down to 179).
                            // Order does not change placement, but it is the order in which they
                            // are added to the bagman.
                            xBagRef.AddCollider(new BoxCollider(new Rectangle(167, 169, 35, 55)));
                            // The sprites at X 191 and 195 lie 7 to 11 pixels inside the
                            // collider's east edge at 202 (167 + 35), the edge that faces the
                            // room.
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(191, 210), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(195, 200), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(195, 189), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            // The topmost west sprite at Y 179 is 10 pixels below the collider's
                            // top at 169. The collider ends at 224, 14 pixels below the lowest
                            // sprite.
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(191, 179), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                        }
                    }

                    else if (iVariant == 2)
                    {
                        // Variant 2's north door is shifted right compared with variants 0 and 1.
                        // The collider spans X 324 to 411, and the five sprites run from X 345 to
                        // 392 along its lower edge at Y 146 to 150.
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xNorth != null)
                        {
                            // The collider's 38-pixel height runs from Y 115 to 153, so the
                            // sprites at Y 146 to 150 sit within its bottom 7 pixels.
                            xBagRef.AddCollider(new BoxCollider(new Rectangle(324, 115, 87, 38)));
                            // The leftmost sprite is 21 pixels inside the collider's left edge.
                            // The five sprites step 12, 12, 12 and 11 pixels.
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(345, 146), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(357, 149), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            // Centre sprite at X 369 and Y 150. The row's centre, 368.5, is 1
                            // pixel right of the collider's 367.5.
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(369, 150), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(381, 149), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            // Rightmost sprite, 19 pixels inside the collider's right edge at 411.
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(392, 146), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                        }
                        // East and west colliders in this variant share the same size, 47 by 52,
                        // and Y 186. They mirror each other around the centre of the room.
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xEast != null)
                        {
                            // The east collider covers X 431 to 478 and Y 186 to 238. The sprites
                            // at X 438 to 441 sit near its left edge, which faces the room.
                            xBagRef.AddCollider(new BoxCollider(new Rectangle(431, 186, 47, 52)));
                            // The sprite Y positions 194, 204, 215 and 226 step 10, 11 and 11, and
                            // the west side uses exactly the same four Y values.
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(441, 194), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(438, 204), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(438, 215), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            // The lowest east sprite at Y 226 is 12 pixels above the collider's
                            // bottom at 238.
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(441, 226), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                        }
                        // The south side of layout 2 takes only four sprites, one fewer than the
                        // south doors of layouts 0, 1, 3 and 4.
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xSouth != null)
                        {
                            // The south collider covers X 286 to 355 and Y 310 to 360. It is 69
                            // pixels wide, against 99 in layout 0.
                            xBagRef.AddCollider(new BoxCollider(new Rectangle(286, 310, 69, 50)));
                            // The sprites at X 301, 315, 328 and 341 step 14, 13 and 13 pixels,
                            // centring on 321 against the collider's 320.5.
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(301, 316), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(315, 314), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(328, 314), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            // Last south sprite, 14 pixels inside the collider's right edge at
                            // 355.
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(341, 316), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                        }
                        // Each west sprite here mirrors an east sprite around X 320.5 to 321, for
                        // example 200 + 441 = 641 and 204 + 438 = 642.
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xWest != null)
                        {
                            // The west collider covers X 164 to 211, so the sprites at X 200 to
                            // 204 lie 7 to 11 pixels inside its edge that faces the room.
                            xBagRef.AddCollider(new BoxCollider(new Rectangle(164, 186, 47, 52)));
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(200, 194), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(204, 204), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(204, 215), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            // The bottom west sprite has the same Y 226 as the bottom east sprite.
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(200, 226), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                        }
                    }

                    else if (iVariant == 3)
                    {
                        // Variant 3's north door sits lower, with the collider at Y 147. The
                        // sprites therefore sit near Y 176 to 178 and not near Y 124 as in variant
                        // 0.
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xNorth != null)
                        {
                            // The north collider covers X 296 to 353 and Y 147 to 179. The sprites
                            // at Y 176 to 178 lie in its last 3 pixels, on the edge that faces the
                            // room.
                            xBagRef.AddCollider(new BoxCollider(new Rectangle(296, 147, 57, 32)));
                            // The four sprites at X 308, 319, 331 and 342 have gaps of 11, 12 and
                            // 11, centring on 325 against the collider's 324.5.
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(308, 176), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(319, 178), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(331, 178), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            // Last north sprite, 11 pixels inside the collider's right edge at
                            // 353.
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(342, 177), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                        }
                        // Layout 3's east door is 14 pixels lower than layout 2's, with its
                        // collider top at Y 200 against 186.
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xEast != null)
                        {
                            // The east collider reaches X 532 (473 + 59), further out than in the
                            // earlier variants, to match this layout's wider east passage.
                            xBagRef.AddCollider(new BoxCollider(new Rectangle(473, 200, 59, 48)));
                            // The east sprites sit at X 479 and 483, 6 to 10 pixels inside the
                            // collider's left edge at 473. Their Y steps are 10, 11 and 10.
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(483, 208), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(479, 218), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(479, 229), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            // The lowest sprite at Y 239 is 9 pixels above the collider's bottom
                            // at 248.
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(483, 239), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                        }
                        // This south door sits higher than in layouts 0 to 2, with its collider
                        // top at Y 291 against 310 to 319.
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xSouth != null)
                        {
                            // The collider covers X 282 to 364 and Y 291 to 341. Its centre X of
                            // 323 matches the centre of the sprite row exactly, and the row's gaps
                            // of 14, 13, 13 and 14 are symmetric.
                            xBagRef.AddCollider(new BoxCollider(new Rectangle(282, 291, 82, 50)));
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(296, 299), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(310, 297), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            // The centre sprite at Y 296 is 3 pixels above the end sprites at 299.
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(323, 296), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(336, 297), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            // The last south sprite is 14 pixels inside the collider's right edge,
                            // the same margin the first sprite has on the left (296 - 282).
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(350, 299), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                        }
                        // The west side of layout 3 has the same top Y of 200 as its east side.
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xWest != null)
                        {
                            // The west collider spans X 118 to 172. The sprites at X 165 to 167
                            // sit on its inner edge.
                            xBagRef.AddCollider(new BoxCollider(new Rectangle(118, 200, 54, 59)));
                            // The sprites step 11 pixels down from Y 207 to 240, within the
                            // collider's Y 200 to 259.
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(165, 207), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(167, 218), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(167, 229), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            // The lowest west sprite at Y 240 is 19 pixels above the collider's
                            // bottom edge, while the east side leaves 9 pixels below its last
                            // sprite.
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(165, 240), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                        }
                    }

                    else if (iVariant == 4)
                    {
                        // Variant 4's north door is left of centre, between X 235 and 281, and
                        // takes only four sprites.
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xNorth != null)
                        {
                            // This north collider covers Y 153 to 177 and is only 24 pixels tall.
                            // The sprites at Y 173 and 174 sit 3 to 4 pixels above its lower edge.
                            xBagRef.AddCollider(new BoxCollider(new Rectangle(235, 153, 46, 24)));
                            // The sprites at X 242, 253, 264 and 275 step exactly 11 pixels,
                            // centring on 258.5 against the collider's 258.
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(242, 173), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(253, 174), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(264, 174), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            // The last north sprite is 6 pixels inside the right edge at 281,
                            // while the first is 7 pixels inside the left edge at 235.
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(275, 173), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                        }
                        // Layout 4's east door is 4 pixels higher than layout 3's, with its
                        // collider top at Y 196 against 200.
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xEast != null)
                        {
                            // The east and west colliders are both 47 by 51 at Y 196 (east from X
                            // 461, west from X 130), so this layout is mirrored left-to-right
                            // apart from the north door.
                            xBagRef.AddCollider(new BoxCollider(new Rectangle(461, 196, 47, 51)));
                            // The east sprites at X 471 and 469 lie 8 to 10 pixels inside the
                            // collider's left edge at 461. They step exactly 11 pixels, from Y 205
                            // to 238.
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(471, 205), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(469, 216), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(469, 227), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            // The lowest east sprite at Y 238 is 9 pixels above the collider's
                            // bottom at 247.
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(471, 238), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                        }
                        // At 60 pixels tall, this collider is the deepest south collider among
                        // layouts 0 to 4 without RoomVarianceA. The others are all 50.
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xSouth != null)
                        {
                            // The collider covers X 276 to 359 and Y 298 to 358. The sprites sit
                            // at Y 303 to 305, within its top 7 pixels.
                            xBagRef.AddCollider(new BoxCollider(new Rectangle(276, 298, 83, 60)));
                            // The sprites at X 290, 304, 319, 334 and 347 step 14, 15, 15 and 13,
                            // centring on 318.5 against the collider's 317.5.
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(290, 305), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(304, 304), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(319, 303), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(334, 304), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            // The rightmost sprite is 12 pixels inside the right edge at 359, and
                            // the first is 14 pixels inside the left edge.
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(347, 305), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                        }
                        // The west sprites mirror the east ones around X 320, since 169 + 471 and
                        // 171 + 469 both give 640.
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xWest != null)
                        {
                            // The west collider covers X 130 to 177. The sprites at X 169 and 171
                            // sit 6 to 8 pixels inside its edge that faces the room.
                            xBagRef.AddCollider(new BoxCollider(new Rectangle(130, 196, 47, 51)));
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(169, 205), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(171, 216), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(171, 228), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            // The Y steps on this side are 11, 12 and 11 (205 to 239), one pixel
                            // longer in the middle than the east side's even steps of 11.
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(169, 239), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                        }
                    }
                    else if (iVariant == 5)
                    {
                        // Each position is the forcefield anchor for that doorway in layout 5. The
                        // same link checks as the blockade variants decide which sides get one.
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xNorth != null)
                            _RogueLike_FlyingFortressForcefields_SpawnForcefields(new Vector2(298, 106), 0, xBagRef);
                        // The second argument is the side index. In layouts 5 to 7, north always
                        // passes 0, east 1, south 2 and west 3. No BoxCollider or blockade effect
                        // is added directly in these layouts; only the spawner receives the
                        // bagman.
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xEast != null)
                            _RogueLike_FlyingFortressForcefields_SpawnForcefields(new Vector2(522, 190), 1, xBagRef);
                        // In every forcefield layout, the north anchor's X is 12 pixels right of
                        // the south one's: 298 against 286 here, 299 against 287 in layout 6, and
                        // 301 against 289 in layout 7.
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xSouth != null)
                            _RogueLike_FlyingFortressForcefields_SpawnForcefields(new Vector2(286, 342), 2, xBagRef);
                        // The east and west anchors share Y 190, so they line up horizontally.
                        // Their X positions, 522 and 111, average 316.5.
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xWest != null)
                            _RogueLike_FlyingFortressForcefields_SpawnForcefields(new Vector2(111, 190), 3, xBagRef);
                    }
                    else if (iVariant == 6)
                    {
                        // Layout 6 is wider than 5. The east and west anchors are at X 577 and 60,
                        // against 522 and 111 in layout 5.
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xNorth != null)
                            _RogueLike_FlyingFortressForcefields_SpawnForcefields(new Vector2(299, 93), 0, xBagRef);
                        // The east and west anchors share Y 189. Their X positions, 577 and 60,
                        // average 318.5.
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xEast != null)
                            _RogueLike_FlyingFortressForcefields_SpawnForcefields(new Vector2(577, 189), 1, xBagRef);
                        // The south anchor at Y 350 is 8 pixels lower than layout 5's 342, and the
                        // north anchor at Y 93 is 13 pixels higher than layout 5's 106.
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xSouth != null)
                            _RogueLike_FlyingFortressForcefields_SpawnForcefields(new Vector2(287, 350), 2, xBagRef);
                        // The west anchor at X 60 is 51 pixels further left than layout 5's 111,
                        // close to the 55-pixel shift of the east anchor from 522 to 577.
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xWest != null)
                            _RogueLike_FlyingFortressForcefields_SpawnForcefields(new Vector2(60, 189), 3, xBagRef);
                    }
                    else if (iVariant == 7)
                    {
                        // Layout 7 is wider still, with east at X 613 and west at X 27. North and
                        // south stay near X 300 and 289.
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xNorth != null)
                            _RogueLike_FlyingFortressForcefields_SpawnForcefields(new Vector2(301, 129), 0, xBagRef);
                        // The east anchor at X 613 and the west anchor at X 27 average 320. Both
                        // sit at Y 207, 17 to 18 pixels lower than in layouts 5 and 6.
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xEast != null)
                            _RogueLike_FlyingFortressForcefields_SpawnForcefields(new Vector2(613, 207), 1, xBagRef);
                        // The south anchor keeps Y 350 as in layout 6, while the north anchor
                        // moves down to Y 129, the lowest north anchor of the three forcefield
                        // layouts.
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xSouth != null)
                            _RogueLike_FlyingFortressForcefields_SpawnForcefields(new Vector2(289, 350), 2, xBagRef);
                        // The west anchor at X 27 is the leftmost position used anywhere in this
                        // method.
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xWest != null)
                            _RogueLike_FlyingFortressForcefields_SpawnForcefields(new Vector2(27, 207), 3, xBagRef);
                    }
                }
                #endregion
                #region Boss Rooms
                else
                {
                    // In rooms with RoomVarianceA, iVariant is reduced modulo 5, so variants 5, 6
                    // and 7 reuse layouts 0, 1 and 2, and only blockades are placed, never
                    // forcefields. The C# % keeps the sign of iVariant, so a negative value stays
                    // negative and matches no branch.
                    iVariant = iVariant % 5;
                    // After the modulo, every non-negative iVariant maps to one of the five
                    // branches below. So, unlike rooms without RoomVarianceA, values of 8 and
                    // above still place barriers; for example, 12 % 5 gives 2. The reassigned
                    // iVariant is not read again after this chain.
                    if (iVariant == 0)
                    {
                        // The north doors in these layouts sit higher (Y 53 to 74) than in rooms
                        // without RoomVarianceA, and take five or six sprites.
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xNorth != null)
                        {
                            // This north collider covers X 340 to 423 and Y 74 to 115. Its six
                            // sprites run from X 355 to 410 in steps of 11, at Y 107 to 110,
                            // within its bottom 8 pixels.
                            xBagRef.AddCollider(new BoxCollider(new Rectangle(340, 74, 83, 41)));
                            // The first sprite is 15 pixels right of the collider's left edge, and
                            // the last, at 410, is 13 pixels left of the right edge at 423.
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(355, 107), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(366, 109), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            // The two middle sprites share Y 110, the lowest point of the row.
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(377, 110), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(388, 110), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(399, 109), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            // This is the sixth and last north sprite; no other door in this
                            // method takes six.
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(410, 107), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                        }

                        // This east door's collider top at Y 158 is 8 pixels above that of layout
                        // 0 without RoomVarianceA, at 166.
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xEast != null)
                        {
                            // The east and west sides of these layouts take three sprites each.
                            // The middle one is offset by 2 pixels in X, toward the outside of the
                            // room.
                            xBagRef.AddCollider(new BoxCollider(new Rectangle(463, 158, 51, 51)));
                            // The collider covers X 463 to 514 and Y 158 to 209. The three sprites
                            // step 12 pixels from Y 173 to 197, 15 pixels below its top and 12
                            // above its bottom.
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(474, 173), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(472, 185), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            // The row is symmetric: both end sprites share X 474 and sit 12 pixels
                            // either side of the middle sprite at Y 185.
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(474, 197), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                        }

                        // This south door uses four sprites for an 84-pixel-wide collider.
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xSouth != null)
                        {
                            // The collider covers X 279 to 363 and Y 287 to 341. The sprites at Y
                            // 292 to 294 lie within its top 7 pixels.
                            xBagRef.AddCollider(new BoxCollider(new Rectangle(279, 287, 84, 54)));
                            // The sprites at X 300, 313, 326 and 340 step 13, 13 and 14, centring
                            // on 320 against the collider's 321.
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(300, 294), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(313, 292), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(326, 292), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            // The last south sprite is 23 pixels inside the collider's right edge,
                            // and the first is 21 pixels inside the left.
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(340, 294), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                        }

                        // At 63 pixels, this west collider is the tallest of the four colliders in
                        // this layout.
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xWest != null)
                        {
                            // The collider covers X 123 to 182 and Y 157 to 220. The sprites at X
                            // 172 to 174 sit 8 to 10 pixels inside its edge at 182, which faces
                            // the room.
                            xBagRef.AddCollider(new BoxCollider(new Rectangle(123, 157, 59, 63)));
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(172, 179), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(174, 191), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            // The three sprites step 12 pixels from Y 179 to 203, the same spacing
                            // as the east side of this layout.
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(172, 203), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                        }
                    }
                    else if (iVariant == 1)
                    {
                        // This north collider starts at Y 54, 20 pixels higher than layout 0's at
                        // 74.
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xNorth != null)
                        {
                            // The collider covers X 324 to 425 and Y 54 to 103. The sprites step
                            // 14 pixels from X 344 to 400 at Y 94 to 97, centring on 372 against
                            // the collider's 374.5.
                            xBagRef.AddCollider(new BoxCollider(new Rectangle(324, 54, 101, 49)));
                            // The first sprite is 20 pixels inside the collider's left edge and
                            // the last is 25 inside the right edge at 425, so the row leans left.
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(344, 94), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(358, 96), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            // The centre sprite at Y 97 is 3 pixels below the end sprites at 94
                            // and 6 pixels above the collider's bottom.
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(372, 97), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(386, 96), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(400, 94), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                        }

                        // At 31 pixels wide, this east collider is the narrowest collider in this
                        // method.
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xEast != null)
                        {
                            // The collider covers X 419 to 450 and Y 160 to 210. The sprites at X
                            // 427 and 428 sit 8 to 9 pixels right of its left edge.
                            xBagRef.AddCollider(new BoxCollider(new Rectangle(419, 160, 31, 50)));
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(428, 173), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(427, 185), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            // The sprites step 12 pixels from Y 173 to 197, 13 pixels below the
                            // collider's top and 13 above its bottom, so the row is centred
                            // vertically.
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(428, 197), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                        }

                        // At 70 pixels tall, this south collider runs deeper than those of
                        // variance layouts 0 and 2, which are 54 and 60.
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xSouth != null)
                        {
                            // The collider covers X 277 to 345 and Y 295 to 365. The sprites at Y
                            // 300 to 302 sit in its top 7 pixels.
                            xBagRef.AddCollider(new BoxCollider(new Rectangle(277, 295, 68, 70)));
                            // The sprites at X 290, 303, 317 and 330 step 13, 14 and 13, centring
                            // on 310 against the collider's 311.
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(290, 302), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(303, 300), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(317, 300), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            // The last sprite is 15 pixels inside the collider's right edge at
                            // 345, and the first is 13 pixels inside the left.
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(330, 302), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                        }

                        // This collider's edge facing the room is at X 220, the furthest right of
                        // the variance west colliders. The others end at 182 to 206.
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xWest != null)
                        {
                            // The collider covers X 180 to 220 and Y 167 to 215. The sprites at X
                            // 211 to 214 sit 6 to 9 pixels inside its right edge.
                            xBagRef.AddCollider(new BoxCollider(new Rectangle(180, 167, 40, 48)));
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(211, 180), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(214, 192), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            // The sprites at Y 180, 192 and 204 step 12 pixels, and the last ends
                            // 11 pixels above the collider's bottom.
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(211, 204), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                        }
                    }
                    else if (iVariant == 2)
                    {
                        // This north door sits 31 pixels left of layout 0's, with its collider
                        // starting at X 309 against 340.
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xNorth != null)
                        {
                            // The collider covers X 309 to 390 and Y 72 to 113. The sprites step
                            // 14 pixels from X 321 to 377, centring on 349 against the collider's
                            // 349.5.
                            xBagRef.AddCollider(new BoxCollider(new Rectangle(309, 72, 81, 41)));
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(321, 105), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(335, 107), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            // The centre sprite at Y 108 is 5 pixels above the collider's bottom
                            // at 113.
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(349, 108), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(363, 107), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            // The last sprite is 13 pixels inside the right edge, and the first is
                            // 12 pixels inside the left edge.
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(377, 105), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                        }

                        // This east door sits 10 pixels further right than variance layout 0's,
                        // with its collider at X 473 against 463.
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xEast != null)
                        {
                            // The collider covers X 473 to 518 and Y 166 to 215. The sprites at X
                            // 479 to 482 sit 6 to 9 pixels inside its left edge.
                            xBagRef.AddCollider(new BoxCollider(new Rectangle(473, 166, 45, 49)));
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(482, 177), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(479, 189), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            // The sprites step 12 pixels from Y 177 to 201, leaving 11 pixels
                            // above and 14 below within the collider.
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(482, 201), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                        }

                        // The side checks in the RoomVarianceA layouts read the same current-room
                        // links as the layouts without it, so an unlinked side stays open here
                        // too.
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xSouth != null)
                        {
                            // The south door in variance layout 2 is shifted right, spanning X 345
                            // to 415, compared with about X 277 to 363 in the other variance
                            // layouts.
                            xBagRef.AddCollider(new BoxCollider(new Rectangle(345, 288, 70, 60)));
                            // The sprites at X 361, 374, 388 and 401 step 13, 14 and 13, centring
                            // on 381 against the collider's 380.
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(361, 296), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(374, 294), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(388, 294), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            // The last sprite, at Y 296, is 14 pixels inside the collider's right
                            // edge at 415, while the first is 16 pixels inside the left.
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(401, 296), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                        }

                        // At 37 pixels wide, this west collider is the narrowest west one in the
                        // variance layouts.
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xWest != null)
                        {
                            // The west door here is higher than in the other variance layouts (Y
                            // 110 to 169).
                            xBagRef.AddCollider(new BoxCollider(new Rectangle(151, 110, 37, 59)));
                            // The collider covers X 151 to 188. The sprites at X 179 to 181 sit 7
                            // to 9 pixels inside its right edge, and at Y 129 to 153 they leave 19
                            // pixels above and 16 below.
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(179, 129), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(181, 141), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            // Every east and west row in the variance layouts has three sprites
                            // stepping exactly 12 pixels in Y, as this one does.
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(179, 153), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                        }
                    }
                    else if (iVariant == 3)
                    {
                        // Among variance layouts 0 to 3, this north door sits furthest right, with
                        // its collider starting at X 384.
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xNorth != null)
                        {
                            // The collider covers X 384 to 486 and Y 53 to 111 and is 102 pixels
                            // wide. The sprites step 13 pixels from X 411 to 463, centring on 437
                            // against the collider's 435.
                            xBagRef.AddCollider(new BoxCollider(new Rectangle(384, 53, 102, 58)));
                            // The first sprite is 27 pixels inside the left edge, and the last is
                            // 23 pixels inside the right edge at 486.
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(411, 103), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(424, 105), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(437, 106), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(450, 105), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            // The last north sprite is at Y 103. The middle sprite at 106 is 5
                            // pixels above the collider's bottom.
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(463, 103), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                        }

                        // This is the lowest east door of the variance layouts, with its collider
                        // top at Y 197 against 158 to 166 elsewhere.
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xEast != null)
                        {
                            // The collider covers X 484 to 537 and Y 197 to 242. The sprites at X
                            // 494 to 497 sit 10 to 13 pixels inside its left edge.
                            xBagRef.AddCollider(new BoxCollider(new Rectangle(484, 197, 53, 45)));
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(497, 209), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(494, 221), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            // The sprites at Y 209, 221 and 233 leave 12 pixels above and 9 below
                            // within the collider.
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(497, 233), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                        }

                        // This south door lies 58 to 69 pixels lower than the other variance south
                        // doors, with its collider top at Y 353 against 284 to 295.
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xSouth != null)
                        {
                            // The south collider is 80 tall and reaches Y 433, reaching further
                            // down than the other south colliders in these layouts.
                            xBagRef.AddCollider(new BoxCollider(new Rectangle(309, 353, 64, 80)));
                            // The sprites at X 325, 337, 349 and 361 step 12 pixels, centring on
                            // 343 against the collider's 341. The first is 16 pixels inside its
                            // left edge at 309.
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(325, 361), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(337, 358), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(349, 357), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            // Last sprite, 12 pixels inside the collider's right edge at 373.
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(361, 358), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                        }

                        // This west door's top at Y 200 nearly matches the east side's top at 197.
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xWest != null)
                        {
                            // The collider covers X 129 to 190 and Y 200 to 254. The sprites at X
                            // 181 to 184 sit 6 to 9 pixels inside its right edge.
                            xBagRef.AddCollider(new BoxCollider(new Rectangle(129, 200, 61, 54)));
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(181, 215), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(184, 227), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            // The sprites at Y 215, 227 and 239 leave 15 pixels above and 15 below
                            // within the collider, so the row is centred.
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(181, 239), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                        }
                    }
                    else if (iVariant == 4)
                    {
                        // With its collider starting at X 398, this is the furthest-right north
                        // door in this method.
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xNorth != null)
                        {
                            // The collider covers X 398 to 484 and Y 54 to 116. The sprites at Y
                            // 107 to 110 sit 6 to 9 pixels above its bottom edge.
                            xBagRef.AddCollider(new BoxCollider(new Rectangle(398, 54, 86, 62)));
                            // The sprites at X 413, 427, 441, 455 and 468 step 14, 14, 14 and 13,
                            // centring on 440.5 against the collider's 441.
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(413, 107), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(427, 109), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(441, 110), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(455, 109), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            // The last north sprite is 16 pixels inside the right edge at 484, and
                            // the first is 15 pixels inside the left.
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(468, 107), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                        }

                        // With the north door at X 398 to 484 and the south at 429 to 524, this
                        // layout's north, east and south doors all sit further right than in any
                        // other layout.
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xEast != null)
                        {
                            // The east collider starts at X 664, far to the right of the other
                            // layouts' east doors (about 419 to 537), which shows this layout is
                            // much wider.
                            xBagRef.AddCollider(new BoxCollider(new Rectangle(664, 158, 59, 68)));
                            // The collider covers X 664 to 723 and Y 158 to 226. The sprites at X
                            // 672 to 674 sit 8 to 10 pixels inside its left edge.
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(674, 176), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(672, 188), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            // The sprites at Y 176, 188 and 200 leave 18 pixels above and 26 below
                            // within the 68-pixel-tall collider.
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(674, 200), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                        }

                        // This south collider's 80-pixel height equals that of variance layout 3's
                        // south collider.
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xSouth != null)
                        {
                            // The south door of this layout spans X 429 to 524.
                            xBagRef.AddCollider(new BoxCollider(new Rectangle(429, 284, 95, 80)));
                            // The collider covers Y 284 to 364. The sprites from X 452 to 491 step
                            // 13 pixels at Y 290 to 292, centring on 471.5 against the collider's
                            // 476.5.
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(452, 292), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(465, 290), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(478, 290), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            // The last sprite is 33 pixels inside the right edge at 524, and the
                            // first is 23 pixels inside the left edge at 429, so the row sits left
                            // of the collider's middle.
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(491, 292), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                        }

                        // At 66 pixels, this west collider is the widest west one in the variance
                        // layouts.
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xWest != null)
                        {
                            // The west door here is both high and tall: 83 pixels from Y 95.
                            xBagRef.AddCollider(new BoxCollider(new Rectangle(140, 95, 66, 83)));
                            // The collider covers X 140 to 206 and Y 95 to 178. The sprites at X
                            // 198 to 200 sit 6 to 8 pixels inside its right edge.
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(198, 123), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(200, 135), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                            // The sprites at Y 123, 135 and 147 use only the upper part of the
                            // collider, leaving 28 pixels above and 31 below.
                            xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(198, 147), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                        }
                    }
                }
                #endregion
            }
            #region Boss Encounter Blockades
            else
            {
                // Boss encounters seal fixed doorways without checking xNorth, xSouth and the
                // other links, because each of these arenas has a known layout. Any boss encounter
                // other than the three named ones places nothing, though the bagman was still
                // obtained.
                if (xCurrentRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.CrystalChallenge ||
                    xCurrentRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.Phaseman)
                {
                    // The bottom collider is 150 tall, from Y 316 to 466, so it covers the whole
                    // south passage and not just the doorway line where the sprites sit (Y 322 to
                    // 323).
                    xBagRef.AddCollider(new BoxCollider(new Rectangle(273, 316, 74, 150)));         //Bottom
                    // The sprites at X 291, 304, 317 and 330 step 13 pixels, centring on 310.5
                    // against the collider's 310 (273 + 37).
                    xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(291, 323), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                    // The two middle bottom sprites share Y 322, 6 pixels below the collider's
                    // top.
                    xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(304, 322), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                    xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(317, 322), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                    // The last bottom sprite is 17 pixels inside the collider's right edge at 347,
                    // and the first is 18 pixels inside the left.
                    xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(330, 323), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));

                    // The north collider starts at Y -15, above the top of the room, and ends at Y
                    // 63, where the four sprites sit. This blocks the full approach to the north
                    // opening.
                    xBagRef.AddCollider(new BoxCollider(new Rectangle(258, -15, 119, 78)));         //North
                    // The north sprites at X 304, 317, 330 and 343 step 13 pixels and centre on
                    // 323.5, 6 pixels right of the collider's centre of 317.5 (258 to 377).
                    xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(304, 63), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                    // The middle north sprites at Y 65 sit below the end sprites at 63, which lie
                    // on the collider's bottom edge (-15 + 78 = 63).
                    xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(317, 65), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                    xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(330, 65), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                    // Both encounters matched by this branch get the same bottom and north
                    // barriers, and neither gets an east or west one.
                    xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(343, 63), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                }
                else if (xCurrentRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.Gund4m)
                {
                    // This encounter's arena seals only the bottom exit. Its collider runs from Y
                    // 401 to 551, and five sprites line its top edge.
                    xBagRef.AddCollider(new BoxCollider(new Rectangle(282, 401, 73, 150)));         //Bottom
                    // The bottom collider covers X 282 to 355, with its centre at 318.5. The five
                    // sprites step 11 pixels from X 296 to 340, centring on 318.
                    xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(296, 408), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                    xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(307, 407), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                    // These sprites sit at Y 407 to 408, 6 to 7 pixels below the collider's top at
                    // 401.
                    xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(318, 407), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                    xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(329, 407), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                    // The last sprite is 15 pixels inside the collider's right edge, and the first
                    // is 14 pixels inside the left.
                    xBagRef.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(340, 408), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                }
            }
            #endregion
        }
        #endregion
    }
}
