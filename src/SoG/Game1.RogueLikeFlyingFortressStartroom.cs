/*
 * Places force-field blockades for the rogue-like Flying Fortress start room, each pairing one box
 * collider with a row of animated blockade effects drawn over it. The first method checks the
 * current room, picks one of five fixed layouts in room coordinates and registers its collider
 * straight with the collision master. The second builds a blockade relative to a door position for
 * one of four direction codes and passes the collider and every effect to the given bag. Both
 * methods ask the session's current region for the effect animation, so the same layout can look
 * different from one region to the next.
 */
using System.IO.Compression;
using System.Runtime.InteropServices;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

#region EoF New Stuff but put here for easier organization

namespace SoG
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        #region RogueLikeMode FlyingFortress StartRoomForceFields

        /// <summary>
        /// Special StartRoom for Flying Fortres
        /// In Secrets Of Elmevo, after getting to the startroom, you enter several Forcefields
        /// </summary>
        /// <param name="xBagToUse">OPTIONAL</param>
        public void _RogueLike_FlyingFortressStartroomForcefields(int iVariant, Bagmen.OpenGatesAtRoomClear xBagToUse = null)
        {
            // The current room is read from the rogue-like session, which must be non-null by the
            // time this runs, since its members are read with no null check.
            RogueLikeMode.Room _xRoom = xGameSessionData.xRogueLikeSession.xCurrentRoom;
            // Any boss encounter other than None ends the method before a collider or effect is
            // made, so boss rooms get no start-room force field.
            if (_xRoom.enBossEncounter != RogueLikeMode.Room.BossEncounters.None)
                return;

            // Folds any variant into a layout index, e.g. 7 % 5 = 2 selects the third layout. C#
            // keeps the sign of the dividend, so a negative variant such as -1 stays -1, matches
            // no case, and nothing is placed.
            iVariant %= 5;

            //Place colliders and forcefield animated effects
            switch (iVariant)
            {
                // In every layout, one static collider 150 pixels tall blocks the passage, and
                // four effects placed about 12 to 14 pixels apart cover its width. The two outer
                // effects sit two or three pixels lower than the inner pair, so the row bows
                // slightly.
                case 0:
                    {
                        // The collider is registered directly and is not kept in any field or bag
                        // here, so this method creates no handle through which it could be removed
                        // later.
                        xCollisionMaster.RegisterStaticCollider(new BoxCollider(new Rectangle(279, 287,   84, 150)));

                        // Covers x 279 to 362 from a rectangle at 279 that is 84 wide. The effects
                        // at x 300, 313, 326 and 340 sit inside that span, and GetBlockadeEffect
                        // is called again for each one with the current region.
                        _EffectMaster_AddEffect(new SortedAnimated(new Vector2(300, 294),     RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered));
                        _EffectMaster_AddEffect(new SortedAnimated(new Vector2(313, 292),     RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered));
                        _EffectMaster_AddEffect(new SortedAnimated(new Vector2(326, 292),     RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered));
                        _EffectMaster_AddEffect(new SortedAnimated(new Vector2(340, 294),     RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered));    

                    } break;
                // Same pattern shifted left and down: the collider spans x 277 to 344, and the
                // effects run from x 290 to 330.
                case 1:
                    {
                        xCollisionMaster.RegisterStaticCollider(new BoxCollider(new Rectangle(277, 295,   68, 150)));

                        _EffectMaster_AddEffect(new SortedAnimated(new Vector2(290, 302),     RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered));                        
                        _EffectMaster_AddEffect(new SortedAnimated(new Vector2(303, 300),     RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered));                        
                        _EffectMaster_AddEffect(new SortedAnimated(new Vector2(317, 300),     RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered));                        
                        _EffectMaster_AddEffect(new SortedAnimated(new Vector2(330, 302),     RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered));                                            

                    } break;
                case 2:
                    {
                        // Collider spans x 345 to 414 (345 + 70 - 1). The effect row from 361 to
                        // 401 sits inside it.
                        xCollisionMaster.RegisterStaticCollider(new BoxCollider(new Rectangle(345, 288,   70, 150)));

                        _EffectMaster_AddEffect(new SortedAnimated(new Vector2(361, 296),     RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered));
                        _EffectMaster_AddEffect(new SortedAnimated(new Vector2(374, 294),     RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered));
                        _EffectMaster_AddEffect(new SortedAnimated(new Vector2(388, 294),     RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered));
                        _EffectMaster_AddEffect(new SortedAnimated(new Vector2(401, 296),     RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered));
                    } break;
                // The only layout placed much lower in the room: the collider starts at y 353
                // rather than around 285 to 295, and the four effects are spaced 12 pixels apart
                // instead of about 13.
                case 3:
                    {
                        xCollisionMaster.RegisterStaticCollider(new BoxCollider(new Rectangle(309, 353,   64, 150)));
                        
                        _EffectMaster_AddEffect(new SortedAnimated(new Vector2(325, 361),     RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered));
                        _EffectMaster_AddEffect(new SortedAnimated(new Vector2(337, 358),     RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered));
                        _EffectMaster_AddEffect(new SortedAnimated(new Vector2(349, 357),     RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered));                        
                        _EffectMaster_AddEffect(new SortedAnimated(new Vector2(361, 358),     RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered));                        

                    } break;
                case 4:
                    {
                        // The widest fixed blockade, 95 pixels (x 429 to 523), with its effects
                        // centred between x 452 and 491.
                        xCollisionMaster.RegisterStaticCollider(new BoxCollider(new Rectangle(429, 284,   95, 150)));

                        _EffectMaster_AddEffect(new SortedAnimated(new Vector2(452, 292),     RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered));
                        _EffectMaster_AddEffect(new SortedAnimated(new Vector2(465, 290),     RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered));
                        _EffectMaster_AddEffect(new SortedAnimated(new Vector2(478, 290),     RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered));                        
                        _EffectMaster_AddEffect(new SortedAnimated(new Vector2(491, 292),     RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered));                        

                    }break;
            }
        }

        /// <summary>
        /// Builds a door blockade from the door position and a direction code of 0 to 3; any other
        /// code adds nothing. Unlike the start-room method, the collider and each effect go to
        /// xBagToUse, which has no default here. A null bag throws NullReferenceException at the
        /// first AddCollider call, and by then no effect has been added yet.
        /// </summary>
        public void _RogueLike_FlyingFortressForcefields_SpawnForcefields(Vector2 v2DoorPos, int iDir, Bagmen.OpenGatesAtRoomClear xBagToUse)
        {
            // Direction 0 gives a short, wide box: 45 by 34 with its top 20 pixels above the door,
            // and four effects in a row just below the door point.
            if (iDir == 0)
            {
                // The collider corner casts each coordinate to int, which truncates, while the
                // effect positions below stay as floats. For a door at (100.7, 200.2) this gives
                // Rectangle(97, 180, 45, 34), but the first effect lands at (105.7, 207.2).
                xBagToUse.AddCollider(new BoxCollider(new Rectangle((int)v2DoorPos.X - 3, (int)v2DoorPos.Y - 20, 45, 34)));

                // _EffectMaster_AddEffect returns the effect it adds, so each effect is both
                // spawned in the effect master and recorded in the bag in one expression. The y
                // offsets 7, 10, 10, 7 make the two middle effects sit three pixels lower.
                xBagToUse.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(v2DoorPos + new Vector2(5, 7),      RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                xBagToUse.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(v2DoorPos + new Vector2(15, 10),      RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                xBagToUse.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(v2DoorPos + new Vector2(25, 10),      RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                xBagToUse.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(v2DoorPos + new Vector2(35, 7),      RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
            }
            else if (iDir == 1)
            {
                // Direction 1 blocks to the left of the door: the box spans x from door - 54 to
                // door, and y from door - 15 down 73 pixels.
                xBagToUse.AddCollider(new BoxCollider(new Rectangle((int)v2DoorPos.X - 54, (int)v2DoorPos.Y - 15, 55, 73)));

                // The four effects form a vertical column 11 pixels apart (y +5 to +38), and the
                // middle two sit three pixels further left at -48.
                xBagToUse.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(v2DoorPos + new Vector2(-45, 5),  RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                xBagToUse.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(v2DoorPos + new Vector2(-48, 16),  RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                xBagToUse.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(v2DoorPos + new Vector2(-48, 27),  RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                xBagToUse.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(v2DoorPos + new Vector2(-45, 38),  RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
            }
            else if (iDir == 2)
            {
                // Direction 2 is the widest door blockade: 97 by 70, starting 20 pixels left of
                // and 29 above the door. It is the only direction that uses five effects.
                xBagToUse.AddCollider(new BoxCollider(new Rectangle((int)v2DoorPos.X - 20, (int)v2DoorPos.Y - 29, 97, 70)));

                // The five effects run left to right from +3 to +59, about 13 to 15 pixels apart,
                // with the middle one highest at -24.
                xBagToUse.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(v2DoorPos + new Vector2(3, -21),  RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                xBagToUse.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(v2DoorPos + new Vector2(16, -23), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                xBagToUse.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(v2DoorPos + new Vector2(31, -24), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                xBagToUse.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(v2DoorPos + new Vector2(46, -23), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                xBagToUse.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(v2DoorPos + new Vector2(59, -21), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
            }
            else if (iDir == 3)
            {
                // Direction 3 places the box to the right of the door (x from door + 13 to door +
                // 54), the mirror image of direction 1.
                xBagToUse.AddCollider(new BoxCollider(new Rectangle((int)v2DoorPos.X + 13, (int)v2DoorPos.Y - 20, 42, 73)));

                // The column repeats direction 1's y offsets of 5, 16, 27 and 38 at positive x
                // offsets of 46 and 49, so the middle effects bulge outward to the right.
                xBagToUse.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(v2DoorPos + new Vector2(46, 5),   RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                xBagToUse.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(v2DoorPos + new Vector2(49, 16),  RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                xBagToUse.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(v2DoorPos + new Vector2(49, 27),  RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
                xBagToUse.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(v2DoorPos + new Vector2(46, 38),  RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered)));
            }
        }

        #endregion
    }
}
#endregion
