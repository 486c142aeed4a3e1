/*
 * Seals the open exits of the current rogue-like room behind a gate-opening bagman. The room's
 * seed picks one of three fixed layouts. Then each of the north, east, south and west neighbours
 * that is not null gets one box collider and a row of animated barrier effects, all added to the
 * same bag. Each effect is first passed to _EffectMaster_AddEffect, and the value that call
 * returns is what the bag stores, so the effect master and the bag both hold it. The bag is either
 * supplied by the caller or found or created on the entity master before any exit is handled.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Lidgren.Network;
using Steamworks;

namespace SoG
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Blocks every existing exit of the current room with a collider and a row of barrier
        /// animations, all registered on one gate-opening bagman. Which of three layouts is used
        /// comes from the room's seed, so the same room always gets the same layout. Exits whose
        /// neighbour is null get nothing. If the room has no exits at all, the bagman is still
        /// fetched or created but nothing is added to it.
        /// </summary>
        public void _RogueLike_CreateGhostShipBlockades(Bagmen.OpenGatesAtRoomClear xBagToUse = null)
        {
            // Everything below reads from this room: iRandSeed picks the layout, and the four
            // neighbour fields decide which exits get blocked. The current room must already be
            // set when this runs, because reading iRandSeed through a null reference throws.
            var xRoom = xGameSessionData.xRogueLikeSession.xCurrentRoom;
            var xFloor = xGameSessionData.xRogueLikeSession.xCurrentFloor;

            // C# keeps the sign of the dividend in %, so a negative seed gives -11..-1. Those
            // values all pass the <= 3 test, which means negative seeds always get the first
            // layout. Non-negative seeds split evenly: 0-3, 4-7 and 8-11 each take four of the
            // twelve values.
            int iRandomness = xRoom.iRandSeed % 12;

            // Typed as the OpenGatesAtRoomClear base, so either a caller-supplied bag or the
            // OpenGatesAtEnemyClear found or created below can be used.
            Bagmen.OpenGatesAtRoomClear xAssignedBag;

            // With no bag passed in, an existing OpenGatesAtEnemyClear is reused. A second call
            // for the same room then adds to the same bag instead of registering a competing one.
            if(xBagToUse == null)
            {
                // The null check that follows shows this lookup can come back empty, and in that
                // case a new bag is made.
                xAssignedBag = _EntityMaster_GetBagmanOfType<Bagmen.OpenGatesAtEnemyClear>();

                // A bag found by the lookup is used as it is, so any colliders and effects it
                // already holds stay in it, and this call appends more.
                if(xAssignedBag == null)
                {
                    // Only created when none exists, so there is at most one bag of this type from
                    // this path. The bag must be registered with the entity master before
                    // colliders are added, otherwise nothing would ever open them.
                    xAssignedBag = new Bagmen.OpenGatesAtEnemyClear();
                    // The bag is registered straight away, so even a room whose four neighbours
                    // are all null leaves a registered bag with nothing in it.
                    _EntityMaster_AddBagman(xAssignedBag, 2);
                }
            }
            else
            {
                // A caller-supplied bag is used as is and is not registered here. The caller owns
                // its registration.
                xAssignedBag = xBagToUse;
            }

            // Layout for values 0-3 and every negative value. Effect positions here are the base
            // coordinates that the other two layouts shift; the + (0, 0) on the east, south and
            // west rows keeps that same shape with a zero offset.
            if(iRandomness <= 3)
            {
                // Each exit test stands alone. For example, a room with only north and south
                // neighbours gets two colliders and 3 + 9 = 12 posts, while one with all four gets
                // four colliders and 3 + 7 + 9 + 7 = 26 posts.
                if(xRoom.xNorth != null)
                {
                    // The collider is what actually stops the player. The animations below are
                    // only visual and must be placed to sit over this rectangle; moving one
                    // without the other leaves a visible gap or an invisible wall.
                    xAssignedBag.AddCollider(new BoxCollider(new Rectangle(260, 74, 133, 63)));
                    // Posts are spaced 6 px apart along the exit (313, 319, 325). The effect type
                    // is looked up from the current region on every call, so all posts in one room
                    // share the region's look.
                    xAssignedBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(313f, 137f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    // Second north post, at x 319. All three posts sit at y 137, which equals the
                    // collider's bottom edge (74 + 63 = 137).
                    xAssignedBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(319f, 137f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    // The third post at x 325 ends the row at 313-325, well inside the collider's
                    // 260-393 width. Each post calls GetBlockadeEffect again with the same region
                    // value instead of reusing one result.
                    xAssignedBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(325f, 137f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                }
                // East exit, first layout. Its offset is zero, so each written (x, y) pair is the
                // final position. The other two layouts repeat these same base pairs as literals,
                // so a change here has to be copied to them to keep the rows matching.
                if(xRoom.xEast != null)
                {
                    // East collider spans x 461-559 and y 157-274. The posts at x 463-464 stand on
                    // its inner edge.
                    xAssignedBag.AddCollider(new BoxCollider(new Rectangle(461, 157, 98, 117)));
                    // Seven posts run down y 191-226 in steps of about 6. The 1 px x wobble (464,
                    // 463, 464) matches the mirrored west column at 172/173.
                    xAssignedBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(464f, 191f) + new Vector2(0f, 0f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    // From 191 the y values step 6 at a time up to 215, then 5 to 220, then 6 to
                    // 226.
                    xAssignedBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(463f, 197f) + new Vector2(0f, 0f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    // (463, 203): third of the seven east posts.
                    xAssignedBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(463f, 203f) + new Vector2(0f, 0f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    xAssignedBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(463f, 209f) + new Vector2(0f, 0f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    // Middle post of seven, at (463, 209). The column's span of 191-226 sits well
                    // inside the collider's y range of 157-274, with 34 px clear above and 48 px
                    // below.
                    xAssignedBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(463f, 215f) + new Vector2(0f, 0f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    // (463, 220) is the post reached by the single 5 px step.
                    xAssignedBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(463f, 220f) + new Vector2(0f, 0f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    // Last east post. In every block of every layout, an exit's collider is added
                    // before its effects.
                    xAssignedBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(464f, 226f) + new Vector2(0f, 0f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                }
                // South exit, first layout: the longest row, with nine posts.
                if (xRoom.xSouth != null)
                {
                    // South collider spans x 231-416. The nine posts (295-343) cover its middle,
                    // with the ends raised to y 314 and 313 against 312 in the centre.
                    xAssignedBag.AddCollider(new BoxCollider(new Rectangle(231, 312, 185, 47)));
                    // First south post at (295, 314). The collider runs from y 312 down to 359
                    // (312 + 47). The y values go 314, 313, 312 ... 312, 313, 314, so the end
                    // posts sit 2 px further down the y axis than the centre ones.
                    xAssignedBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(295f, 314f) + new Vector2(0f, 0f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    // (301, 313): second post, 1 px above the first in y.
                    xAssignedBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(301f, 313f) + new Vector2(0f, 0f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    // From this post through x 331, the five middle posts all share y 312, the
                    // collider's top edge.
                    xAssignedBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(307f, 312f) + new Vector2(0f, 0f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    xAssignedBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(313f, 312f) + new Vector2(0f, 0f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    // Centre post at x 319, the midpoint of the row: (295 + 343) / 2 = 319.
                    xAssignedBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(319f, 312f) + new Vector2(0f, 0f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    xAssignedBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(325f, 312f) + new Vector2(0f, 0f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    // (331, 312) is the last of the five posts at y 312.
                    xAssignedBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(331f, 312f) + new Vector2(0f, 0f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    xAssignedBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(337f, 313f) + new Vector2(0f, 0f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    // Last of nine posts. The x values run 295 to 343, eight steps of 6 = 48 px.
                    // Against the collider's 231-416 span, that leaves 64 px on the left and 73 px
                    // on the right with no post over them.
                    xAssignedBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(343f, 314f) + new Vector2(0f, 0f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                }
                // West exit, first layout. The collider runs x 36-177 and y 122-286 (122 + 164).
                if(xRoom.xWest != null)
                {
                    // The west collider is much larger than the east one (141x164 against 98x117)
                    // while its posts sit near its right edge at x 172-173.
                    xAssignedBag.AddCollider(new BoxCollider(new Rectangle(36, 122, 141, 164)));
                    // The west column uses the same seven y values as the east one. Its x pattern
                    // is reversed: 172 at both ends and 173 between, where east has 464 at both
                    // ends and 463 between.
                    xAssignedBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(172f, 191f) + new Vector2(0f, 0f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    xAssignedBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(173f, 197f) + new Vector2(0f, 0f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    xAssignedBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(173f, 203f) + new Vector2(0f, 0f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    // Middle post (173, 209), 4 px inside the collider's right edge at 177.
                    xAssignedBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(173f, 209f) + new Vector2(0f, 0f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    xAssignedBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(173f, 215f) + new Vector2(0f, 0f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    xAssignedBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(173f, 220f) + new Vector2(0f, 0f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    // Last west post of the first layout. Once this branch has run, the other two
                    // are skipped for this seed.
                    xAssignedBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(172f, 226f) + new Vector2(0f, 0f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                }
            }
            else if(iRandomness <= 7)
            {
                // Layout for values 4-7. Effects reuse the first layout's base positions plus one
                // offset per exit, so the base rows stay identical across all three layouts.
                if(xRoom.xNorth != null)
                {
                    // The second layout's north collider spans x 253-371 and y 90-144 (90 + 54).
                    // With the 8 px shift, the posts land at y 145, one past that bottom value.
                    xAssignedBag.AddCollider(new BoxCollider(new Rectangle(253, 90, 118, 54)));
                    // The north row moves 8 px down: for example, (313, 137) becomes (313, 145).
                    xAssignedBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(313f, 137f) + new Vector2(0f, 8f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    // (319, 137) + (0, 8) = (319, 145).
                    xAssignedBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(319f, 137f) + new Vector2(0f, 8f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    // The third post lands at (325, 145). The offset moves only y, so the row
                    // keeps its x span of 313-325.
                    xAssignedBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(325f, 137f) + new Vector2(0f, 8f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                }
                // East exit for values 4-7.
                if(xRoom.xEast != null)
                {
                    // This collider spans x 486-563 and y 133-253. It starts 25 px further right
                    // than the first layout's east block at 461 and is 21 px narrower (77 against
                    // 98).
                    xAssignedBag.AddCollider(new BoxCollider(new Rectangle(486, 133, 77, 120)));
                    // The east row is shifted by (26, -15): the first post moves from (464, 191)
                    // to (490, 176), inside the collider spanning x 486-563 and y 133-253.
                    xAssignedBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(464f, 191f) + new Vector2(26f, -15f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    // (463, 197) + (26, -15) = (489, 182). The 1 px x pattern carries over, now
                    // 490 at the ends and 489 between.
                    xAssignedBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(463f, 197f) + new Vector2(26f, -15f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    xAssignedBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(463f, 203f) + new Vector2(26f, -15f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    // (463, 209) + (26, -15) = (489, 194). The whole column spans y 176-211.
                    xAssignedBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(463f, 209f) + new Vector2(26f, -15f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    xAssignedBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(463f, 215f) + new Vector2(26f, -15f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    // (463, 220) + (26, -15) = (489, 205); the single 5 px step moves with the
                    // rest.
                    xAssignedBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(463f, 220f) + new Vector2(26f, -15f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    // Last: (464, 226) + (26, -15) = (490, 211), 42 px above the collider's bottom
                    // at 253.
                    xAssignedBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(464f, 226f) + new Vector2(26f, -15f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                }
                // South exit for values 4-7.
                if (xRoom.xSouth != null)
                {
                    // This collider spans x 244-398 and y 273-359 (273 + 86). It shares the first
                    // layout's bottom edge at 359 but reaches 39 px higher (312 - 273).
                    xAssignedBag.AddCollider(new BoxCollider(new Rectangle(244, 273, 154, 86)));
                    // The south row moves 38 px up: (295, 314) becomes (295, 276), just inside the
                    // collider's top at y 273.
                    xAssignedBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(295f, 314f) + new Vector2(0f, -38f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    // (301, 313) + (0, -38) = (301, 275).
                    xAssignedBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(301f, 313f) + new Vector2(0f, -38f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    xAssignedBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(307f, 312f) + new Vector2(0f, -38f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    xAssignedBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(313f, 312f) + new Vector2(0f, -38f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    // The centre post (319, 312) moves to (319, 274). The five middle posts all
                    // land on y 274, 1 px below the collider's top.
                    xAssignedBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(319f, 312f) + new Vector2(0f, -38f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    xAssignedBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(325f, 312f) + new Vector2(0f, -38f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    xAssignedBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(331f, 312f) + new Vector2(0f, -38f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    xAssignedBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(337f, 313f) + new Vector2(0f, -38f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    // Last: (343, 314) moves to (343, 276). The x span of 295-343 is unchanged and
                    // lies inside 244-398.
                    xAssignedBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(343f, 314f) + new Vector2(0f, -38f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                }
                // West exit for values 4-7.
                if(xRoom.xWest != null)
                {
                    // West collider spans x 54-151.
                    xAssignedBag.AddCollider(new BoxCollider(new Rectangle(54, 118, 97, 142)));
                    // The west row is shifted by (-27, -15): (172, 191) becomes (145, 176), next
                    // to the collider's right edge at 151.
                    xAssignedBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(172f, 191f) + new Vector2(-27f, -15f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    // (173, 197) + (-27, -15) = (146, 182). The x shift is -27 here against +26 on
                    // the east side, so the two columns do not move by equal amounts.
                    xAssignedBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(173f, 197f) + new Vector2(-27f, -15f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    xAssignedBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(173f, 203f) + new Vector2(-27f, -15f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    xAssignedBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(173f, 209f) + new Vector2(-27f, -15f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    // (173, 215) + (-27, -15) = (146, 200). The column spans y 176-211, inside the
                    // collider's 118-260 (118 + 142).
                    xAssignedBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(173f, 215f) + new Vector2(-27f, -15f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    xAssignedBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(173f, 220f) + new Vector2(-27f, -15f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    // Last: (172, 226) moves to (145, 211). This post closes the values 4-7
                    // branch.
                    xAssignedBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(172f, 226f) + new Vector2(-27f, -15f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                }
            }
            else if (iRandomness <= 11)
            {
                // Layout for values 8-11. Because % 12 never yields more than 11, every seed that
                // fails both earlier tests lands here, so the <= 11 test always holds when it is
                // reached.
                if(xRoom.xNorth != null)
                {
                    // This collider spans x 258-383 and y 37-145 (37 + 108). It is the tallest of
                    // the three north blocks, which are 63, 54 and 108 px high.
                    xAssignedBag.AddCollider(new BoxCollider(new Rectangle(258, 37, 125, 108)));
                    // The north row is shifted by (2, 10): (313, 137) becomes (315, 147), near the
                    // bottom of the collider spanning y 37-145.
                    xAssignedBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(313f, 137f) + new Vector2(2f, 10f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    // (319, 137) + (2, 10) = (321, 147).
                    xAssignedBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(319f, 137f) + new Vector2(2f, 10f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    // Third north post at (327, 147). The 2 px x shift moves the row to 315-327.
                    xAssignedBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(325f, 137f) + new Vector2(2f, 10f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                }
                // East exit for values 8-11.
                if(xRoom.xEast != null)
                {
                    // East collider spans x 550-639.
                    xAssignedBag.AddCollider(new BoxCollider(new Rectangle(550, 141, 89, 124)));
                    // The east row is shifted by (89, -3): (464, 191) becomes (553, 188), just
                    // inside the collider's left edge at 550.
                    xAssignedBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(464f, 191f) + new Vector2(89f, -3f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    // (463, 197) + (89, -3) = (552, 194).
                    xAssignedBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(463f, 197f) + new Vector2(89f, -3f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    xAssignedBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(463f, 203f) + new Vector2(89f, -3f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    xAssignedBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(463f, 209f) + new Vector2(89f, -3f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    // (463, 215) + (89, -3) = (552, 212). The column runs y 188-223, inside the
                    // collider's 141-265 (141 + 124).
                    xAssignedBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(463f, 215f) + new Vector2(89f, -3f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    xAssignedBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(463f, 220f) + new Vector2(89f, -3f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    // Last: (464, 226) moves to (553, 223).
                    xAssignedBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(464f, 226f) + new Vector2(89f, -3f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                }
                // South exit for values 8-11.
                if (xRoom.xSouth != null)
                {
                    // This collider spans x 233-422 and y 293-358 (293 + 65). It is the widest of
                    // the three south blocks, which are 185, 154 and 189 px wide.
                    xAssignedBag.AddCollider(new BoxCollider(new Rectangle(233, 293, 189, 65)));
                    // The south row is shifted by (2, -19): (295, 314) becomes (297, 295), just
                    // below the collider's top at y 293.
                    xAssignedBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(295f, 314f) + new Vector2(2f, -19f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    xAssignedBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(301f, 313f) + new Vector2(2f, -19f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    // (307, 312) + (2, -19) = (309, 293), level with the collider's top. The five
                    // middle posts, x 309-333, all land on y 293.
                    xAssignedBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(307f, 312f) + new Vector2(2f, -19f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    xAssignedBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(313f, 312f) + new Vector2(2f, -19f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    xAssignedBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(319f, 312f) + new Vector2(2f, -19f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    // (325, 312) + (2, -19) = (327, 293).
                    xAssignedBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(325f, 312f) + new Vector2(2f, -19f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    xAssignedBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(331f, 312f) + new Vector2(2f, -19f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    xAssignedBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(337f, 313f) + new Vector2(2f, -19f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    // Last: (343, 314) moves to (345, 295), so the row spans x 297-345.
                    xAssignedBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(343f, 314f) + new Vector2(2f, -19f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                }
                // West exit for values 8-11.
                if (xRoom.xWest != null)
                {
                    // The west collider starts at x 0 and spans y 80-293, the tallest west block
                    // of the three layouts.
                    xAssignedBag.AddCollider(new BoxCollider(new Rectangle(0, 80, 91, 213)));
                    // The west row is shifted by (-86, -3): (172, 191) becomes (86, 188), just
                    // inside the collider's right edge at 91.
                    xAssignedBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(172f, 191f) + new Vector2(-86f, -3f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    // (173, 197) + (-86, -3) = (87, 194). As in the second layout, the west x
                    // shift (-86) differs in size from the east one (+89).
                    xAssignedBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(173f, 197f) + new Vector2(-86f, -3f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    xAssignedBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(173f, 203f) + new Vector2(-86f, -3f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    xAssignedBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(173f, 209f) + new Vector2(-86f, -3f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    // (173, 215) + (-86, -3) = (87, 212). The column spans y 188-223, inside the
                    // collider's 80-293.
                    xAssignedBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(173f, 215f) + new Vector2(-86f, -3f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    xAssignedBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(173f, 220f) + new Vector2(-86f, -3f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    // Last post of the method: (172, 226) moves to (86, 223). Nothing is returned,
                    // so the colliders and effects are reachable only through the bag and the
                    // effect master.
                    xAssignedBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(172f, 226f) + new Vector2(-86f, -3f), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                }
            }
        }
    }
}
