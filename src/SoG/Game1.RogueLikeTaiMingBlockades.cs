/*
 * Builds the physical and visual blockades that close the exits of the current roguelike room and
 * attaches them to a gate bagman. The room's property flags pick between two layouts. The per-door
 * layout blocks each existing neighbour's exit, and some exits can move to an alternate spot
 * picked by the parity of that neighbour's random seed. The other layout walls off the north and
 * south exits, or else both side walls, chosen by the room's own seed. Every blockade is a
 * BoxCollider plus a row of SortedAnimated effects. Each effect is first registered with the
 * effect master, then handed to the same bag, so the bag ends up holding every collider and effect
 * placed for the room.
 */
#region
using System.IO.Compression;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SoG.Digital_Rights_Management;
using Steamworks;
#endregion


namespace SoG
{
    public partial class Game1 : Game
    {
        /// <summary>
        /// Takes an optional bag to fill and defaults to null. With null, it reuses or creates an
        /// OpenGatesAtEnemyClear bagman; that type must be assignable to OpenGatesAtRoomClear for
        /// the shared xBag variable to hold it. Nothing is returned: all output is the colliders
        /// added to the bag and the effects added both to the effect master and to the bag. The
        /// method only ever adds blockades and removes none. A second call on the same bag appends
        /// another full set.
        /// </summary>
        public void _RogueLike_CreateTaiMingBlockades(Bagmen.OpenGatesAtRoomClear xBagToUse = null)
        {
            // Every flag, neighbour and seed used below comes from this one room. The session and
            // its current room are dereferenced at once, so both must exist before the call.
            RogueLikeMode.Room xRoom = xGameSessionData.xRogueLikeSession.xCurrentRoom;
            Bagmen.OpenGatesAtRoomClear xBag;
            // A bag supplied by the caller is filled as it is. It is not registered with the
            // entity master here, so registering it is the caller's job.
            if (xBagToUse != null)
            {
                xBag = xBagToUse;
            }
            else
            {
                // Looks up an existing bagman of this exact generic type. If one is present, this
                // room's blockades are added to it instead of to a second controller.
                Bagmen.OpenGatesAtEnemyClear xBagman = _EntityMaster_GetBagmanOfType<Bagmen.OpenGatesAtEnemyClear>();
                xBag = xBagman;
                // With no existing bagman, a fresh one is created and registered through
                // _EntityMaster_AddBagman before any collider or effect is attached to it.
                if (xBagman == null)
                {
                    xBag = new Bagmen.OpenGatesAtEnemyClear();
                    _EntityMaster_AddBagman(xBag, 2);
                }
            }
            // The RoomVarianceK flag is only consulted twice: in the north alternate layout for
            // even seeds, and in the east alternate layout for odd seeds. No other blockade
            // depends on it.
            bool bHorizontal = xRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceK);
            // Rooms without RoomVarianceL take this per-door branch, which ends with its own
            // return. Rooms with the flag skip straight to the seed-based layout after this block.
            if (!xRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceL))
            {
                // This is true only when a north neighbour exists and that neighbour's boss
                // encounter is AncientMimic. The null test comes first so the boss field is never
                // read from a missing room. Only the standard north blockade further down uses
                // this value; the RoomVarianceE variant ignores it.
                bool bWalledNorth = xRoom.xNorth != null && xRoom.xNorth.enBossEncounter == RogueLikeMode.Room.BossEncounters.AncientMimic;
                // RoomVarianceE moves the north blockade to an alternate spot. The standard north
                // blockade below is skipped while this flag is set, so the two never stack. This
                // branch reads xNorth's seed without a null test, so the flag requires a north
                // neighbour.
                if (xRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceE))
                {
                    // C# remainder keeps the sign of the dividend. A seed of 8 gives 0, 7 gives 1,
                    // and -3 gives -1. Only 0 selects the first layout, so every odd seed,
                    // positive or negative, goes to the else branch.
                    int iRand = xRoom.xNorth.iRandSeed % 2;
                    if (iRand == 0)
                    {
                        if (bHorizontal)
                        {
                            // The collider spans x 291 to 349 and y 116 to 138. The six effects of
                            // the loop below sit along its lower edge.
                            xBag.AddCollider(new BoxCollider(new Rectangle(291, 116, 58, 22)));
                            // With i from 0 to 5 and a step of 7, the effects land at x 303, 310,
                            // 317, 324, 331 and 338, all at y 136, so the last one stays inside
                            // the collider's right edge of 349.
                            for (int i = 0; i <= 5; i++)
                            {
                                // The effect is first added to the effect master, and its return
                                // value is what the bag stores. GetBlockadeEffect picks the effect
                                // kind from the session's current region, so the same positions
                                // show region-specific visuals.
                                xBag.AddBlockadeEffect(
                                    _EffectMaster_AddEffect(new SortedAnimated(
                                        new Vector2((303 + i * 7), 136), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                            }
                        }
                        else
                        {
                            // The non-horizontal even layout is narrower: the collider covers x
                            // 299 to 340 and y 101 to 122. The effect row sits at y 118.
                            xBag.AddCollider(new BoxCollider(new Rectangle(299, 101, 41, 21)));
                            // Four effects at x 311, 317, 323 and 329, stepping by 6.
                            for (int i = 0; i <= 3; i++)
                            {
                                // This row uses the fixed _Blocks_SpearFence_Small effect instead
                                // of the region lookup, so its look does not change with the
                                // current region.
                                xBag.AddBlockadeEffect(
                                    _EffectMaster_AddEffect(new SortedAnimated(new Vector2(311 + i * 6, 118),
                                        SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small,
                                        RenderMaster.SubRenderLayer.Unregistered,
                                        Level.WorldRegion.NotLoaded)));
                            }
                        }
                    }
                    else
                    {
                        // Odd parity moves the blockade well to the left: the collider covers x
                        // 155 to 203 and y 118 to 135. Four region effects sit at x 172, 178, 184
                        // and 190 on y 132. bHorizontal is not consulted on this side.
                        xBag.AddCollider(new BoxCollider(new Rectangle(155, 118, 48, 17)));
                        for (int i = 0; i <= 3; i++)
                        {
                            xBag.AddBlockadeEffect(
                                _EffectMaster_AddEffect(new SortedAnimated(
                                    new Vector2((172 + i * 6), 132), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion),
                                    RenderMaster.SubRenderLayer.Unregistered,
                                    Level.WorldRegion.NotLoaded)));
                        }
                    }
                }
                // RoomVarianceF is the east counterpart. The parity of the east neighbour's seed
                // picks the layout, and that neighbour is read without a null test, so the flag
                // requires an east neighbour.
                if (xRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceF))
                {
                    int iRand = xRoom.xEast.iRandSeed % 2;
                    // Even seeds always take this layout. Odd seeds split on bHorizontal between a
                    // copy of it and a shifted variant.
                    if (iRand == 0)
                    {
                        // The collider covers x 533 to 553 and y 181 to 211. The five effects
                        // below step down by 6 from y 184 to 208. The outer two sit at x 537 and
                        // the inner three at x 535, so the column bows slightly left.
                        xBag.AddCollider(new BoxCollider(new Rectangle(533, 181, 20, 30)));
                        xBag.AddBlockadeEffect(
                            _EffectMaster_AddEffect(new SortedAnimated(
                                new Vector2(537, 184), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion),
                                RenderMaster.SubRenderLayer.Unregistered,
                                Level.WorldRegion.NotLoaded)));
                        xBag.AddBlockadeEffect(
                            _EffectMaster_AddEffect(new SortedAnimated(
                                new Vector2(535, 190), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion),
                                RenderMaster.SubRenderLayer.Unregistered,
                                Level.WorldRegion.NotLoaded)));
                        xBag.AddBlockadeEffect(
                            _EffectMaster_AddEffect(new SortedAnimated(
                                new Vector2(535, 196), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion),
                                RenderMaster.SubRenderLayer.Unregistered,
                                Level.WorldRegion.NotLoaded)));
                        xBag.AddBlockadeEffect(
                            _EffectMaster_AddEffect(new SortedAnimated(
                                new Vector2(535, 202), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion),
                                RenderMaster.SubRenderLayer.Unregistered,
                                Level.WorldRegion.NotLoaded)));
                        xBag.AddBlockadeEffect(
                            _EffectMaster_AddEffect(new SortedAnimated(
                                new Vector2(537, 208), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion),
                                RenderMaster.SubRenderLayer.Unregistered,
                                Level.WorldRegion.NotLoaded)));
                    }
                    else if (bHorizontal)
                    {
                        // An odd seed in a horizontal room produces exactly the same collider and
                        // five effect positions as the even case above.
                        xBag.AddCollider(new BoxCollider(new Rectangle(533, 181, 20, 30)));
                        xBag.AddBlockadeEffect(
                            _EffectMaster_AddEffect(new SortedAnimated(
                                new Vector2(537, 184), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion),
                                RenderMaster.SubRenderLayer.Unregistered,
                                Level.WorldRegion.NotLoaded)));
                        xBag.AddBlockadeEffect(
                            _EffectMaster_AddEffect(new SortedAnimated(
                                new Vector2(535, 190), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion),
                                RenderMaster.SubRenderLayer.Unregistered,
                                Level.WorldRegion.NotLoaded)));
                        xBag.AddBlockadeEffect(
                            _EffectMaster_AddEffect(new SortedAnimated(
                                new Vector2(535, 196), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion),
                                RenderMaster.SubRenderLayer.Unregistered,
                                Level.WorldRegion.NotLoaded)));
                        xBag.AddBlockadeEffect(
                            _EffectMaster_AddEffect(new SortedAnimated(
                                new Vector2(535, 202), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion),
                                RenderMaster.SubRenderLayer.Unregistered,
                                Level.WorldRegion.NotLoaded)));
                        xBag.AddBlockadeEffect(
                            _EffectMaster_AddEffect(new SortedAnimated(
                                new Vector2(537, 208), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion),
                                RenderMaster.SubRenderLayer.Unregistered,
                                Level.WorldRegion.NotLoaded)));
                    }
                    else
                    {
                        // An odd seed in a non-horizontal room shifts the blockade right and down:
                        // the collider covers x 546 to 564 and y 187 to 221. Six effects are
                        // placed from y 220 upward to 190 in steps of 6. The ends are at x 550 and
                        // the middle four at x 549.
                        xBag.AddCollider(new BoxCollider(new Rectangle(546, 187, 18, 34)));
                        xBag.AddBlockadeEffect(
                            _EffectMaster_AddEffect(new SortedAnimated(
                                new Vector2(550, 220), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion),
                                RenderMaster.SubRenderLayer.Unregistered,
                                Level.WorldRegion.NotLoaded)));
                        xBag.AddBlockadeEffect(
                            _EffectMaster_AddEffect(new SortedAnimated(
                                new Vector2(549, 214), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion),
                                RenderMaster.SubRenderLayer.Unregistered,
                                Level.WorldRegion.NotLoaded)));
                        xBag.AddBlockadeEffect(
                            _EffectMaster_AddEffect(new SortedAnimated(
                                new Vector2(549, 208), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion),
                                RenderMaster.SubRenderLayer.Unregistered,
                                Level.WorldRegion.NotLoaded)));
                        xBag.AddBlockadeEffect(
                            _EffectMaster_AddEffect(new SortedAnimated(
                                new Vector2(549, 202), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion),
                                RenderMaster.SubRenderLayer.Unregistered,
                                Level.WorldRegion.NotLoaded)));
                        xBag.AddBlockadeEffect(
                            _EffectMaster_AddEffect(new SortedAnimated(
                                new Vector2(549, 196), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion),
                                RenderMaster.SubRenderLayer.Unregistered,
                                Level.WorldRegion.NotLoaded)));
                        xBag.AddBlockadeEffect(
                            _EffectMaster_AddEffect(new SortedAnimated(
                                new Vector2(550, 190), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion),
                                RenderMaster.SubRenderLayer.Unregistered,
                                Level.WorldRegion.NotLoaded)));
                    }
                }
                // RoomVarianceG is the south counterpart. The parity of the south neighbour's seed
                // picks between a central and a left-hand position, and that neighbour must exist
                // because its seed is read without a null test.
                if (xRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceG))
                {
                    int iRand = xRoom.xSouth.iRandSeed % 2;
                    if (iRand == 0)
                    {
                        // The central layout's collider covers x 300 to 335 and y 305 to 320. Six
                        // effects step right by 6 from x 303 to 333. The two end effects sit at y
                        // 305 and the middle four at y 303, giving a shallow arch.
                        xBag.AddCollider(new BoxCollider(new Rectangle(300, 305, 35, 15)));
                        xBag.AddBlockadeEffect(
                            _EffectMaster_AddEffect(new SortedAnimated(
                                new Vector2(303, 305), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion),
                                RenderMaster.SubRenderLayer.Unregistered,
                                Level.WorldRegion.NotLoaded)));
                        xBag.AddBlockadeEffect(
                            _EffectMaster_AddEffect(new SortedAnimated(
                                new Vector2(309, 303), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion),
                                RenderMaster.SubRenderLayer.Unregistered,
                                Level.WorldRegion.NotLoaded)));
                        xBag.AddBlockadeEffect(
                            _EffectMaster_AddEffect(new SortedAnimated(
                                new Vector2(315, 303), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion),
                                RenderMaster.SubRenderLayer.Unregistered,
                                Level.WorldRegion.NotLoaded)));
                        xBag.AddBlockadeEffect(
                            _EffectMaster_AddEffect(new SortedAnimated(
                                new Vector2(321, 303), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion),
                                RenderMaster.SubRenderLayer.Unregistered,
                                Level.WorldRegion.NotLoaded)));
                        xBag.AddBlockadeEffect(
                            _EffectMaster_AddEffect(new SortedAnimated(
                                new Vector2(327, 303), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion),
                                RenderMaster.SubRenderLayer.Unregistered,
                                Level.WorldRegion.NotLoaded)));
                        xBag.AddBlockadeEffect(
                            _EffectMaster_AddEffect(new SortedAnimated(
                                new Vector2(333, 305), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion),
                                RenderMaster.SubRenderLayer.Unregistered,
                                Level.WorldRegion.NotLoaded)));
                    }
                    else
                    {
                        // The left-hand layout is the central one moved 137 units left: the
                        // collider x of 163 is 300 minus 137, and the effects run from 166 to 196.
                        // The collider height is 13 here instead of 15.
                        xBag.AddCollider(new BoxCollider(new Rectangle(163, 305, 35, 13)));
                        xBag.AddBlockadeEffect(
                            _EffectMaster_AddEffect(new SortedAnimated(
                                new Vector2(166, 305), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion),
                                RenderMaster.SubRenderLayer.Unregistered,
                                Level.WorldRegion.NotLoaded)));
                        xBag.AddBlockadeEffect(
                            _EffectMaster_AddEffect(new SortedAnimated(
                                new Vector2(172, 303), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion),
                                RenderMaster.SubRenderLayer.Unregistered,
                                Level.WorldRegion.NotLoaded)));
                        xBag.AddBlockadeEffect(
                            _EffectMaster_AddEffect(new SortedAnimated(
                                new Vector2(178, 303), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion),
                                RenderMaster.SubRenderLayer.Unregistered,
                                Level.WorldRegion.NotLoaded)));
                        xBag.AddBlockadeEffect(
                            _EffectMaster_AddEffect(new SortedAnimated(
                                new Vector2(184, 303), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion),
                                RenderMaster.SubRenderLayer.Unregistered,
                                Level.WorldRegion.NotLoaded)));
                        xBag.AddBlockadeEffect(
                            _EffectMaster_AddEffect(new SortedAnimated(
                                new Vector2(190, 303), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion),
                                RenderMaster.SubRenderLayer.Unregistered,
                                Level.WorldRegion.NotLoaded)));
                        xBag.AddBlockadeEffect(
                            _EffectMaster_AddEffect(new SortedAnimated(
                                new Vector2(196, 305), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion),
                                RenderMaster.SubRenderLayer.Unregistered,
                                Level.WorldRegion.NotLoaded)));
                    }
                }
                // RoomVarianceH is the west counterpart. The parity of the west neighbour's seed
                // is read without a null test, so the flag requires a west neighbour.
                if (xRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceH))
                {
                    int iRand = xRoom.xWest.iRandSeed % 2;
                    if (iRand == 0)
                    {
                        // The collider covers x 74 to 98 and y 179 to 212. Five effects step down
                        // by 6 from y 186 to 210. The ends sit at x 93 and the middle three at x
                        // 95.
                        xBag.AddCollider(new BoxCollider(new Rectangle(74, 179, 24, 33)));
                        xBag.AddBlockadeEffect(
                            _EffectMaster_AddEffect(new SortedAnimated(
                                new Vector2(93, 186), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion),
                                RenderMaster.SubRenderLayer.Unregistered,
                                Level.WorldRegion.NotLoaded)));
                        xBag.AddBlockadeEffect(
                            _EffectMaster_AddEffect(new SortedAnimated(
                                new Vector2(95, 192), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion),
                                RenderMaster.SubRenderLayer.Unregistered,
                                Level.WorldRegion.NotLoaded)));
                        xBag.AddBlockadeEffect(
                            _EffectMaster_AddEffect(new SortedAnimated(
                                new Vector2(95, 198), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion),
                                RenderMaster.SubRenderLayer.Unregistered,
                                Level.WorldRegion.NotLoaded)));
                        xBag.AddBlockadeEffect(
                            _EffectMaster_AddEffect(new SortedAnimated(
                                new Vector2(95, 204), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion),
                                RenderMaster.SubRenderLayer.Unregistered,
                                Level.WorldRegion.NotLoaded)));
                        xBag.AddBlockadeEffect(
                            _EffectMaster_AddEffect(new SortedAnimated(
                                new Vector2(93, 210), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion),
                                RenderMaster.SubRenderLayer.Unregistered,
                                Level.WorldRegion.NotLoaded)));
                    }
                    else
                    {
                        // For odd seeds, the west blockade uses the same rectangle and the same
                        // five effect positions as the even case.
                        xBag.AddCollider(new BoxCollider(new Rectangle(74, 179, 24, 33)));
                        xBag.AddBlockadeEffect(
                            _EffectMaster_AddEffect(new SortedAnimated(
                                new Vector2(93, 186), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion),
                                RenderMaster.SubRenderLayer.Unregistered,
                                Level.WorldRegion.NotLoaded)));
                        xBag.AddBlockadeEffect(
                            _EffectMaster_AddEffect(new SortedAnimated(
                                new Vector2(95, 192), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion),
                                RenderMaster.SubRenderLayer.Unregistered,
                                Level.WorldRegion.NotLoaded)));
                        xBag.AddBlockadeEffect(
                            _EffectMaster_AddEffect(new SortedAnimated(
                                new Vector2(95, 198), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion),
                                RenderMaster.SubRenderLayer.Unregistered,
                                Level.WorldRegion.NotLoaded)));
                        xBag.AddBlockadeEffect(
                            _EffectMaster_AddEffect(new SortedAnimated(
                                new Vector2(95, 204), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion),
                                RenderMaster.SubRenderLayer.Unregistered,
                                Level.WorldRegion.NotLoaded)));
                        xBag.AddBlockadeEffect(
                            _EffectMaster_AddEffect(new SortedAnimated(
                                new Vector2(93, 210), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion),
                                RenderMaster.SubRenderLayer.Unregistered,
                                Level.WorldRegion.NotLoaded)));
                    }
                }
                // The standard north blockade is placed only when a north neighbour exists and the
                // RoomVarianceE variant has not already covered that exit. Rooms with no north
                // neighbour get no north blockade at all.
                if (xRoom.xNorth != null && !xRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceE))
                {
                    if (bWalledNorth)
                    {
                        // When bWalledNorth is true, the collider is much taller: x 295 to 343 and
                        // y 73 to 132. Five effects sit at x 307, 313, 319, 325 and 331 on y 129.
                        xBag.AddCollider(new BoxCollider(new Rectangle(295, 73, 48, 59)));
                        for (int i = 0; i <= 4; i++)
                        {
                            xBag.AddBlockadeEffect(
                                _EffectMaster_AddEffect(new SortedAnimated(
                                    new Vector2((307 + i * 6), 129), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion),
                                    RenderMaster.SubRenderLayer.Unregistered,
                                    Level.WorldRegion.NotLoaded)));
                        }
                    }
                    else
                    {
                        // Otherwise the collider is wider and shallower: x 283 to 348 and y 105 to
                        // 130. Ten effects with i from 0 to 9 run from x 289 to 343 on y 127.
                        xBag.AddCollider(new BoxCollider(new Rectangle(283, 105, 65, 25)));
                        for (int i = 0; i <= 9; i++)
                        {
                            xBag.AddBlockadeEffect(
                                _EffectMaster_AddEffect(new SortedAnimated(
                                    new Vector2((289 + i * 6), 127), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion),
                                    RenderMaster.SubRenderLayer.Unregistered,
                                    Level.WorldRegion.NotLoaded)));
                        }
                    }
                }
                // The standard east blockade follows the same rule: it needs an east neighbour and
                // no RoomVarianceF. The collider covers x 542 to 582 and y 164 to 221.
                if (xRoom.xEast != null && !xRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceF))
                {
                    xBag.AddCollider(new BoxCollider(new Rectangle(542, 164, 40, 57)));
                    // Six effects step down by 7 from y 173 to 208. The ends sit at x 547 and the
                    // middle four at x 545.
                    xBag.AddBlockadeEffect(
                        _EffectMaster_AddEffect(new SortedAnimated(
                            new Vector2(547, 173), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion),
                            RenderMaster.SubRenderLayer.Unregistered,
                            Level.WorldRegion.NotLoaded)));
                    xBag.AddBlockadeEffect(
                        _EffectMaster_AddEffect(new SortedAnimated(
                            new Vector2(545, 180), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion),
                            RenderMaster.SubRenderLayer.Unregistered,
                            Level.WorldRegion.NotLoaded)));
                    xBag.AddBlockadeEffect(
                        _EffectMaster_AddEffect(new SortedAnimated(
                            new Vector2(545, 187), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion),
                            RenderMaster.SubRenderLayer.Unregistered,
                            Level.WorldRegion.NotLoaded)));
                    xBag.AddBlockadeEffect(
                        _EffectMaster_AddEffect(new SortedAnimated(
                            new Vector2(545, 194), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion),
                            RenderMaster.SubRenderLayer.Unregistered,
                            Level.WorldRegion.NotLoaded)));
                    xBag.AddBlockadeEffect(
                        _EffectMaster_AddEffect(new SortedAnimated(
                            new Vector2(545, 201), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion),
                            RenderMaster.SubRenderLayer.Unregistered,
                            Level.WorldRegion.NotLoaded)));
                    xBag.AddBlockadeEffect(
                        _EffectMaster_AddEffect(new SortedAnimated(
                            new Vector2(547, 208), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion),
                            RenderMaster.SubRenderLayer.Unregistered,
                            Level.WorldRegion.NotLoaded)));
                }
                // The standard south blockade needs a south neighbour and no RoomVarianceG. The
                // collider covers x 285 to 354 and y 304 to 335. Nine effects with i from 0 to 8
                // run from x 295 to 343 on y 308.
                if (xRoom.xSouth != null && !xRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceG))
                {
                    xBag.AddCollider(new BoxCollider(new Rectangle(285, 304, 69, 31)));
                    for (int i = 0; i <= 8; i++)
                    {
                        xBag.AddBlockadeEffect(
                            _EffectMaster_AddEffect(new SortedAnimated(
                                new Vector2(295 + i * 6, 308), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion),
                                RenderMaster.SubRenderLayer.Unregistered,
                                Level.WorldRegion.NotLoaded)));
                    }
                }
                // The standard west blockade needs a west neighbour and no RoomVarianceH. The
                // collider covers x 73 to 97 and y 166 to 220.
                if (xRoom.xWest != null && !xRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceH))
                {
                    xBag.AddCollider(new BoxCollider(new Rectangle(73, 166, 24, 54)));
                    // Six effects step down by 7 from y 173 to 208. The ends sit at x 91 and the
                    // middle four at x 93, mirroring the east column's bow.
                    xBag.AddBlockadeEffect(
                        _EffectMaster_AddEffect(new SortedAnimated(
                            new Vector2(91, 173), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion),
                            RenderMaster.SubRenderLayer.Unregistered,
                            Level.WorldRegion.NotLoaded)));
                    xBag.AddBlockadeEffect(
                        _EffectMaster_AddEffect(new SortedAnimated(
                            new Vector2(93, 180), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion),
                            RenderMaster.SubRenderLayer.Unregistered,
                            Level.WorldRegion.NotLoaded)));
                    xBag.AddBlockadeEffect(
                        _EffectMaster_AddEffect(new SortedAnimated(
                            new Vector2(93, 187), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion),
                            RenderMaster.SubRenderLayer.Unregistered,
                            Level.WorldRegion.NotLoaded)));
                    xBag.AddBlockadeEffect(
                        _EffectMaster_AddEffect(new SortedAnimated(
                            new Vector2(93, 194), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion),
                            RenderMaster.SubRenderLayer.Unregistered,
                            Level.WorldRegion.NotLoaded)));
                    xBag.AddBlockadeEffect(
                        _EffectMaster_AddEffect(new SortedAnimated(
                            new Vector2(93, 201), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion),
                            RenderMaster.SubRenderLayer.Unregistered,
                            Level.WorldRegion.NotLoaded)));
                    xBag.AddBlockadeEffect(
                        _EffectMaster_AddEffect(new SortedAnimated(
                            new Vector2(91, 208), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion),
                            RenderMaster.SubRenderLayer.Unregistered,
                            Level.WorldRegion.NotLoaded)));
                }
                // Ends the per-door path, so rooms without RoomVarianceL never reach the
                // seed-based layout below.
                return;
            }
            // The hundreds digit of the room's own seed picks the side-wall shape. For example,
            // 1234 / 100 = 12 and 12 % 2 = 0, while 1350 gives 13 and then 1. Integer division
            // truncates toward zero, so -150 gives -1 and then -1, which takes the else branch.
            // The value is computed before the north test but is only used when there is no north
            // neighbour.
            int iSeed = (xRoom.iRandSeed / 100) % 2;
            // With a north neighbour, both the north and south exits are walled whatever the seed
            // and bHorizontal are, and the method returns. The side walls are then never placed.
            if (xRoom.xNorth != null)
            {
                // The north collider covers x 289 to 353 and y 91 to 114. Five region effects sit
                // at x 308 to 332, stepping by 6, on y 112.
                xBag.AddCollider(new BoxCollider(new Rectangle(289, 91, 64, 23)));
                for (int i = 0; i <= 4; i++)
                {
                    xBag.AddBlockadeEffect(
                        _EffectMaster_AddEffect(new SortedAnimated(
                            new Vector2(308 + i * 6, 112), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                }

                // The south collider covers x 277 to 366 and y 289 to 326. It is added without
                // testing xSouth, since only the north neighbour was checked.
                xBag.AddCollider(new BoxCollider(new Rectangle(277, 289, 89, 37)));
                // Nine fixed spear-fence effects are built from base points each shifted 2 left.
                // For example, 297 minus 2 gives 295, so the row spans x 295 to 343. The y values
                // of 293, 292, 291 (five times), 292 and 293 lift the middle of the row.
                xBag.AddBlockadeEffect(
                    _EffectMaster_AddEffect(new SortedAnimated(
                        new Vector2(297, 293) + new Vector2(-2, 0), SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small, RenderMaster.SubRenderLayer.Unregistered,
                        Level.WorldRegion.NotLoaded)));
                xBag.AddBlockadeEffect(
                    _EffectMaster_AddEffect(new SortedAnimated(
                        new Vector2(303, 292) + new Vector2(-2, 0), SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small, RenderMaster.SubRenderLayer.Unregistered,
                        Level.WorldRegion.NotLoaded)));
                xBag.AddBlockadeEffect(
                    _EffectMaster_AddEffect(new SortedAnimated(
                        new Vector2(309, 291) + new Vector2(-2, 0), SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small, RenderMaster.SubRenderLayer.Unregistered,
                        Level.WorldRegion.NotLoaded)));
                xBag.AddBlockadeEffect(
                    _EffectMaster_AddEffect(new SortedAnimated(
                        new Vector2(315, 291) + new Vector2(-2, 0), SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small, RenderMaster.SubRenderLayer.Unregistered,
                        Level.WorldRegion.NotLoaded)));
                xBag.AddBlockadeEffect(
                    _EffectMaster_AddEffect(new SortedAnimated(
                        new Vector2(321, 291) + new Vector2(-2, 0), SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small, RenderMaster.SubRenderLayer.Unregistered,
                        Level.WorldRegion.NotLoaded)));
                xBag.AddBlockadeEffect(
                    _EffectMaster_AddEffect(new SortedAnimated(
                        new Vector2(327, 291) + new Vector2(-2, 0), SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small, RenderMaster.SubRenderLayer.Unregistered,
                        Level.WorldRegion.NotLoaded)));
                xBag.AddBlockadeEffect(
                    _EffectMaster_AddEffect(new SortedAnimated(
                        new Vector2(333, 291) + new Vector2(-2, 0), SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small, RenderMaster.SubRenderLayer.Unregistered,
                        Level.WorldRegion.NotLoaded)));
                xBag.AddBlockadeEffect(
                    _EffectMaster_AddEffect(new SortedAnimated(
                        new Vector2(339, 292) + new Vector2(-2, 0), SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small, RenderMaster.SubRenderLayer.Unregistered,
                        Level.WorldRegion.NotLoaded)));
                xBag.AddBlockadeEffect(
                    _EffectMaster_AddEffect(new SortedAnimated(
                        new Vector2(345, 293) + new Vector2(-2, 0), SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small, RenderMaster.SubRenderLayer.Unregistered,
                        Level.WorldRegion.NotLoaded)));
                // Returning here confines the side-wall layouts below to rooms without a north
                // neighbour.
                return;
            }
            // Without a north neighbour, both side walls are placed. Neither xEast nor xWest is
            // tested, and a seed value of 0 picks the wide pair.
            if (iSeed == 0)
            {
                // The left collider covers x 135 to 165 and y 143 to 226. Eight effects step down
                // by 5 from y 184 to 219. The ends sit at x 175 and the middle six at x 176.
                xBag.AddCollider(new BoxCollider(new Rectangle(135, 143, 30, 83)));
                xBag.AddBlockadeEffect(
                    _EffectMaster_AddEffect(new SortedAnimated(
                        new Vector2(175, 184), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered,
                        Level.WorldRegion.NotLoaded)));
                xBag.AddBlockadeEffect(
                    _EffectMaster_AddEffect(new SortedAnimated(
                        new Vector2(176, 189), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered,
                        Level.WorldRegion.NotLoaded)));
                xBag.AddBlockadeEffect(
                    _EffectMaster_AddEffect(new SortedAnimated(
                        new Vector2(176, 194), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered,
                        Level.WorldRegion.NotLoaded)));
                xBag.AddBlockadeEffect(
                    _EffectMaster_AddEffect(new SortedAnimated(
                        new Vector2(176, 199), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered,
                        Level.WorldRegion.NotLoaded)));
                xBag.AddBlockadeEffect(
                    _EffectMaster_AddEffect(new SortedAnimated(
                        new Vector2(176, 204), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered,
                        Level.WorldRegion.NotLoaded)));
                xBag.AddBlockadeEffect(
                    _EffectMaster_AddEffect(new SortedAnimated(
                        new Vector2(176, 209), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered,
                        Level.WorldRegion.NotLoaded)));
                xBag.AddBlockadeEffect(
                    _EffectMaster_AddEffect(new SortedAnimated(
                        new Vector2(176, 214), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered,
                        Level.WorldRegion.NotLoaded)));
                xBag.AddBlockadeEffect(
                    _EffectMaster_AddEffect(new SortedAnimated(
                        new Vector2(175, 219), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered,
                        Level.WorldRegion.NotLoaded)));
                // The right side mirrors the left about x 320. The collider starts at 640 minus
                // 165, which is 475. The effect x values of 465 and 464 are 640 minus 175 and 640
                // minus 176, on the same y values.
                xBag.AddCollider(new BoxCollider(new Rectangle(475, 143, 30, 83)));
                xBag.AddBlockadeEffect(
                    _EffectMaster_AddEffect(new SortedAnimated(
                        new Vector2(465, 184), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered,
                        Level.WorldRegion.NotLoaded)));
                xBag.AddBlockadeEffect(
                    _EffectMaster_AddEffect(new SortedAnimated(
                        new Vector2(464, 189), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered,
                        Level.WorldRegion.NotLoaded)));
                xBag.AddBlockadeEffect(
                    _EffectMaster_AddEffect(new SortedAnimated(
                        new Vector2(464, 194), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered,
                        Level.WorldRegion.NotLoaded)));
                xBag.AddBlockadeEffect(
                    _EffectMaster_AddEffect(new SortedAnimated(
                        new Vector2(464, 199), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered,
                        Level.WorldRegion.NotLoaded)));
                xBag.AddBlockadeEffect(
                    _EffectMaster_AddEffect(new SortedAnimated(
                        new Vector2(464, 204), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered,
                        Level.WorldRegion.NotLoaded)));
                xBag.AddBlockadeEffect(
                    _EffectMaster_AddEffect(new SortedAnimated(
                        new Vector2(464, 209), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered,
                        Level.WorldRegion.NotLoaded)));
                xBag.AddBlockadeEffect(
                    _EffectMaster_AddEffect(new SortedAnimated(
                        new Vector2(464, 214), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered,
                        Level.WorldRegion.NotLoaded)));
                xBag.AddBlockadeEffect(
                    _EffectMaster_AddEffect(new SortedAnimated(
                        new Vector2(465, 219), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered,
                        Level.WorldRegion.NotLoaded)));
            }
            else
            {
                // Any other seed value gives narrower walls: a 14 by 60 collider at x 151 to 165
                // and y 159 to 219. The eight effects reuse the wide layout's base points shifted
                // by (-17, -14). For example, (175, 184) becomes (158, 170) and (175, 219) becomes
                // (158, 205).
                xBag.AddCollider(new BoxCollider(new Rectangle(151, 159, 14, 60)));
                xBag.AddBlockadeEffect(
                    _EffectMaster_AddEffect(new SortedAnimated(
                        new Vector2(175, 184) + new Vector2(-17, -14), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered,
                        Level.WorldRegion.NotLoaded)));
                xBag.AddBlockadeEffect(
                    _EffectMaster_AddEffect(new SortedAnimated(
                        new Vector2(176, 189) + new Vector2(-17, -14), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered,
                        Level.WorldRegion.NotLoaded)));
                xBag.AddBlockadeEffect(
                    _EffectMaster_AddEffect(new SortedAnimated(
                        new Vector2(176, 194) + new Vector2(-17, -14), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered,
                        Level.WorldRegion.NotLoaded)));
                xBag.AddBlockadeEffect(
                    _EffectMaster_AddEffect(new SortedAnimated(
                        new Vector2(176, 199) + new Vector2(-17, -14), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered,
                        Level.WorldRegion.NotLoaded)));
                xBag.AddBlockadeEffect(
                    _EffectMaster_AddEffect(new SortedAnimated(
                        new Vector2(176, 204) + new Vector2(-17, -14), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered,
                        Level.WorldRegion.NotLoaded)));
                xBag.AddBlockadeEffect(
                    _EffectMaster_AddEffect(new SortedAnimated(
                        new Vector2(176, 209) + new Vector2(-17, -14), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered,
                        Level.WorldRegion.NotLoaded)));
                xBag.AddBlockadeEffect(
                    _EffectMaster_AddEffect(new SortedAnimated(
                        new Vector2(176, 214) + new Vector2(-17, -14), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered,
                        Level.WorldRegion.NotLoaded)));
                xBag.AddBlockadeEffect(
                    _EffectMaster_AddEffect(new SortedAnimated(
                        new Vector2(175, 219) + new Vector2(-17, -14), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered,
                        Level.WorldRegion.NotLoaded)));
                // The right narrow wall mirrors the left about x 320: 640 minus 165 gives the
                // collider x of 475. Its effects use the mirrored shift of (17, -14), so (465,
                // 184) becomes (482, 170) and (465, 219) becomes (482, 205).
                xBag.AddCollider(new BoxCollider(new Rectangle(475, 159, 14, 60)));
                xBag.AddBlockadeEffect(
                    _EffectMaster_AddEffect(new SortedAnimated(
                        new Vector2(465, 184) + new Vector2(17, -14), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered,
                        Level.WorldRegion.NotLoaded)));
                xBag.AddBlockadeEffect(
                    _EffectMaster_AddEffect(new SortedAnimated(
                        new Vector2(464, 189) + new Vector2(17, -14), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered,
                        Level.WorldRegion.NotLoaded)));
                xBag.AddBlockadeEffect(
                    _EffectMaster_AddEffect(new SortedAnimated(
                        new Vector2(464, 194) + new Vector2(17, -14), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered,
                        Level.WorldRegion.NotLoaded)));
                xBag.AddBlockadeEffect(
                    _EffectMaster_AddEffect(new SortedAnimated(
                        new Vector2(464, 199) + new Vector2(17, -14), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered,
                        Level.WorldRegion.NotLoaded)));
                xBag.AddBlockadeEffect(
                    _EffectMaster_AddEffect(new SortedAnimated(
                        new Vector2(464, 204) + new Vector2(17, -14), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered,
                        Level.WorldRegion.NotLoaded)));
                xBag.AddBlockadeEffect(
                    _EffectMaster_AddEffect(new SortedAnimated(
                        new Vector2(464, 209) + new Vector2(17, -14), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered,
                        Level.WorldRegion.NotLoaded)));
                xBag.AddBlockadeEffect(
                    _EffectMaster_AddEffect(new SortedAnimated(
                        new Vector2(464, 214) + new Vector2(17, -14), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered,
                        Level.WorldRegion.NotLoaded)));
                xBag.AddBlockadeEffect(
                    _EffectMaster_AddEffect(new SortedAnimated(
                        new Vector2(465, 219) + new Vector2(17, -14), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered,
                        Level.WorldRegion.NotLoaded)));
            }
        }
    }
}
