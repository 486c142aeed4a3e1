/*
 * Places seasonal blockades in rogue-like rooms, choosing a layout from a variant number and the
 * current room's neighbor links. The first method puts a box collider and a set of region-specific
 * blockade animations at each doorway that leads to a neighbor, and hands them to a gates bagman;
 * it creates and registers that bagman when neither the caller nor the entity master supplies one.
 * The second method walls in a start room: it registers static colliders on sides with no neighbor
 * and always blocks the south exit. Both read the current room and region from the rogue-like
 * session, so that session state must be set first.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SoG
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        #region Season Event Adjustment - Spear Blockade
        /// <summary>
        /// Blockades are added only for sides whose neighbor link is non-null. iVariant picks one
        /// of three coordinate sets (0, 1 or 2), and xBagToUse, when non-null, receives every
        /// collider and effect. Boss rooms get no blockades, but the bag lookup or creation below
        /// still runs for them.
        /// </summary>
        public void _RogueLike_SeasonChangeSpearBlockades(int iVariant, Bagmen.OpenGatesAtRoomClear xBagToUse = null)
        {
            RogueLikeMode.Room xRoom = this.xGameSessionData.xRogueLikeSession.xCurrentRoom;

            // The fallback paths assign OpenGatesAtEnemyClear instances to this
            // OpenGatesAtRoomClear variable, which compiles only because the former type derives
            // from the latter.
            Bagmen.OpenGatesAtRoomClear xBag;
            if (xBagToUse != null)
                xBag = xBagToUse;
            else
            {
                // An enemy-clear bagman that the entity master already holds is reused, so
                // blockades from earlier calls and from this call end up in one bag.
                Bagmen.OpenGatesAtEnemyClear xBagForGates = _EntityMaster_GetBagmanOfType<Bagmen.OpenGatesAtEnemyClear>();

                if (xBagForGates != null)
                    xBag = xBagForGates;
                else
                {
                    xBag = new Bagmen.OpenGatesAtEnemyClear();
                    // A new bag is registered with the entity master under the enemy-clear ID
                    // before any collider or effect is added to it.
                    _EntityMaster_AddBagman(xBag, (byte)Bagmen.IDs.OpenGatesAtEnemyClear);
                }
            }

            // Mesido event rooms use a fixed layout that ignores iVariant and blocks only the east
            // doorway. The static layer override set in the normal-room branch is not applied
            // here.
            if (xRoom.enEvent == RogueLikeMode.Room.EventTypes.SaveNPC_Mesido)
            {
                #region Mesido House
                if (this.xGameSessionData.xRogueLikeSession.xCurrentRoom.xEast != null)
                {
                    // XNA rectangles are x, y, width, height, so this box spans x 560 to 617 and y
                    // 169 to 237. The five animations below stand at x 557 to 559 and y 190 to
                    // 218, in steps of 7.
                    xBag.AddCollider(new BoxCollider(new Rectangle(560, 169, 58, 69)));

                    // Each animation is registered with the effect master, and the effect it
                    // returns is passed to the bag. The bag therefore holds both the collider and
                    // the visuals of this doorway. The sprite comes from the session's current
                    // region.
                    xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(559, 190), RogueLikeMode.GetBlockadeEffect(this.xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(557, 197), RogueLikeMode.GetBlockadeEffect(this.xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(557, 204), RogueLikeMode.GetBlockadeEffect(this.xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(557, 211), RogueLikeMode.GetBlockadeEffect(this.xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(559, 218), RogueLikeMode.GetBlockadeEffect(this.xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                }
                #endregion
            }
            #region Normal Room
            else if (xRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.None)
            {
                // A BlockAll layer mask is forced onto static colliders for everything in this
                // branch and is reset at its end. A return added in between would leave the
                // override set.
                CollisionMaster.ForceAddColliderLayerToStatic = Utility.CreateIntMask((byte)ColliderLayer.BlockAll);

                // Each of variants 0, 1 and 2 has its own doorway coordinates. Any other value
                // adds nothing, but it still sets and clears the layer override.
                if (iVariant == 0)
                {
                    if (this.xGameSessionData.xRogueLikeSession.xCurrentRoom.xNorth != null)
                    {
                        xBag.AddCollider(new BoxCollider(new Rectangle(289, 65, 63, 54)));
                        // Seven animations, with i from 0 to 6, step 7 pixels in x (299, 306, …
                        // 341), forming a row across the north doorway at y 117.
                        for (int i = 0; i <= 6; ++i)
                        {
                            xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(299 + (i * 7), 117), RogueLikeMode.GetBlockadeEffect(this.xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                        }
                    }
                    // East and west doorways get five animations in a column stepping 8 pixels up,
                    // from y 225 to 193. The top and bottom animations sit 2 pixels off the middle
                    // three in x (450 against 448), which bends the column slightly.
                    if (this.xGameSessionData.xRogueLikeSession.xCurrentRoom.xEast != null)
                    {
                        xBag.AddCollider(new BoxCollider(new Rectangle(448, 168, 135, 69)));
                        xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(450, 225), RogueLikeMode.GetBlockadeEffect(this.xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                        xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(448, 217), RogueLikeMode.GetBlockadeEffect(this.xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                        xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(448, 209), RogueLikeMode.GetBlockadeEffect(this.xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                        xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(448, 201), RogueLikeMode.GetBlockadeEffect(this.xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                        xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(450, 193), RogueLikeMode.GetBlockadeEffect(this.xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    }
                    if (this.xGameSessionData.xRogueLikeSession.xCurrentRoom.xSouth != null)
                    {
                        xBag.AddCollider(new BoxCollider(new Rectangle(287, 316, 66, 35)));
                        for (int i = 0; i <= 6; ++i)
                        {
                            // The y offset subtracts 1 for i from 1 to 5. The two end animations
                            // therefore sit at y 321 and the five middle ones at 320, while x runs
                            // from 299 to 341 as in the north row.
                            xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(299 + (i * 7), 321 - ((i >= 1 && i <= 5) ? 1 : 0)), RogueLikeMode.GetBlockadeEffect(this.xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                        }
                    }
                    if (this.xGameSessionData.xRogueLikeSession.xCurrentRoom.xWest != null)
                    {
                        // The west box spans x 92 to 192, so it ends right where its animations
                        // stand, at x 190 to 192.
                        xBag.AddCollider(new BoxCollider(new Rectangle(92, 179, 101, 52)));
                        xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(190, 225), RogueLikeMode.GetBlockadeEffect(this.xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                        xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(192, 217), RogueLikeMode.GetBlockadeEffect(this.xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                        xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(192, 209), RogueLikeMode.GetBlockadeEffect(this.xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                        xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(192, 201), RogueLikeMode.GetBlockadeEffect(this.xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                        xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(190, 193), RogueLikeMode.GetBlockadeEffect(this.xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    }
                }
                else if (iVariant == 1)
                {
                    // Variant 1's north box (284, 78, 73, 51) is also used by variant 2. Its
                    // animation row sits at y 127, ten pixels lower than in variant 0.
                    if (this.xGameSessionData.xRogueLikeSession.xCurrentRoom.xNorth != null)
                    {
                        xBag.AddCollider(new BoxCollider(new Rectangle(284, 78, 73, 51)));
                        for (int i = 0; i <= 6; ++i)
                        {
                            xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(299 + (i * 7), 127), RogueLikeMode.GetBlockadeEffect(this.xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                        }
                    }
                    if (this.xGameSessionData.xRogueLikeSession.xCurrentRoom.xEast != null)
                    {
                        // Variant 1 moves the east doorway outward. The box spans x 478 to 602,
                        // and the animation column stands at x 478 to 480 instead of 448 to 450.
                        xBag.AddCollider(new BoxCollider(new Rectangle(478, 181, 125, 51)));
                        xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(480, 225), RogueLikeMode.GetBlockadeEffect(this.xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                        xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(478, 217), RogueLikeMode.GetBlockadeEffect(this.xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                        xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(478, 209), RogueLikeMode.GetBlockadeEffect(this.xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                        xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(478, 201), RogueLikeMode.GetBlockadeEffect(this.xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                        xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(480, 193), RogueLikeMode.GetBlockadeEffect(this.xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    }
                    if (this.xGameSessionData.xRogueLikeSession.xCurrentRoom.xSouth != null)
                    {
                        // The south box widens from one variant to the next: 66 wide in variant 0,
                        // 97 here and 124 in variant 2. The seven-animation row keeps the same
                        // positions in all three.
                        xBag.AddCollider(new BoxCollider(new Rectangle(275, 317, 97, 43)));
                        for (int i = 0; i <= 6; ++i)
                        {
                            xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(299 + (i * 7), 321 - ((i >= 1 && i <= 5) ? 1 : 0)), RogueLikeMode.GetBlockadeEffect(this.xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                        }
                    }
                    if (this.xGameSessionData.xRogueLikeSession.xCurrentRoom.xWest != null)
                    {
                        // The west box spans x 30 to 162, and its animation column at x 159 to 161
                        // sits at the inner end.
                        xBag.AddCollider(new BoxCollider(new Rectangle(30, 179, 133, 54)));
                        xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(159, 225), RogueLikeMode.GetBlockadeEffect(this.xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                        xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(161, 217), RogueLikeMode.GetBlockadeEffect(this.xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                        xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(161, 209), RogueLikeMode.GetBlockadeEffect(this.xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                        xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(161, 201), RogueLikeMode.GetBlockadeEffect(this.xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                        xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(159, 193), RogueLikeMode.GetBlockadeEffect(this.xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    }
                }
                else if (iVariant == 2)
                {
                    if (this.xGameSessionData.xRogueLikeSession.xCurrentRoom.xNorth != null)
                    {
                        xBag.AddCollider(new BoxCollider(new Rectangle(284, 78, 73, 51)));
                        for (int i = 0; i <= 6; ++i)
                        {
                            xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(299 + (i * 7), 127), RogueLikeMode.GetBlockadeEffect(this.xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                        }
                    }
                    if (this.xGameSessionData.xRogueLikeSession.xCurrentRoom.xEast != null)
                    {
                        // Variant 2 puts the doorways nearest the room edges. The east box spans x
                        // 563 to 639 and the west box starts at x 0.
                        xBag.AddCollider(new BoxCollider(new Rectangle(563, 182, 77, 53)));
                        xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(565, 225), RogueLikeMode.GetBlockadeEffect(this.xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                        xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(563, 217), RogueLikeMode.GetBlockadeEffect(this.xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                        xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(563, 209), RogueLikeMode.GetBlockadeEffect(this.xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                        xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(563, 201), RogueLikeMode.GetBlockadeEffect(this.xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                        xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(565, 193), RogueLikeMode.GetBlockadeEffect(this.xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    }
                    if (this.xGameSessionData.xRogueLikeSession.xCurrentRoom.xSouth != null)
                    {
                        xBag.AddCollider(new BoxCollider(new Rectangle(257, 317, 124, 43)));
                        for (int i = 0; i <= 6; ++i)
                        {
                            xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(299 + (i * 7), 321 - ((i >= 1 && i <= 5) ? 1 : 0)), RogueLikeMode.GetBlockadeEffect(this.xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                        }
                    }
                    if (this.xGameSessionData.xRogueLikeSession.xCurrentRoom.xWest != null)
                    {
                        xBag.AddCollider(new BoxCollider(new Rectangle(0, 180, 79, 52)));
                        xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(75, 225), RogueLikeMode.GetBlockadeEffect(this.xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                        xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(77, 217), RogueLikeMode.GetBlockadeEffect(this.xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                        xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(77, 209), RogueLikeMode.GetBlockadeEffect(this.xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                        xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(77, 201), RogueLikeMode.GetBlockadeEffect(this.xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                        xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(new Vector2(75, 193), RogueLikeMode.GetBlockadeEffect(this.xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    }
                    else
                    {
                        // Only variant 2 handles a missing west neighbor. It registers the same
                        // west rectangle directly with the collision master, and the BlockAll
                        // override is still active at that point. This collider is not added to
                        // the bag.
                        this.xCollisionMaster.RegisterStaticCollider(new BoxCollider(0, 180, 79, 52));
                    }
                }

                // The override is reset to 0 so that it covers only the colliders registered in
                // this branch.
                CollisionMaster.ForceAddColliderLayerToStatic = 0;
            }
            #endregion
        }
        #endregion

        #region Season Event Adjustment - Startroom Forcefields
        /// <summary>
        /// The start room is walled in rather than gated. Colliders go straight to the collision
        /// master, and the south exit is always blocked. Boss rooms get nothing. No layer override
        /// is set here, unlike in the spear blockade method.
        /// </summary>
        public void _RogueLike_SeasonChangeStartroomForcefields(int iVariant, Bagmen.OpenGatesAtRoomClear xBagToUse = null)
        {
            RogueLikeMode.Room xRoom = this.xGameSessionData.xRogueLikeSession.xCurrentRoom;

            Bagmen.OpenGatesAtRoomClear xBag;
            if (xBagToUse != null)
                xBag = xBagToUse;
            else if (!this.xEntityMaster.dbyxBagmen.ContainsKey((byte)Bagmen.IDs.OpenGatesAtRoomClear))
            {
                xBag = new Bagmen.OpenGatesAtEnemyClear();
                _EntityMaster_AddBagman(xBag, (byte)Bagmen.IDs.OpenGatesAtRoomClear);
            }
            else
                xBag = this.xEntityMaster.dbyxBagmen[(byte)Bagmen.IDs.OpenGatesAtRoomClear] as Bagmen.OpenGatesAtRoomClear;


            #region Normal Room
            if (xRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.None)
            {
                // Variants above 2 wrap: 3 acts as 0 and 4 as 1. C# keeps the sign of the left
                // operand, so -1 % 3 is -1, and a negative variant matches no branch and adds
                // nothing.
                iVariant = iVariant % 3;

                if (iVariant == 0)
                {
                    // A side with no neighbor gets a static collider; a side with a neighbor stays
                    // open. Variant 0's north box is broad, spanning x 191 to 449 and y 43 to 115.
                    if (xRoom.xNorth == null)
                        this.xCollisionMaster.RegisterStaticCollider(new BoxCollider(191, 43, 259, 73));
                    // Variant 0's east and west walls are tall boxes, 225 and 227 high, that cover
                    // that whole side of the room instead of a single doorway.
                    if (xRoom.xEast == null)
                        this.xCollisionMaster.RegisterStaticCollider(new BoxCollider(448, 101, 81, 225));

                    // The south exit is blocked whether or not xSouth is set. It uses the same
                    // rectangle and seven-animation row as variant 0 of the spear blockades, but
                    // neither the collider nor the effects go to any bag.
                    this.xCollisionMaster.RegisterStaticCollider(new BoxCollider(new Rectangle(287, 316, 66, 35)));
                    for (int i = 0; i <= 6; ++i)
                        _EffectMaster_AddEffect(new SortedAnimated(new Vector2(299 + (i * 7), 321 - ((i >= 1 && i <= 5) ? 1 : 0)), RogueLikeMode.GetBlockadeEffect(this.xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    if (xRoom.xWest == null)
                        this.xCollisionMaster.RegisterStaticCollider(new BoxCollider(88, 100, 105, 227));
                }
                else if (iVariant == 1)
                {
                    // Variants 1 and 2 share this north box, which spans x 153 to 500 and y 76 to
                    // 126.
                    if (xRoom.xNorth == null)
                        this.xCollisionMaster.RegisterStaticCollider(new BoxCollider(153, 76, 348, 51));
                    // The east box matches the variant 1 east rectangle of the spear blockades, so
                    // here it closes a doorway that has no neighbor.
                    if (xRoom.xEast == null)
                        this.xCollisionMaster.RegisterStaticCollider(new BoxCollider(478, 181, 125, 51));

                    // This is the same south rectangle as variant 1 of the spear blockades, x 275
                    // to 371.
                    this.xCollisionMaster.RegisterStaticCollider(new BoxCollider(new Rectangle(275, 317, 97, 43)));
                    for (int i = 0; i <= 6; ++i)
                        _EffectMaster_AddEffect(new SortedAnimated(new Vector2(299 + (i * 7), 321 - ((i >= 1 && i <= 5) ? 1 : 0)), RogueLikeMode.GetBlockadeEffect(this.xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    // The west box matches the variant 1 west rectangle of the spear blockades, x
                    // 30 to 162.
                    if (xRoom.xWest == null)
                        this.xCollisionMaster.RegisterStaticCollider(new BoxCollider(30, 179, 133, 54));
                }
                else if (iVariant == 2)
                {
                    if (xRoom.xNorth == null)
                        this.xCollisionMaster.RegisterStaticCollider(new BoxCollider(153, 76, 348, 51));
                    // The east box matches the variant 2 east rectangle of the spear blockades, x
                    // 563 to 639.
                    if (xRoom.xEast == null)
                        this.xCollisionMaster.RegisterStaticCollider(new BoxCollider(563, 182, 77, 53));
                    
                    // This is the variant 2 south rectangle, 124 wide (x 257 to 380), the widest
                    // of the three south blocks. The animation row is unchanged.
                    this.xCollisionMaster.RegisterStaticCollider(new BoxCollider(257, 317, 124, 43));
                    for (int i = 0; i <= 6; ++i)
                        _EffectMaster_AddEffect(new SortedAnimated(new Vector2(299 + (i * 7), 321 - ((i >= 1 && i <= 5) ? 1 : 0)), RogueLikeMode.GetBlockadeEffect(this.xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    // The west box is the same rectangle that the spear blockade's variant 2
                    // registers when the room has no west neighbor.
                    if (xRoom.xWest == null)
                        this.xCollisionMaster.RegisterStaticCollider(new BoxCollider(0, 180, 79, 52));
                }
            }
            #endregion
        }
        #endregion
    }
}
