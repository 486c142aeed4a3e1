/*
 * Builds the scene for one room of the roguelike mode: a full-screen base colour, background
 * textures, static colliders, zoning fields that lead to neighbouring rooms, time rifts and
 * decoration, all driven by the current room and floor in the session data. The method branches
 * first on the room's boss encounter, with three dedicated boss layouts. Every other room is split
 * on the RoomVarianceL flag into an outdoor layout built edge by edge or an indoor layout picked
 * from the room seed. Most random picks come from a System.Random seeded with the room's
 * iRandSeed, so the order of its Next calls decides which variant each edge gets; some picks
 * instead read a neighbour's seed parity directly. The method also writes recBounds and
 * recSpawnRectangle back into the room and can move every player to a doorway, depending on which
 * entry point was used to arrive.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

using SoG.ContentCreation;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SoG
{
    public partial class Game1
    {

        /// <summary>
        /// Sets up the whole room in one pass by registering renderers, colliders, zoning fields,
        /// effects and entities with the engine's managers. The entry point stored in the current
        /// level (1 north, 2 east, 3 south, 4 west, going by the neighbour each value is paired
        /// with below) steers spawn rectangles, player placement and the age-change effect.
        /// </summary>
        public void _RogueLike_SetupTaiMingScene()
        {
            // Both references are read once and used throughout. The room object is also mutated
            // here: recBounds and, for most layouts, recSpawnRectangle are overwritten, so
            // anything that reads them must run after this method.
            RogueLikeMode.Room xCurrentRoom = xGameSessionData.xRogueLikeSession.xCurrentRoom;
            RogueLikeMode.Floor xCurrentFloor = xGameSessionData.xRogueLikeSession.xCurrentFloor;

            // BACKGROUND

            RectangleRenderComponent rrcBackground_Bottom = new RectangleRenderComponent(new Rectangle(0, 0, 640, 360), new Color(94, 182, 87));
            // A 640 by 360 green rectangle covers the whole view as the lowest background, so any
            // area that no texture covers shows this colour.
            xRenderMaster.RegisterBackground(rrcBackground_Bottom);

            // Relative content path shared by almost every texture and sprite file loaded below.
            // Assets are resolved through the region content manager by appending sub-paths such
            // as "Past/..." or "GSFs/...".
            string strBkgPath = "Bkg/ZoneX_RogueLike/Tai Ming/";

            // Zoning effect
            if ((xLevelMaster.xCurrentLevel.byUsedEntryPoint == 1 && (xCurrentRoom.xNorth != null && xCurrentRoom.xNorth.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceK) != xCurrentRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceK))) ||
                (xLevelMaster.xCurrentLevel.byUsedEntryPoint == 2 && (xCurrentRoom.xEast != null && xCurrentRoom.xEast.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceK) != xCurrentRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceK))) ||
                (xLevelMaster.xCurrentLevel.byUsedEntryPoint == 3 && (xCurrentRoom.xSouth != null && xCurrentRoom.xSouth.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceK) != xCurrentRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceK))) ||
                (xLevelMaster.xCurrentLevel.byUsedEntryPoint == 4 && (xCurrentRoom.xWest != null && xCurrentRoom.xWest.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceK) != xCurrentRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceK))))
            {
                // The condition maps the entry point to the neighbour on that side (1 north, 2
                // east, 3 south, 4 west). It adds this watcher only when that neighbour's
                // RoomVarianceK flag differs from this room's. For example, entering through entry
                // point 2 from an east room without the flag into a room with it triggers the
                // watcher; entering between two rooms that share the flag does not. A missing
                // neighbour on that side also skips it.
                Program.GetTheGame()._EntityMaster_AddWatcher(new Watchers.ZoningBetweenAgesInArcadeTaiMing(-0.003f, 0.06f), true);
            }

            // Sets a collider-layer mask built from layer index 30 before any static collider is
            // registered. The three boss branches set it back to 0 once their colliders are in, so
            // colliders they register in between are the ones created while this mask is set.
            CollisionMaster.ForceAddColliderLayerToStatic = Utility.CreateIntMask(new int[] { 30 });

            // Only receives the out value of the sprite-file loads in the first boss branch; each
            // load overwrites it and nothing in this method reads it afterwards.
            int iRandSpriteIterChoice1 = -1;

            #region Bosses

            // Boss rooms are matched by encounter type in this chain. Any other value, including
            // None and other boss types, falls through to the generic room code in the final else.
            if (xCurrentRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.CursedPriestess)
            {
                // The full arena background is one texture placed at the origin with zero offset,
                // so its pixel coordinates match the world coordinates used by the colliders and
                // zones below.
                StaticRenderComponent renderCursedPriestess = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>(strBkgPath + "CursedPriestessBkg"), new TransformComponent(Vector2.Zero));
                renderCursedPriestess.v2Offset = Vector2.Zero;
                xRenderMaster.RegisterBelowSorted(renderCursedPriestess);

                // Arena bounds span x 98 to 540 and y 128 to 293; the same rectangle is used in
                // the worm arena and in outdoor rooms.
                xCurrentRoom.recBounds = new Rectangle(98, 128, 442, 165);

                // The transfer zone sits at the top of the arena (x 309 to 328, y 103 to 116); its
                // last argument is 0, unlike the side exits that pass an entry point number.
                xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(309, 103, 19, 13), Level.ZoneEnum.RogueLike_Transfer, 0));


                // Encodes the bottom fence: -1 means no fence. 1 means a closed fence and 11 an
                // opening toward a south neighbour; only 11 is drawn in this branch, at the check
                // further down.
                int iBridgeTiles = -1;

                // Seeded with the room's own seed, so the same room yields the same corner and
                // wave choices every time it is built, provided the calls to Next stay in the same
                // order.
                System.Random rRand = new System.Random(xCurrentRoom.iRandSeed);

                // RoomVarianceG puts a house with a south exit at the bottom edge. The variant
                // depends on the south neighbour's seed parity rather than on rRand, so this
                // choice does not shift later random picks.
                if (xCurrentRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceG))
                {
                    if (xCurrentRoom.xSouth.iRandSeed % 2 == 0)
                    {
                        // Even-seed variant: house front at x 92 and its path at x 300, which
                        // lines up with the zoning strip at x 300 to 335 registered below.
                        _LoadObject_LoadArbitraryStatic(strBkgPath + "Past/House_ExitBottom01", new Vector2(92f, 254), new Vector2(0, 0), 120f);
                        _LoadObject_LoadArbitraryStatic(strBkgPath + "Past/House_ExitBottomPath", new Vector2(300f, 254), new Vector2(0, 0), 0f);

                        // The three boxes wall off the bottom edge, leaving a 35-unit gap between
                        // x 300 and 335. The third box closes the area below y 317 behind the
                        // doorway, so the only way through is the zoning strip.
                        xCollisionMaster.RegisterStaticCollider(new BoxCollider(52, 308, 248, 50));
                        xCollisionMaster.RegisterStaticCollider(new BoxCollider(335, 308, 248, 50));
                        xCollisionMaster.RegisterStaticCollider(new BoxCollider(288, 317, 65, 44));

                        // The last argument is the entry point the next room sees; leaving south
                        // passes 1, which this method treats elsewhere as arriving from the north
                        // side.
                        xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(300, 308, 35, 9), Level.ZoneEnum.RogueLike_ZoneSouth, 1));

                        // Entry point 3 means the players came back in through this bottom exit,
                        // so each player is moved to just above the doorway instead of the default
                        // spawn.
                        if (xLevelMaster.xCurrentLevel.byUsedEntryPoint == 3)
                        {
                            foreach (var kvp in dixPlayers)
                            {
                                // Position 319 is the doorway centre: the zone spans x 300 to 335,
                                // whose midpoint is 317.5.
                                kvp.Value.xEntity.xTransform.SetBoth(new Vector2(319f, 279f));
                            }
                        }
                    }
                    else
                    {
                        // Odd-seed variant: the house sits further left and its doorway lies at x
                        // 163 to 198 instead of 300 to 335.
                        _LoadObject_LoadArbitraryStatic(strBkgPath + "Past/House_ExitBottom02", new Vector2(71f, 254), new Vector2(0, 0), 120f);
                        _LoadObject_LoadArbitraryStatic(strBkgPath + "Past/House_ExitBottomPath", new Vector2(162, 254), new Vector2(0, 0), 0f);

                        // Walls cover x 0 to 164 and x 198 to 623, leaving the 163 to 198 doorway;
                        // the box from y 317 seals the area below it.
                        xCollisionMaster.RegisterStaticCollider(new BoxCollider(198, 308, 425, 50));
                        xCollisionMaster.RegisterStaticCollider(new BoxCollider(151, 317, 66, 43));
                        xCollisionMaster.RegisterStaticCollider(new BoxCollider(0, 308, 164 , 50));

                        xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(163, 308, 35, 9), Level.ZoneEnum.RogueLike_ZoneSouth, 1));

                        if (xLevelMaster.xCurrentLevel.byUsedEntryPoint == 3)
                        {
                            foreach (var kvp in dixPlayers)
                            {
                                // x 181 is close to the 180.5 midpoint of the 163 to 198 zone, and
                                // y 279 is above the zone's top at 308.
                                kvp.Value.xEntity.xTransform.SetBoth(new Vector2(181f, 279f));
                            }
                        }
                    }
                }

                // RoomVarianceC adds a river along the bottom with a bridge in the middle. It also
                // disables the bottom corner grass and the bottom wave, and it decides which
                // collider set is used further down.
                if (xCurrentRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceC))
                {
                    _LoadObject_LoadArbitraryStatic(strBkgPath + "Bossrooms/CursedPriestess_BotRiver", new Vector2(0f, 303f), new Vector2(0f, 0f), -50f);
                    _LoadObject_LoadArbitraryStatic(strBkgPath + "Bossrooms/CursedPriestess_BotRiverBridge", new Vector2(289f, 318f), new Vector2(14f, 28f), 0f);

                    // Setting 11 here makes the later fence check draw the bottom fence opening
                    // even though the wave block below is skipped for river rooms.
                    iBridgeTiles = 11;
                }

                // Bottom corner grass is only drawn when the room is not on the floor's last row
                // and has no bottom river. Each side corner is further skipped on the outer column
                // or when the matching side river (D left, B right) is present.
                if (xCurrentRoom.v2Pos.Y < xCurrentFloor.iFloorHeight - 1 && !xCurrentRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceC))
                {
                    if (xCurrentRoom.v2Pos.X > 0 && !xCurrentRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceD))
                    {
                        // rRand.Next(2) returns 0 or 1, so the file name ends in 01 or 02 before
                        // ".gsf"; each call consumes one value from the seeded sequence.
                        _LevelLoading_LoadElmevoSpriteFile(String.Concat(strBkgPath, "GSFs/arcade_cornerbotleft0", rRand.Next(2) + 1, ".gsf"), false, Vector2.Zero, out iRandSpriteIterChoice1);
                    }
                    if (xCurrentRoom.v2Pos.X < xCurrentFloor.iFloorWidth - 1 && !xCurrentRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceB))
                    {
                        _LevelLoading_LoadElmevoSpriteFile(String.Concat(strBkgPath, "GSFs/arcade_cornerbotright0", rRand.Next(2) + 1, ".gsf"), false, Vector2.Zero, out iRandSpriteIterChoice1);
                    }
                }

                // Fixed fence style 1 for this arena; outdoor rooms instead derive this digit from
                // the seed.
                int iIter = 1;

                // The bottom edge gets either grass with a fence or a blocking house only when
                // there is no bottom river, no house exit and a row below exists.
                if (xCurrentRoom.v2Pos.Y < xCurrentFloor.iFloorHeight - 1 && !xCurrentRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceC) && !xCurrentRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceG))
                {
                    int iBotWave = rRand.Next(2);
                    // A south neighbour forces the grass path even if the roll is 1, so an
                    // existing exit is never blocked by a house.
                    if (iBotWave == 0 || xCurrentRoom.xSouth != null)
                    {
                        // With a south neighbour this gives 1 + 10 = 11, the opening variant;
                        // without one it gives 1, a closed fence that is not drawn in this branch.
                        iBridgeTiles = iIter + (xCurrentRoom.xSouth != null ? 10 : 0);
                        _LoadObject_LoadArbitraryStatic(strBkgPath + "Past/GrassDecor_Bot", new Vector2(95f, 315f), new Vector2(0, 0), 0f);
                        // Values of 10 or more mean the edge has an exit, so the open grass sprite
                        // file is chosen from three variants (01 to 03).
                        if (iBridgeTiles >= 10)
                        {
                            _LevelLoading_LoadElmevoSpriteFile(String.Concat(strBkgPath, "GSFs/arcade_botopen0", rRand.Next(3) + 1, ".gsf"), false, Vector2.Zero, out iRandSpriteIterChoice1);
                        }
                        else
                        {
                            _LevelLoading_LoadElmevoSpriteFile(String.Concat(strBkgPath, "GSFs/arcade_botclosed0", rRand.Next(3) + 1, ".gsf"), false, Vector2.Zero, out iRandSpriteIterChoice1);
                        }
                    }
                    else if (iBotWave == 1)
                    {
                        // The house block is only reached when the roll is 1 and there is no south
                        // neighbour; another rRand call picks one of two house textures.
                        int iHouse = rRand.Next(2);
                        if (iHouse == 0)
                        {
                            _LoadObject_LoadArbitraryStatic(strBkgPath + "Past/House_BlockBottom01", new Vector2(47f, 275f), new Vector2(0, 0), 120f);
                        }
                        else
                        {
                            _LoadObject_LoadArbitraryStatic(strBkgPath + "Past/House_BlockBottom02", new Vector2(80f, 252f), new Vector2(0, 0), 120f);
                        }
                    }
                }
                // Reached with 11 either from the river case above or from the grass path with a
                // south neighbour; a plain value of 1 draws no fence here.
                if (iBridgeTiles == 11)
                {
                    _LoadObject_LoadArbitraryStatic(strBkgPath + "Past/Fence02BotOpening", new Vector2(92f, 310f), new Vector2(5f, 19f), 0f);
                }

                // A time rift is placed at the bottom exit only when the south room is in the
                // other age (RoomVarianceK differs). With no south room the null check
                // short-circuits and nothing is added.
                if (xCurrentRoom.xSouth != null && xCurrentRoom.xSouth.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceK) !=
                    xCurrentRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceK))
                {
                    // The object is created through the dynamic environment factory and cast to
                    // TimeRift so it can be configured right away; the cast fails if that factory
                    // returns another type for this object kind.
                    TimeRift riftSouth = (TimeRift)_EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.RogueLike_EmptyTimeRift, new Vector2(320f, 344f));
                    riftSouth.SetInfo("lol", -1f);
                }

                // River rooms get a full-width barrier from y 314 plus two small posts either side
                // of the bridge, leaving a bridge gap between x 297 and 343 where the zoning strip
                // sits.
                if (xCurrentRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceC))
                {
                    xCollisionMaster.RegisterStaticCollider(new BoxCollider(0, 314, 640, 46));
                    xCollisionMaster.RegisterStaticCollider(new BoxCollider(284, 307, 13, 16));
                    xCollisionMaster.RegisterStaticCollider(new BoxCollider(343, 307, 13, 16));
                    xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(294, 307, 51, 8), Level.ZoneEnum.RogueLike_ZoneSouth, 1));
                }
                else if (!xCurrentRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceG))
                {
                    // Without river or house exit the bottom edge uses walls on x 0 to 294 and 346
                    // to 640, with a lower block from y 316. The zoning strip at x 289 to 351
                    // fills the gap between them.
                    xCollisionMaster.RegisterStaticCollider(new BoxCollider(346, 306, 294, 56));
                    xCollisionMaster.RegisterStaticCollider(new BoxCollider(0, 306, 294, 56));
                    xCollisionMaster.RegisterStaticCollider(new BoxCollider(269, 316, 104, 44));
                    xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(289, 310, 62, 11), Level.ZoneEnum.RogueLike_ZoneSouth, 1));
                }

                // Resets the collider-layer mask set at the start of the method, now that this
                // arena's colliders are registered.
                CollisionMaster.ForceAddColliderLayerToStatic = 0;
            }
            else if (xCurrentRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.GiantThornWorm)
            {
                // The worm arena uses its own background but the same bounds as the priestess
                // arena. It registers a fixed south exit instead of deciding it from the wave
                // roll.
                StaticRenderComponent renderMaskBoss = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>(strBkgPath + "MaskbossBkg"), new TransformComponent(Vector2.Zero));
                renderMaskBoss.v2Offset = Vector2.Zero;
                xRenderMaster.RegisterBelowSorted(renderMaskBoss);

                xCurrentRoom.recBounds = new Rectangle(98, 128, 442, 165);

                // Two fixed zones: the transfer zone at the top and a south exit at x 292 to 348,
                // y 329 to 341. This arena registers no colliders, only these zones and textures.
                xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(280, 86, 80, 9), Level.ZoneEnum.RogueLike_Transfer, 0));
                xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(292, 329, 56, 12), Level.ZoneEnum.RogueLike_ZoneSouth, 1));

                // This wall piece comes from a different content folder than strBkgPath, so it
                // must be present in the region content manager too.
                _LoadObject_LoadArbitraryStatic("Bkg/Zone016_TimeTemple/Zone02_Past/HQWallBot", new Vector2(92, 336), new Vector2(14, 34), 0.0f);

                // As in the priestess arena, the south neighbour's seed parity picks between two
                // house textures. Both are placed at the same position.
                if (xCurrentRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceG))
                {
                    if (xCurrentRoom.xSouth.iRandSeed % 2 == 0)
                        _LoadObject_LoadArbitraryStatic(strBkgPath + "Bossrooms/MaskBoss_PurpleHouse", new Vector2(215f, 314f), new Vector2(0, 0), 120.0f);
                    else
                        _LoadObject_LoadArbitraryStatic(strBkgPath + "Bossrooms/MaskBoss_YellowHouse", new Vector2(215f, 314f), new Vector2(0, 0), 120.0f);
                }

                // Bottom river pieces for this arena sit lower (y 333) than in the priestess arena
                // (y 303).
                if (xCurrentRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceC))
                {
                    _LoadObject_LoadArbitraryStatic(strBkgPath + "Bossrooms/MaskBoss_BotRiver", new Vector2(0f, 333f), new Vector2(0, 0), -50f);
                    _LoadObject_LoadArbitraryStatic(strBkgPath + "Past/RiverBotBridgeRope", new Vector2(292f, 347f), new Vector2(15f, 28f), 0f);
                }

                // Same age-mismatch test as in the other boss rooms, but the rift sits lower at y
                // 357 to match this arena's exit.
                if (xCurrentRoom.xSouth != null && xCurrentRoom.xSouth.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceK) !=
                    xCurrentRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceK))
                {
                    TimeRift rift3 = (TimeRift)_EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.RogueLike_EmptyTimeRift, new Vector2(320f, 357f));
                    rift3.SetInfo("lol", -1f);
                }

                // Resets the collider-layer mask for the same reason as in the priestess branch.
                CollisionMaster.ForceAddColliderLayerToStatic = 0;
            }
            else if (xCurrentRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.AncientMimic)
            {
                // The mimic arena is built three times, stacked at y 0, 5000 and 10000. Each copy
                // gets its own background, overlay, collider and spear fence row, so the same room
                // layout exists at three vertical offsets.
                StaticRenderComponent render = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/Tai Ming/MimicBkg1"),
                    new TransformComponent(Vector2.Zero));
                render.v2Offset = Vector2.Zero;
                xRenderMaster.RegisterBelowSorted(render);

                render = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/Tai Ming/MimicBkg2"),
                    new TransformComponent(new Vector2(0f, 5000f)));
                render.v2Offset = Vector2.Zero;
                xRenderMaster.RegisterBelowSorted(render);

                render = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/Tai Ming/MimicBkg3"),
                    new TransformComponent(new Vector2(0f, 10000f)));
                render.v2Offset = Vector2.Zero;
                xRenderMaster.RegisterBelowSorted(render);

                // The only transfer zone lies in the third copy (y 10113, just past 10000 + 113);
                // the first two copies have no exit.
                xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(300, 10113, 38, 10), Level.ZoneEnum.RogueLike_Transfer, 0));

                // The same overlay texture is loaded for each copy, shifted by the same 5000 step
                // as the backgrounds.
                _LoadObject_LoadArbitraryStatic("Bkg/Zone016_TimeTemple/Zone03/Inside/mimicroom_overlay", new Vector2(0f, 0f), new Vector2(0, 0), 360f);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone016_TimeTemple/Zone03/Inside/mimicroom_overlay", new Vector2(0f, 5000f), new Vector2(0, 0), 360f);
                _LoadObject_LoadArbitraryStatic("Bkg/Zone016_TimeTemple/Zone03/Inside/mimicroom_overlay", new Vector2(0f, 10000f), new Vector2(0, 0), 360f);

                // One 118 by 100 block per copy at x 261 to 379, repeated with y offsets of 5000
                // and 10000.
                xCollisionMaster.RegisterStaticCollider(new BoxCollider(261, 319, 118, 100));
                xCollisionMaster.RegisterStaticCollider(new BoxCollider(261, 5319, 118, 100));
                xCollisionMaster.RegisterStaticCollider(new BoxCollider(261, 10319, 118, 100));

                // Nine fence effects per copy, 8 units apart: x runs 287, 295, … 351, at y 322
                // plus the copy's 5000 offset.
                for (int i = 0; i < 9; i++)
                {
                    _EffectMaster_AddEffect(new SortedAnimated(new Vector2(287f + 8 * i, 322f), SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    _EffectMaster_AddEffect(new SortedAnimated(new Vector2(287f + 8 * i, 5322f), SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    _EffectMaster_AddEffect(new SortedAnimated(new Vector2(287f + 8 * i, 10322f), SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                }

                // Resets the collider-layer mask after the mimic colliders are registered.
                CollisionMaster.ForceAddColliderLayerToStatic = 0;
            }
            else
            {
                #endregion
                #region "Normal" rooms

                // RoomVarianceK marks a room in the past age. It selects the "Past" or "Present"
                // sub-folder for most textures below and, in interiors, the past or present floor
                // plan.
                bool bPast = xCurrentRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceK);
                string strTimePeriod = bPast == true ? "Past" : "Present";

                // True when the room above holds the mimic boss. It suppresses the top cave wall,
                // the top wave and normal north collision, forces the edge decor choice to 0 and
                // triggers the special mimic entrance near the end.
                bool bUpperCornerFencesDisabled = xCurrentRoom.xNorth != null && xCurrentRoom.xNorth.enBossEncounter == RogueLikeMode.Room.BossEncounters.AncientMimic;

                #region Backgrounds

                // Without RoomVarianceL the room is an outdoor space built edge by edge; with it
                // the else branch far below builds an interior from seed-derived indices.
                if (!xCurrentRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceL))
                {
                    // The full outdoor background is picked per age from "OutsideBkg_Past" or
                    // "OutsideBkg_Present".
                    StaticRenderComponent renderArcade = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>(strBkgPath + "OutsideBkg_" + strTimePeriod), new TransformComponent(Vector2.Zero));
                    renderArcade.v2Offset = Vector2.Zero;
                    xRenderMaster.RegisterBelowSorted(renderArcade);

                    // Extra offset passed to every grass sprite-file load in this branch: present
                    // rooms shift those sprites 10000 units down, past rooms load them at their
                    // stored positions.
                    Vector2 v2ExtraOffset = new Vector2(0f, 10000f);
                    if (xCurrentRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceK))
                    {
                        v2ExtraOffset = Vector2.Zero;
                    }
                    
                    // The spawn rectangle leaves out the band next to the entry side. Entry point
                    // 1 (north) starts it at y 176 instead of 128; entry 3 (south) ends it at y
                    // 223; entry 2 (east) ends it at x 430; entry 4 (west) starts it at x 204.
                    // Other values leave the previous rectangle in place.
                    if (xLevelMaster.xCurrentLevel.byUsedEntryPoint == 1)
                    {
                        xCurrentRoom.recSpawnRectangle = new Rectangle(103, 176, 435, 115);
                    }
                    else if (xLevelMaster.xCurrentLevel.byUsedEntryPoint == 2)
                    {
                        xCurrentRoom.recSpawnRectangle = new Rectangle(96, 128, 334, 169);
                    }
                    else if (xLevelMaster.xCurrentLevel.byUsedEntryPoint == 3)
                    {
                        xCurrentRoom.recSpawnRectangle = new Rectangle(96, 128, 447, 95);
                    }
                    else if (xLevelMaster.xCurrentLevel.byUsedEntryPoint == 4)
                    {
                        xCurrentRoom.recSpawnRectangle = new Rectangle(204, 129, 341, 165);
                    }

                    // Every outdoor layout uses the same play area, x 98 to 540 and y 128 to 293,
                    // which also contains each of the four spawn rectangles above.
                    xCurrentRoom.recBounds = new Rectangle(98, 128, 442, 165);

                    // One fence code per side: -1 no fence, 0 or 1 a closed fence of style one or
                    // two, 10 or 11 the same styles with an opening. The fence section near the
                    // end turns these values into textures.
                    int iBridgeTilesTop = -1;
                    int iBridgeTilesRight = -1;
                    int iBridgeTilesBot = -1;
                    int iBridgeTilesLeft = -1;

                    // Corner fences if applicable
                    int iHugeGrassSpriteChoice = 0;
                    // Seeded per room, so corner grass, wave and house rolls repeat for the same
                    // seed. Adding or removing any rRand call changes every roll after it.
                    System.Random rRand = new System.Random(xCurrentRoom.iRandSeed);
                    

                    // Cave walls close the outer edges of the floor grid: column 0 gets a left
                    // wall and the last column (iFloorWidth - 1) a right wall.
                    if (xCurrentRoom.v2Pos.X == 0)
                    {
                        _LoadObject_LoadArbitraryStatic(strBkgPath + "Past/CaveWallLeft", new Vector2(0f, 0f),
                            new Vector2(0, 0), 400f);
                    }
                    if (xCurrentRoom.v2Pos.X == xCurrentFloor.iFloorWidth - 1)
                    {
                        _LoadObject_LoadArbitraryStatic(strBkgPath + "Past/CaveWallRight", new Vector2(536f, 0f),
                            new Vector2(0, 0), 400f);
                    }
                    // The top row gets a cave wall unless the mimic sits above, in which case the
                    // mimic entrance built later replaces it.
                    if (xCurrentRoom.v2Pos.Y == 0 && !bUpperCornerFencesDisabled)
                    {
                        _LoadObject_LoadArbitraryStatic(strBkgPath + "Past/CaveWallTop", new Vector2(0f, 0f),
                            new Vector2(0, 0), 0f);

                        // Compares the enum by its numeric value, so any encounter other than None
                        // in a top-row room adds a fixed text label drawn above all other render
                        // components.
                        if (xCurrentRoom.enBossEncounter > RogueLikeMode.Room.BossEncounters.None)
                        {
                            StaticTextAsTexture staticTextBkgEscapeUp = new StaticTextAsTexture(FontManager.FontType.Bold8Spacing1,
                                RenderMaster.txNoTex, "Bergutgång uppåt!");
                            staticTextBkgEscapeUp.xTransform.v2Pos = new Vector2(267f, 17f);
                            xRenderMaster.RegisterAboveAllRenderComponent(staticTextBkgEscapeUp);
                        }

                        // Top corner pieces only exist within the top-row case, so a room in
                        // column 0 but not row 0 gets the side wall without this corner.
                        if (xCurrentRoom.v2Pos.X == 0)
                        {
                            _LoadObject_LoadArbitraryStatic(strBkgPath + "Past/CaveWallCornerTopLeft", new Vector2(53f, 0f),
                                new Vector2(0, 0), 500f);
                        }
                        if (xCurrentRoom.v2Pos.X == xCurrentFloor.iFloorWidth - 1)
                        {
                            _LoadObject_LoadArbitraryStatic(strBkgPath + "Past/CaveWallCornerTopRight", new Vector2(517f, 0f),
                                new Vector2(0, 0), 500f);
                        }
                    }
                    // The last row gets a bottom cave wall; the starting room uses the variant
                    // with an opening instead of the solid one.
                    if (xCurrentRoom.v2Pos.Y == xCurrentFloor.iFloorHeight - 1)
                    {
                        if (xCurrentRoom.enRoomType == RogueLikeMode.Room.RoomTypes.StartingRoom)
                        {
                            _LoadObject_LoadArbitraryStatic(strBkgPath + "Past/CaveWallBotOpening", new Vector2(0f, 288f), new Vector2(0, 0), 100f);

                            // On floor 8 the opening is closed by 11 spear fence effects 7 units
                            // apart (x 284 to 354); other floors show an exit texture instead.
                            if (xGameSessionData.xRogueLikeSession.iCurrentFloor == 8)
                            {
                                for (int x = 0; x < 11; x++)
                                {
                                    _EffectMaster_AddEffect(new SortedAnimated(new Vector2(284f + x * 7f, 320f), SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                                }
                            }
                            else
                            {
                                // The exit texture depends on whether the mimic boss has been
                                // encountered earlier in this session: "exitpast" if so,
                                // "exitpresent" otherwise.
                                if (xGameSessionData.xRogueLikeSession.lenEncounteredBosses.Contains(RogueLikeMode.Room.BossEncounters.AncientMimic))
                                {
                                    _LoadObject_LoadArbitraryStatic(strBkgPath + "exitpast", new Vector2(184f, 296f), new Vector2(0, 0), 60f);
                                }
                                else
                                {
                                    _LoadObject_LoadArbitraryStatic(strBkgPath + "exitpresent", new Vector2(184f, 296f), new Vector2(0, 0), 60f);
                                }
                            }
                        }
                        else
                        {
                            _LoadObject_LoadArbitraryStatic(strBkgPath + "Past/CaveWallBot", new Vector2(0f, 288f),
                                new Vector2(0, 0), 100f);
                        }

                        // Bottom corner pieces are nested in the last-row case, so they appear
                        // only on the two bottom corners of the floor grid.
                        if (xCurrentRoom.v2Pos.X == 0)
                        {
                            _LoadObject_LoadArbitraryStatic(strBkgPath + "Past/CaveWallCornerBotLeft", new Vector2(0f, 221f),
                                new Vector2(0, 0), 300f);
                        }
                        if (xCurrentRoom.v2Pos.X == xCurrentFloor.iFloorWidth - 1)
                        {
                            _LoadObject_LoadArbitraryStatic(strBkgPath + "Past/CaveWallCornerBotRight", new Vector2(521f, 221f),
                                new Vector2(0, 0), 300f);
                        }
                    }

                    // RoomVarianceE replaces the top edge with a house that has a north exit. The
                    // north neighbour's seed parity picks one of two houses, and the age picks
                    // position and collider set.
                    if (xCurrentRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceE))
                    {
                        int iTopHouse = xCurrentRoom.xNorth.iRandSeed % 2;
                        if (iTopHouse == 0)
                        {
                            if (bPast)
                            {
                                // Past version of house one: drawn at x 81 with its door between
                                // the colliders, leading to the zoning strip at x 307 to 333.
                                _LoadObject_LoadArbitraryStatic(strBkgPath + strTimePeriod + "/House_ExitTop01",
                                new Vector2(81f, 0f), new Vector2(0, 0), 0f);
                            
                            xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(3, 50, 308, 76));
                            xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(268, 50, 88, 67));
                            xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(331, 50, 244, 75));
                            xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(283, 120, 17, 11));
                            xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(340, 120, 17, 11));
                            
                            // Leaving north passes entry point 3 to the next room; this method
                            // treats 3 as arriving through the south side.
                            xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(307, 117, 26, 9), Level.ZoneEnum.RogueLike_ZoneNorth, 3));
                            }
                            else
                            {
                            // Present version of house one sits at x 64 and uses taller blocks
                            // starting at or above y 0, plus a broken pillar prop at the right.
                            _LoadObject_LoadArbitraryStatic(strBkgPath + strTimePeriod + "/House_ExitTop01",
                                new Vector2(64f, 0f), new Vector2(0, 0), 0f);
                            
                            xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(45, 0, 156, 126));
                            xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(154, -4, 156, 126));
                            xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(331, -4, 252, 126));
                            xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(266, -13, 107, 126));
                            // This collider is rotated by -49.13 degrees, converted to radians as
                            // the BoxCollider rotation parameter expects.
                            xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(new Rectangle(195, 115, 9, 10), MathHelper.ToRadians(-49.13f)));
                            
                            xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(307, 117, 26, 9), Level.ZoneEnum.RogueLike_ZoneNorth, 3));
                            _LoadObject_LoadArbitraryStatic(strBkgPath + strTimePeriod + "/House_BrokenPillar",
                                new Vector2(526f, 114f), new Vector2(9, 23), 0f);
                            }

                        }
                        else
                        {
                            // House two puts the door further left, with its zoning strip at x 170
                            // to 196 instead of 307 to 333.
                            if (bPast)
                            {
                                _LoadObject_LoadArbitraryStatic(strBkgPath + strTimePeriod + "/House_ExitTop02",
                                new Vector2(75f, 0f), new Vector2(0, 0), 0f);

                                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(31, 50, 139, 79));
                                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(155, 88, 51, 34));
                                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(189, 88, 424, 42));
                                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(388, 110, 22, 27));
                                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(438, 110, 22, 27));
                                
                                xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(170, 123, 26, 9), Level.ZoneEnum.RogueLike_ZoneNorth, 3));

                                // On entry point 1 every player is moved to (179, 140), just below
                                // the house-two door strip (y 123 to 132), because the door is off
                                // the centre where default spawning happens.
                                if (xLevelMaster.xCurrentLevel.byUsedEntryPoint == 1)
                                {
                                    foreach (var kvp in dixPlayers)
                                    {
                                        kvp.Value.xEntity.xTransform.SetBoth(new Vector2(179f, 140f));
                                    }
                                }
                            }
                            else
                            {
                            // The present version of house two uses the same colliders and zone as
                            // the past one; only the texture position differs (x 72 instead of
                            // 75).
                            _LoadObject_LoadArbitraryStatic(strBkgPath + strTimePeriod + "/House_ExitTop02",
                                new Vector2(72f, 0f), new Vector2(0, 0), 0f);

                            xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(31, 50, 139, 79));
                            xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(155, 88, 51, 34));
                            xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(189, 88, 424, 42));
                            xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(388, 110, 22, 27));
                            xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(438, 110, 22, 27));

                            xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(170, 123, 26, 9), Level.ZoneEnum.RogueLike_ZoneNorth, 3));

                            if (xLevelMaster.xCurrentLevel.byUsedEntryPoint == 1)
                            {
                                foreach (var kvp in dixPlayers)
                                {
                                    kvp.Value.xEntity.xTransform.SetBoth(new Vector2(179f, 140f));
                                }
                            }
                            }

                            
                        }
                    }
                    // RoomVarianceF places a house exit on the right edge; the east neighbour's
                    // seed parity picks the house and the room's age picks the layout.
                    if (xCurrentRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceF))
                    {
                        int iRightHouse = xCurrentRoom.xEast.iRandSeed % 2;
                        if (iRightHouse == 0)
                        {
                            if (xCurrentRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceK))
                            {
                                // Past right house one: the door strip at x 536 to 544, y 181 to
                                // 211 is framed by two small blocks above and below it and a tall
                                // block behind from x 543.
                                _LoadObject_LoadArbitraryStatic(strBkgPath + strTimePeriod + "/House_ExitRight01",
                                new Vector2(543f, 221f), new Vector2(28f, 164f), 0f);

                                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(534, 212, 37, 13));
                                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(534, 168, 37, 13));
                                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(543, 61, 59, 260));
                                
                                xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(536, 181, 8, 30), Level.ZoneEnum.RogueLike_ZoneEast, 4));

                                // Entry point 2 means arrival through the east side, so players
                                // are placed at (527, 194), just left of the strip at x 536 and
                                // inside its 181 to 211 range.
                                if (xLevelMaster.xCurrentLevel.byUsedEntryPoint == 2)
                                {
                                    foreach (var kvp in dixPlayers)
                                    {
                                        kvp.Value.xEntity.xTransform.SetBoth(new Vector2(527f, 194f));
                                    }
                                }
                            }
                            else
                            {
                            // Present right house one shares the past colliders and zone. It adds
                            // a broken pillar and a path texture.
                            _LoadObject_LoadArbitraryStatic(strBkgPath + strTimePeriod + "/House_ExitRight01",
                                new Vector2(545f, 219f), new Vector2(13, 161), 0f);

                            xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(534, 212, 37, 13));
                            xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(534, 168, 37, 13));
                            xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(543, 61, 59, 260));
                            
                            xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(536, 181, 8, 30), Level.ZoneEnum.RogueLike_ZoneEast, 4));

                            _LoadObject_LoadArbitraryStatic(strBkgPath + strTimePeriod + "/House_BrokenPillar",
                                new Vector2(545f, 179f), new Vector2(9, 23), 0f);

                            if (xLevelMaster.xCurrentLevel.byUsedEntryPoint == 2)
                            {
                                foreach (var kvp in dixPlayers)
                                {
                                    kvp.Value.xEntity.xTransform.SetBoth(new Vector2(527f, 194f));
                                }
                            }

                            // The path is registered below the sorted layer at (501, 185), so it
                            // lies under players and props in front of the right doorway.
                            StaticRenderComponent renderPath = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>(strBkgPath + strTimePeriod + "/House_ExitRightPath"),
                                new TransformComponent(new Vector2(501f, 185f)));
                            renderPath.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterBelowSorted(renderPath);
                            }
                        
                        }
                        else
                        {
                            if (xCurrentRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceK))
                            {
                                _LoadObject_LoadArbitraryStatic(strBkgPath + strTimePeriod + "/House_ExitRight02",
                                new Vector2(545f, 220f), new Vector2(35, 207), 0f);

                                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(534, 212, 37, 13));
                                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(534, 168, 37, 13));
                                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(543, 61, 59, 260));
                                xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(536, 181, 8, 30), Level.ZoneEnum.RogueLike_ZoneEast, 4));
  
                                if (xLevelMaster.xCurrentLevel.byUsedEntryPoint == 2)
                                {
                                    foreach (var kvp in dixPlayers)
                                    {
                                        kvp.Value.xEntity.xTransform.SetBoth(new Vector2(527f, 194f));
                                    }
                                }
                            }
                            else
                            {
                            // Present right house two uses one large block from x 549 and a zoning
                            // strip shifted to x 540 to 551, y 189 to 219, so players land at
                            // (526, 203) instead.
                            _LoadObject_LoadArbitraryStatic(strBkgPath + strTimePeriod + "/House_ExitRight02",
                                new Vector2(555f, 231f), new Vector2(37, 202), 0f);

                            xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(549, 80, 91, 280));
                            
                            xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(540, 189, 11, 30), Level.ZoneEnum.RogueLike_ZoneEast, 4));

                            if (xLevelMaster.xCurrentLevel.byUsedEntryPoint == 2)
                            {
                                foreach (var kvp in dixPlayers)
                                {
                                    kvp.Value.xEntity.xTransform.SetBoth(new Vector2(526f, 203f));
                                }
                            }

                            StaticRenderComponent renderPath = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>(strBkgPath + strTimePeriod + "/House_ExitRightPath"),
                                new TransformComponent(new Vector2(501f, 192f)));
                            renderPath.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterBelowSorted(renderPath);
                            }

                        }
                    }
                    // RoomVarianceG mirrors the priestess arena's bottom house exit; the south
                    // neighbour's seed parity picks the house.
                    if (xCurrentRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceG))
                    {
                        int iBottomHouse = xCurrentRoom.xSouth.iRandSeed % 2;
                        if (iBottomHouse == 0)
                        {
                            if (xCurrentRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceK))
                            {
                                // Past bottom house one uses the same placement, colliders and
                                // doorway (x 300 to 335) as in the priestess arena.
                                _LoadObject_LoadArbitraryStatic(strBkgPath + strTimePeriod + "/House_ExitBottom01",
                                new Vector2(92f, 254), new Vector2(0, 0), 120f);
                                _LoadObject_LoadArbitraryStatic(strBkgPath + strTimePeriod + "/House_ExitBottomPath",
                                    new Vector2(300f, 254), new Vector2(0, 0), 0f);

                                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(52, 308, 248, 50));
                                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(335, 308, 248, 50));
                                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(288, 317, 65, 44));

                                xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(300, 308, 35, 9), Level.ZoneEnum.RogueLike_ZoneSouth, 1));

                                if (xLevelMaster.xCurrentLevel.byUsedEntryPoint == 3)
                                {
                                    foreach (var kvp in dixPlayers)
                                    {
                                        kvp.Value.xEntity.xTransform.SetBoth(new Vector2(319f, 279f));
                                    }
                                }
                            }
                            else
                            {
                            // The present house front is drawn lower, at (87, 283), while the
                            // path, colliders and zone keep the past values.
                            _LoadObject_LoadArbitraryStatic(strBkgPath + strTimePeriod + "/House_ExitBottom01",
                                new Vector2(87f, 283f), new Vector2(0, 0), 120f);
                            _LoadObject_LoadArbitraryStatic(strBkgPath + strTimePeriod + "/House_ExitBottomPath",
                                new Vector2(300f, 254), new Vector2(0, 0), 0f);

                            xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(52, 308, 248, 50));
                            xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(335, 308, 248, 50));
                            xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(288, 317, 65, 44));
                            
                            xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(300, 308, 35, 9), Level.ZoneEnum.RogueLike_ZoneSouth, 1));

                            if (xLevelMaster.xCurrentLevel.byUsedEntryPoint == 3)
                            {
                                foreach (var kvp in dixPlayers)
                                {
                                    kvp.Value.xEntity.xTransform.SetBoth(new Vector2(319f, 279f));
                                }
                            }
                            }
                        }
                        else
                        {
                            // House two moves the doorway to x 163 to 198; players arriving
                            // through entry 3 are placed at x 181, near its centre.
                            if (xCurrentRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceK))
                            {
                                _LoadObject_LoadArbitraryStatic(strBkgPath + strTimePeriod + "/House_ExitBottom02",
                                    new Vector2(71f, 254), new Vector2(0, 0), 120f);
                                _LoadObject_LoadArbitraryStatic(strBkgPath + strTimePeriod + "/House_ExitBottomPath",
                                    new Vector2(162, 254), new Vector2(0, 0), 0f);

                                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(198, 308, 425, 50));
                                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(151, 317, 66, 43));
                                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(0, 308, 164, 50));
                                xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(163, 308, 35, 9), Level.ZoneEnum.RogueLike_ZoneSouth, 1));

                                if (xLevelMaster.xCurrentLevel.byUsedEntryPoint == 3)
                                {
                                    foreach (var kvp in dixPlayers)
                                    {
                                        kvp.Value.xEntity.xTransform.SetBoth(new Vector2(181f, 279f));
                                    }
                                }
                            }
                            else
                            {
                                // The present version only shifts the house texture to (74, 284);
                                // colliders, zone and player placement match the past version.
                                _LoadObject_LoadArbitraryStatic(strBkgPath + strTimePeriod + "/House_ExitBottom02",
                                    new Vector2(74f, 284), new Vector2(0, 0), 120f);
                                _LoadObject_LoadArbitraryStatic(strBkgPath + strTimePeriod + "/House_ExitBottomPath",
                                    new Vector2(162, 254), new Vector2(0, 0), 0f);

                                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(198, 308, 425, 50));
                                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(151, 317, 66, 43));
                                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(0, 308, 164, 50));
                                
                                xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(163, 308, 35, 9), Level.ZoneEnum.RogueLike_ZoneSouth, 1));

                                if (xLevelMaster.xCurrentLevel.byUsedEntryPoint == 3)
                                {
                                    foreach (var kvp in dixPlayers)
                                    {
                                        kvp.Value.xEntity.xTransform.SetBoth(new Vector2(181f, 279f));
                                    }
                                }
                            }
                        }
                    }
                    // RoomVarianceH gives the left edge a house exit; the west neighbour's seed
                    // parity picks the house.
                    if (xCurrentRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceH))
                    {
                        int iLeftHouse = xCurrentRoom.xWest.iRandSeed % 2;
                        if (iLeftHouse == 0)
                        {
                            if (xCurrentRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceK))
                            {
                                // All left-house variants share three collider blocks and a zoning
                                // strip at x 85 to 95, y 179 to 212; only textures and the broken
                                // pillar differ.
                                _LoadObject_LoadArbitraryStatic(strBkgPath + strTimePeriod + "/House_ExitLeft01",
                                new Vector2(86f, 219f), new Vector2(86, 162), 0f);

                                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(1, 212, 96, 144));
                                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(-11, 4, 96, 144));
                                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(1, 35, 96, 144));

                                // Leaving west passes entry point 2, the value this method uses
                                // for arriving from the east.
                                xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(85, 179, 10, 33), Level.ZoneEnum.RogueLike_ZoneWest, 2));

                                // Entry point 4 is arrival from the west, so players stand at
                                // (106, 197), just right of the strip's right edge at x 95.
                                if (xLevelMaster.xCurrentLevel.byUsedEntryPoint == 4)
                                {
                                    foreach (var kvp in dixPlayers)
                                    {
                                        kvp.Value.xEntity.xTransform.SetBoth(new Vector2(106f, 197f));
                                    }
                                }
                            }
                            else
                            {
                            _LoadObject_LoadArbitraryStatic(strBkgPath + strTimePeriod + "/House_ExitLeft01",
                                new Vector2(85f, 220f), new Vector2(85, 159), 0f);

                            xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(1, 212, 96, 144));
                            xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(-11, 4, 96, 144));
                            xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(1, 35, 96, 144));
                            
                            xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(85, 179, 10, 33), Level.ZoneEnum.RogueLike_ZoneWest, 2));

                            if (xLevelMaster.xCurrentLevel.byUsedEntryPoint == 4)
                            {
                                foreach (var kvp in dixPlayers)
                                {
                                    kvp.Value.xEntity.xTransform.SetBoth(new Vector2(106f, 197f));
                                }
                            }
                            }
                        }
                        else
                        {
                            if (xCurrentRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceK))
                            {
                                _LoadObject_LoadArbitraryStatic(strBkgPath + strTimePeriod + "/House_ExitLeft02",
                                new Vector2(86f, 220f), new Vector2(86, 163), 0f);

                                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(1, 212, 96, 144));
                                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(-11, 4, 96, 144));
                                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(1, 35, 96, 144));
                                xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(85, 179, 10, 33), Level.ZoneEnum.RogueLike_ZoneWest, 2));

                                if (xLevelMaster.xCurrentLevel.byUsedEntryPoint == 4)
                                {
                                    foreach (var kvp in dixPlayers)
                                    {
                                        kvp.Value.xEntity.xTransform.SetBoth(new Vector2(106f, 197f));
                                    }
                                }
                            }
                            else
                            {
                            _LoadObject_LoadArbitraryStatic(strBkgPath + strTimePeriod + "/House_ExitLeft02",
                                new Vector2(85f, 218f), new Vector2(85, 162), 0f);

                            xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(1, 212, 96, 144));
                            xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(-11, 4, 96, 144));
                            xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(1, 35, 96, 144));

                            // Only the present version of left house two adds a broken pillar in
                            // front of the doorway.
                            _LoadObject_LoadArbitraryStatic(strBkgPath + strTimePeriod + "/House_BrokenPillar",
                                new Vector2(85f, 177f), new Vector2(9, 23), 0f);

                            xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(85, 179, 10, 33), Level.ZoneEnum.RogueLike_ZoneWest, 2));

                            if (xLevelMaster.xCurrentLevel.byUsedEntryPoint == 4)
                            {
                                foreach (var kvp in dixPlayers)
                                {
                                    kvp.Value.xEntity.xTransform.SetBoth(new Vector2(106f, 197f));
                                }
                            }
                            }
                        }
                    }
                    // RoomVarianceA draws a river along the top. Its fence code is set from the
                    // seed parity and is not overwritten later, because the top wave block
                    // requires this flag to be absent.
                    if (xCurrentRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceA))
                    {
                        StaticRenderComponent render = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>(strBkgPath + strTimePeriod + "/RiverTop"),
                            new TransformComponent(new Vector2(0f, 0f)));
                        render.v2Offset = Vector2.Zero;
                        xRenderMaster.RegisterBelowSorted(render);

                        // Without a north neighbour this leaves 0 or 1, so a closed Fence01Top or
                        // Fence02Top is drawn along the river; with a neighbour the line below
                        // replaces it.
                        iBridgeTilesTop = xCurrentRoom.iRandSeed % 2;
                        if (xCurrentRoom.xNorth != null)
                        {
                            // With a room above, the river gets a bridge and the -1 code
                            // suppresses any top fence.
                            iBridgeTilesTop = -1; // No bridge here!  
                            _LoadObject_LoadArbitraryStatic(strBkgPath + strTimePeriod + "/RiverTopBridge", new Vector2(272f, 0f), new Vector2(0, 0), 0f);
                        }
                    }
                    // The bottom river leaves iBridgeTilesBot at -1, since the bottom wave block
                    // is skipped for this flag, so no bottom fence is drawn. The bridge and its
                    // rope appear only when a south room exists.
                    if (xCurrentRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceC))
                    {
                        StaticRenderComponent render = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>(strBkgPath + strTimePeriod + "/RiverBot"),
                            new TransformComponent(new Vector2(0f, 313f)));
                        render.v2Offset = Vector2.Zero;
                        xRenderMaster.RegisterBelowSorted(render);

                        
                        if (xCurrentRoom.xSouth != null)
                        {
                            _LoadObject_LoadArbitraryStatic(strBkgPath + strTimePeriod + "/RiverBotBridge", new Vector2(289f, 312f), new Vector2(14, 27), -60f);
                            _LoadObject_LoadArbitraryStatic(strBkgPath + strTimePeriod + "/RiverBotBridgeRope", new Vector2(289f, 312f), new Vector2(14, 27), 0f);
                        }
                    }
                    // RoomVarianceB draws a right-side river; its fence code becomes seed parity
                    // plus 10 when an east room exists. Example: seed 14 with an east room gives 0
                    // + 10 = 10, so Fence01RightOpeningTop and Fence01RightOpeningBot are drawn.
                    if (xCurrentRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceB))
                    {
                        StaticRenderComponent render = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>(strBkgPath + strTimePeriod + "/RiverRight"),
                            new TransformComponent(new Vector2(559f, 0f)));
                        render.v2Offset = Vector2.Zero;
                        xRenderMaster.RegisterBelowSorted(render);

                        iBridgeTilesRight = xCurrentRoom.iRandSeed % 2;
                        if (xCurrentRoom.xEast != null)
                        {
                            iBridgeTilesRight += 10;
                            _LoadObject_LoadArbitraryStatic(strBkgPath + strTimePeriod + "/RiverRightBridge", new Vector2(567f, 176f), new Vector2(13, 22), 0f);
                            _LoadObject_LoadArbitraryStatic(strBkgPath + strTimePeriod + "/RiverRightBridgeRope", new Vector2(566f, 210f), new Vector2(12, 22), 0f);
                        }
                    }
                    // RoomVarianceD does the same for the left side, using the west neighbour and
                    // the left-river bridge textures.
                    if (xCurrentRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceD))
                    {
                        StaticRenderComponent render = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>(strBkgPath + strTimePeriod + "/RiverLeft"),
                            new TransformComponent(Vector2.Zero));
                        render.v2Offset = Vector2.Zero;
                        xRenderMaster.RegisterBelowSorted(render);

                        iBridgeTilesLeft = xCurrentRoom.iRandSeed % 2;
                        if (xCurrentRoom.xWest != null)
                        {
                            iBridgeTilesLeft += 10;
                            _LoadObject_LoadArbitraryStatic(strBkgPath + strTimePeriod + "/RiverLeftBridge", new Vector2(74f, 176f), new Vector2(74, 22), 0f);
                            _LoadObject_LoadArbitraryStatic(strBkgPath + strTimePeriod + "/RiverLeftBridgeRope", new Vector2(74f, 210f), new Vector2(74, 22), 0f);
                        }
                    }


                    // TOP GRASS/CORNERS
                    if (xCurrentRoom.v2Pos.Y > 0 && !xCurrentRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceA))
                    {
                        // Top corner grass needs a row above and no top river. The left corner
                        // also needs a column to the left and no left river; the right corner
                        // needs a column to the right and no right river.
                        if (xCurrentRoom.v2Pos.X > 0 && !xCurrentRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceD))
                        {
                            _LevelLoading_LoadElmevoSpriteFile(String.Concat(strBkgPath, "GSFs/arcade_cornertopleft0", rRand.Next(2) + 1, ".gsf"), false, v2ExtraOffset, out iHugeGrassSpriteChoice);
                        }
                        if (xCurrentRoom.v2Pos.X < xCurrentFloor.iFloorWidth - 1 && !xCurrentRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceB))
                        {
                            _LevelLoading_LoadElmevoSpriteFile(String.Concat(strBkgPath, "GSFs/arcade_cornertopright0", rRand.Next(2) + 1, ".gsf"), false, v2ExtraOffset, out iHugeGrassSpriteChoice);
                        }
                    }

                    // BOT GRASS/CORNERS

                    if (xCurrentRoom.v2Pos.Y < xCurrentFloor.iFloorHeight - 1 && !xCurrentRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceC))
                    {
                        // Bottom corner grass uses the mirror conditions: a row below, no bottom
                        // river and the matching side conditions.
                        if (xCurrentRoom.v2Pos.X > 0 && !xCurrentRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceD))
                        {
                            _LevelLoading_LoadElmevoSpriteFile(String.Concat(strBkgPath, "GSFs/arcade_cornerbotleft0", rRand.Next(2) + 1, ".gsf"), false, v2ExtraOffset, out iHugeGrassSpriteChoice);
                        }
                        if (xCurrentRoom.v2Pos.X < xCurrentFloor.iFloorWidth - 1 && !xCurrentRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceB))
                        {
                            _LevelLoading_LoadElmevoSpriteFile(String.Concat(strBkgPath, "GSFs/arcade_cornerbotright0", rRand.Next(2) + 1, ".gsf"), false, v2ExtraOffset, out iHugeGrassSpriteChoice);
                        }
                    }

                    // Despite their names, 50 is the horizontal step and 30 the vertical step of
                    // the decoration grid built below.
                    int iGrassDecorXBegin = 50;
                    int iGrassDecorYBegin = 30;

                    // The outer variable is used as the vertical coordinate: values 123, 153, 183,
                    // 213 and 243, five rows.
                    for (int x = 123; x < 269; x += iGrassDecorYBegin)
                    {
                        // The inner variable is the horizontal coordinate: 112, 162 … 462, eight
                        // columns, giving 40 decorations in total.
                        for (int y = 112; y < 506; y += iGrassDecorXBegin)
                        {
                            // Each decoration is jittered inside its grid cell by 0 to 49
                            // horizontally and 0 to 29 vertically, using CAS.RandomInVisual rather
                            // than rRand, so these draws do not change the seeded room layout.
                            Vector2 v2Current = new Vector2(y + CAS.RandomInVisual.Next(iGrassDecorXBegin), x + CAS.RandomInVisual.Next(iGrassDecorYBegin));
                            // Next(9) + 1 yields 1 to 9, so the texture name runs from "Detail01"
                            // to "Detail09".
                            int iGrassDecor = CAS.RandomInVisual.Next(9) + 1;
                            StaticRenderComponent renderGrassDecor = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>
                                (strBkgPath + "Grassdecor/Detail0" + iGrassDecor), new TransformComponent(v2Current));
                            renderGrassDecor.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterBelowSorted(renderGrassDecor);

                            // About half of the decorations are mirrored horizontally to add
                            // variety without extra textures.
                            if (CAS.RandomInVisual.Next(2) == 0)
                                renderGrassDecor.enSpriteEffect = Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally;

                        }
                    }

                    // Seed parity picks fence style one (0) or two (1) for every edge whose code
                    // is set in the wave blocks below.
                    int iEdgeDecorChoice = xCurrentRoom.iRandSeed % 2;
                    // When the mimic is above, style 0 is forced, which matches the Fence01Top
                    // piece the mimic entrance loads near the end.
                    iEdgeDecorChoice = bUpperCornerFencesDisabled == true ? 0 : iEdgeDecorChoice;

                    int iBottomWave;
                    int iLeftWave;
                    int iTopWave;
                    int iRightWave;

                    // The top wave block runs only when there is a row above, no mimic above, no
                    // top river and no top house exit; otherwise iBridgeTilesTop keeps its earlier
                    // value.
                    if (xCurrentRoom.v2Pos.Y > 0 && !bUpperCornerFencesDisabled && !xCurrentRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceA) &&
                        !xCurrentRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceE))
                    {
                        iTopWave = rRand.Next(2);
                        // A north neighbour forces the fence path, so an existing passage is never
                        // covered by a house block.
                        if (iTopWave == 0 || xCurrentRoom.xNorth != null)
                        {
                            // Example: seed 9 gives a choice of 1; with a north room the code is
                            // 11 (open sprite, Fence02TopOpening), without one and a roll of 0 it
                            // is 1 (closed sprite, Fence02Top).
                            iBridgeTilesTop = iEdgeDecorChoice + (xCurrentRoom.xNorth != null ? 10 : 0);
                            _LoadObject_LoadArbitraryStatic(strBkgPath + strTimePeriod + "/GrassDecor_Top", new Vector2(104f, 12f), new Vector2(0, 0), 0f);
                            // Codes of 10 or more mean an exit, so one of three open top sprite
                            // files is loaded; otherwise one of three closed ones.
                            if (iBridgeTilesTop >= 10)
                            {
                                _LevelLoading_LoadElmevoSpriteFile(String.Concat(strBkgPath, "GSFs/arcade_topopen0", rRand.Next(3) + 1, ".gsf"), false, v2ExtraOffset, out iHugeGrassSpriteChoice);
                            }
                            else
                            {
                                _LevelLoading_LoadElmevoSpriteFile(String.Concat(strBkgPath, "GSFs/arcade_topclosed0", rRand.Next(3) + 1, ".gsf"), false, v2ExtraOffset, out iHugeGrassSpriteChoice);
                            }
                        }
                        else if (iTopWave == 1)
                        {
                            // Only top house blocks register colliders in these wave blocks; the
                            // right, bottom and left house blocks rely on the full side walls
                            // added in the collision section, which apply because these blocks
                            // occur only when that side has no neighbour.
                            int iHouse = rRand.Next(2);
                            if (iHouse == 0)
                            {
                                if (bPast)
                                {
                                    _LoadObject_LoadArbitraryStatic(strBkgPath + strTimePeriod + "/House_BlockTop01", new Vector2(71f, 0f), new Vector2(0, 0), 0f);

                                    xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(72, 82, 492, 46));
                                    
                                }
                                else
                                {
                                _LoadObject_LoadArbitraryStatic(strBkgPath + strTimePeriod + "/House_BlockTop01", new Vector2(78f, 0f), new Vector2(0, 0), 0f);

                                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(62, 0, 497, 127));
                                }
                            }
                            else
                            {
                                if (bPast)
                                {
                                    _LoadObject_LoadArbitraryStatic(strBkgPath + strTimePeriod + "/House_BlockTop02", new Vector2(76f, 0f), new Vector2(0, 0), 0f);

                                    xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(221, 82, 343, 48));
                                    xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(73, 68, 166, 56));
                                    // This collider is rotated by 28.35 degrees.
                                    xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(new Rectangle(186, 97, 49, 21), MathHelper.ToRadians(28.35f)));

                                }
                                else
                                {
                                _LoadObject_LoadArbitraryStatic(strBkgPath + strTimePeriod + "/House_BlockTop02", new Vector2(91f, 0f), new Vector2(0, 0), 0f);
                                
                                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(63, -1, 497, 127));

                                }
                            }

                        }
                    }

                    // The right edge block mirrors the top block: it needs a column to the right,
                    // no right river and no right house exit.
                    if (xCurrentRoom.v2Pos.X < xCurrentFloor.iFloorWidth - 1 && !xCurrentRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceB) &&
                        !xCurrentRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceF))
                    {
                        // Each edge consumes one roll here plus one more for the chosen sprite or
                        // house, so the number of calls for the top edge affects which values the
                        // right edge receives.
                        iRightWave = rRand.Next(2);
                        if (iRightWave == 0 || xCurrentRoom.xEast != null)
                        {
                            // Same encoding as the top edge: the seed-parity style, plus 10 when
                            // an east room exists.
                            iBridgeTilesRight = iEdgeDecorChoice + (xCurrentRoom.xEast != null ? 10 : 0);
                            _LoadObject_LoadArbitraryStatic(strBkgPath + strTimePeriod + "/GrassDecor_Right", new Vector2(564f, 77f), new Vector2(0, 0), 0f);
                            if (iBridgeTilesRight >= 10)
                            {
                                _LevelLoading_LoadElmevoSpriteFile(String.Concat(strBkgPath, "GSFs/arcade_rightopen0", rRand.Next(3) + 1, ".gsf"), false, v2ExtraOffset, out iHugeGrassSpriteChoice);
                            }
                            else
                            {
                                _LevelLoading_LoadElmevoSpriteFile(String.Concat(strBkgPath, "GSFs/arcade_rightclosed0", rRand.Next(3) + 1, ".gsf"), false, v2ExtraOffset, out iHugeGrassSpriteChoice);
                            }
                        }
                        else if (iRightWave == 1)
                        {
                            // The right house blocks differ per age in position and origin only;
                            // no colliders are added here.
                            int iHouse = rRand.Next(2);
                            if (iHouse == 0)
                            {
                                if (bPast)
                                {
                                    _LoadObject_LoadArbitraryStatic(strBkgPath + strTimePeriod + "/House_BlockRight01", new Vector2(549f, 209f), new Vector2(29, 185), 0f);
                                }
                                else
                                {
                                _LoadObject_LoadArbitraryStatic(strBkgPath + strTimePeriod + "/House_BlockRight01", new Vector2(554f, 204f), new Vector2(30, 162), 0f);
                                }
                            }
                            else
                            {
                                if (bPast)
                                {
                                    _LoadObject_LoadArbitraryStatic(strBkgPath + strTimePeriod + "/House_BlockRight02", new Vector2(548f, 237f), new Vector2(27, 178), 0f);
                                }
                                else
                                {
                                _LoadObject_LoadArbitraryStatic(strBkgPath + strTimePeriod + "/House_BlockRight02", new Vector2(549f, 237f), new Vector2(28, 175), 0f);
                                }
                            }

                        }
                    }
                    // The bottom edge block runs only with a row below, no bottom river and no
                    // bottom house exit, matching the collider choice in the collision section.
                    if (xCurrentRoom.v2Pos.Y < xCurrentFloor.iFloorHeight - 1 && !xCurrentRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceC) &&
                        !xCurrentRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceG))
                    {
                        // A roll of 1 with no south room places a house block; otherwise the grass
                        // and fence path is used.
                        iBottomWave = rRand.Next(2);
                        if (iBottomWave == 0 || xCurrentRoom.xSouth != null)
                        {
                            iBridgeTilesBot = iEdgeDecorChoice + (xCurrentRoom.xSouth != null ? 10 : 0);
                            _LoadObject_LoadArbitraryStatic(strBkgPath + strTimePeriod + "/GrassDecor_Bot", new Vector2(95f, 315f), new Vector2(0, 0), 0f);
                            if (iBridgeTilesBot >= 10)
                            {
                                _LevelLoading_LoadElmevoSpriteFile(String.Concat(strBkgPath, "GSFs/arcade_botopen0", rRand.Next(3) + 1, ".gsf"), false, v2ExtraOffset, out iHugeGrassSpriteChoice);
                            }
                            else
                            {
                                _LevelLoading_LoadElmevoSpriteFile(String.Concat(strBkgPath, "GSFs/arcade_botclosed0", rRand.Next(3) + 1, ".gsf"), false, v2ExtraOffset, out iHugeGrassSpriteChoice);
                            }
                        }
                        else if (iBottomWave == 1)
                        {
                            // Bottom house blocks are drawn at depth value 120, the same as the
                            // bottom house exits, and add no colliders.
                            int iHouse = rRand.Next(2);
                            if (iHouse == 0)
                            {
                                if (bPast)
                                {
                                    _LoadObject_LoadArbitraryStatic(strBkgPath + strTimePeriod + "/House_BlockBottom01", new Vector2(47f, 275f), new Vector2(0, 0), 120f);
                                }
                                else
                                {
                                _LoadObject_LoadArbitraryStatic(strBkgPath + strTimePeriod + "/House_BlockBottom01", new Vector2(47f, 273f), new Vector2(0, 0), 120f);
                                }
                            }
                            else
                            {
                                if (bPast)
                                {
                                    _LoadObject_LoadArbitraryStatic(strBkgPath + strTimePeriod + "/House_BlockBottom02", new Vector2(80f, 252f), new Vector2(0, 0), 120f);
                                }
                                else
                                {
                                _LoadObject_LoadArbitraryStatic(strBkgPath + strTimePeriod + "/House_BlockBottom02", new Vector2(66f, 262f), new Vector2(0, 0), 120f);
                                }
                            }
                        }
                    }
                    // The left edge block needs a column to the left, no left river and no left
                    // house exit.
                    if (xCurrentRoom.v2Pos.X > 0 && !xCurrentRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceD) && !xCurrentRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceH))
                    {
                        iLeftWave = rRand.Next(2);
                        if (iLeftWave == 0 || xCurrentRoom.xWest != null)
                        {
                            // Same encoding as the other edges, so the fence section can treat all
                            // four sides alike.
                            iBridgeTilesLeft = iEdgeDecorChoice + (xCurrentRoom.xWest != null ? 10 : 0);
                            _LoadObject_LoadArbitraryStatic(strBkgPath + strTimePeriod + "/GrassDecor_Left", new Vector2(2f, 59f), new Vector2(0, 0), 0f);
                            if (iBridgeTilesLeft >= 10)
                            {
                                _LevelLoading_LoadElmevoSpriteFile(String.Concat(strBkgPath, "GSFs/arcade_leftopen0", rRand.Next(3) + 1, ".gsf"), false, v2ExtraOffset, out iHugeGrassSpriteChoice);
                            }
                            else
                            {
                                _LevelLoading_LoadElmevoSpriteFile(String.Concat(strBkgPath, "GSFs/arcade_leftclosed0", rRand.Next(3) + 1, ".gsf"), false, v2ExtraOffset, out iHugeGrassSpriteChoice);
                            }
                        }
                        else if (iLeftWave == 1)
                        {
                            // The present version of left house block two is placed at (0, 64)
                            // with a zero origin, unlike the other three left blocks, which use an
                            // origin near their right edge.
                            int iHouse = rRand.Next(2);
                            if (iHouse == 0)
                            {
                                if (bPast)
                                {
                                    _LoadObject_LoadArbitraryStatic(strBkgPath + strTimePeriod + "/House_BlockLeft01", new Vector2(95f, 137), new Vector2(95f, 75), 0f);
                                }
                                else
                                {
                                _LoadObject_LoadArbitraryStatic(strBkgPath + strTimePeriod + "/House_BlockLeft01", new Vector2(94f, 148), new Vector2(94f, 86), 0f);
                                }
                            }
                            else
                            {
                                if (bPast)
                                {
                                    _LoadObject_LoadArbitraryStatic(strBkgPath + strTimePeriod + "/House_BlockLeft02", new Vector2(92f, 291), new Vector2(92f, 232), 0f);
                                }
                                else
                                {
                                _LoadObject_LoadArbitraryStatic(strBkgPath + strTimePeriod + "/House_BlockLeft02", new Vector2(0f, 64f), new Vector2(0, 0), 70f);
                                }
                            }
                        }
                    }

                    // FENCES / BARRIERS
                    if (iBridgeTilesTop == 0)
                    {
                        // Codes 0 and 10 pick fence style one and 1 and 11 style two; 10 and 11
                        // use the versions with an opening. Any other value, including -1, draws
                        // nothing on this side.
                        _LoadObject_LoadArbitraryStatic(strBkgPath + strTimePeriod + "/Fence01Top", new Vector2(86f, 123f), new Vector2(16f, 34f), 0f);
                    }
                    else if (iBridgeTilesTop == 10)
                    {
                        _LoadObject_LoadArbitraryStatic(strBkgPath + strTimePeriod + "/Fence01TopOpening", new Vector2(86f, 123f), new Vector2(16f, 34f), 0f);
                    }
                    else if (iBridgeTilesTop == 1)
                    {
                        _LoadObject_LoadArbitraryStatic(strBkgPath + strTimePeriod + "/Fence02Top", new Vector2(103f, 126f), new Vector2(10f, 15f), 0f);
                    }
                    else if (iBridgeTilesTop == 11)
                    {
                        _LoadObject_LoadArbitraryStatic(strBkgPath + strTimePeriod + "/Fence02TopOpening", new Vector2(103f, 126f), new Vector2(10f, 19f), 0f);
                    }

                    if (iBridgeTilesRight == 0)
                    {
                        _LoadObject_LoadArbitraryStatic(strBkgPath + strTimePeriod + "/Fence01Right", new Vector2(545f, 99f), new Vector2(0, 0), 30f);
                    }
                    else if (iBridgeTilesRight == 10)
                    {
                        // Side openings need two pieces, one above and one below the gap, so that
                        // each half can sort separately against players passing through.
                        _LoadObject_LoadArbitraryStatic(strBkgPath + strTimePeriod + "/Fence01RightOpeningTop", new Vector2(545f, 99f), new Vector2(0, 0), 30f);
                        _LoadObject_LoadArbitraryStatic(strBkgPath + strTimePeriod + "/Fence01RightOpeningBot", new Vector2(553f, 221f), new Vector2(8f, 21f), 0f);
                    }
                    else if (iBridgeTilesRight == 1)
                    {
                        _LoadObject_LoadArbitraryStatic(strBkgPath + strTimePeriod + "/Fence02Right", new Vector2(543f, 111f), new Vector2(0, 0), 0f);
                    }
                    else if (iBridgeTilesRight == 11)
                    {
                        _LoadObject_LoadArbitraryStatic(strBkgPath + strTimePeriod + "/Fence02RightOpeningTop", new Vector2(543f, 111f), new Vector2(0, 0), 0f);
                        _LoadObject_LoadArbitraryStatic(strBkgPath + strTimePeriod + "/Fence02RightOpeningBot", new Vector2(546f, 220f), new Vector2(3f, 19f), 0f);
                    }

                    // The bottom fence follows the same codes; river rooms keep -1 here and get no
                    // bottom fence.
                    if (iBridgeTilesBot == 0)
                    {
                        _LoadObject_LoadArbitraryStatic(strBkgPath + strTimePeriod + "/Fence01Bot", new Vector2(85f, 308f), new Vector2(16f, 34f), 0f);
                    }
                    else if (iBridgeTilesBot == 10)
                    {
                        _LoadObject_LoadArbitraryStatic(strBkgPath + strTimePeriod + "/Fence01BotOpening", new Vector2(85f, 308f), new Vector2(16f, 34f), 0f);
                    }
                    else if (iBridgeTilesBot == 1)
                    {
                        _LoadObject_LoadArbitraryStatic(strBkgPath + strTimePeriod + "/Fence02Bot", new Vector2(106f, 310f), new Vector2(19f, 15f), 0f);
                    }
                    else if (iBridgeTilesBot == 11)
                    {
                        _LoadObject_LoadArbitraryStatic(strBkgPath + strTimePeriod + "/Fence02BotOpening", new Vector2(92f, 310f), new Vector2(5f, 19f), 0f);
                    }

                    // The left fence uses the same four codes, with textures mirrored from the
                    // right side.
                    if (iBridgeTilesLeft == 0)
                    {
                        _LoadObject_LoadArbitraryStatic(strBkgPath + strTimePeriod + "/Fence01Left", new Vector2(80f, 99f), new Vector2(0, 0), 30f);
                    }
                    else if (iBridgeTilesLeft == 10)
                    {
                        _LoadObject_LoadArbitraryStatic(strBkgPath + strTimePeriod + "/Fence01LeftOpeningTop", new Vector2(80f, 99f), new Vector2(0, 0), 30f);
                        _LoadObject_LoadArbitraryStatic(strBkgPath + strTimePeriod + "/Fence01LeftOpeningBot", new Vector2(85f, 214f), new Vector2(5f, 14f), 0f);
                    }
                    else if (iBridgeTilesLeft == 1)
                    {
                        _LoadObject_LoadArbitraryStatic(strBkgPath + strTimePeriod + "/Fence02Left", new Vector2(87f, 111f), new Vector2(0, 0), 0f);
                    }
                    else if (iBridgeTilesLeft == 11)
                    {
                        _LoadObject_LoadArbitraryStatic(strBkgPath + strTimePeriod + "/Fence02LeftOpeningTop", new Vector2(85f, 111f), new Vector2(0, 0), 0f);
                        _LoadObject_LoadArbitraryStatic(strBkgPath + strTimePeriod + "/Fence02LeftOpeningBot", new Vector2(91f, 218f), new Vector2(6f, 17f), 0f);
                    }

                    // The mimic entrance replaces the normal top edge: it loads its own sprite
                    // file at zero offset (not v2ExtraOffset), registers a full top wall plus two
                    // blocks flanking the door and adds the north zoning field.
                    if (bUpperCornerFencesDisabled)
                    {
                        _LevelLoading_LoadElmevoSpriteFile(strBkgPath + "arcade_mimicentrance.gsf", false, Vector2.Zero, out iHugeGrassSpriteChoice);
                        xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(0, 50, 640, 76));
                        xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(208, 85, 98, 47));
                        xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(331, 85, 102, 47));

                        // Always uses the "Past" fence texture, whatever the age of this room,
                        // drawn at depth value -100.
                        _LoadObject_LoadArbitraryStatic(strBkgPath + "Past/Fence01Top", new Vector2(86f, 123f), new Vector2(16f, 34f), -100f);
                        _LoadObject_LoadArbitraryStatic(strBkgPath + "Bossrooms/Mimic_Mimichus", new Vector2(210f, 0f), Vector2.Zero, 100f);

                        // This strip at x 300 to 337 lies between the two door blocks (which end
                        // at x 306 and start at x 331) and passes entry point 3 to the mimic room.
                        xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(300, 127, 37, 12), Level.ZoneEnum.RogueLike_ZoneNorth, 3));
                    }

                    // A time rift marks each exit whose neighbour is in the other age. The
                    // positions are (320, 91) north, (591, 186) east, (320, 344) south and (50,
                    // 186) west; a missing neighbour skips that side.
                    if (xCurrentRoom.xNorth != null && xCurrentRoom.xNorth.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceK) !=
                        xCurrentRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceK))
                    {
                        TimeRift rift1 = (TimeRift)_EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.RogueLike_EmptyTimeRift, new Vector2(320f, 91f));
                        rift1.SetInfo("lol", -1f);
                    }
                    if (xCurrentRoom.xEast != null && xCurrentRoom.xEast.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceK) !=
                        xCurrentRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceK))
                    {
                        TimeRift rift1 = (TimeRift)_EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.RogueLike_EmptyTimeRift, new Vector2(591f, 186f));
                        rift1.SetInfo("lol", -1f);
                    }
                    if (xCurrentRoom.xSouth != null && xCurrentRoom.xSouth.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceK) !=
                        xCurrentRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceK))
                    {
                        TimeRift rift2 = (TimeRift)_EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.RogueLike_EmptyTimeRift, new Vector2(320f, 344f));
                        rift2.SetInfo("lol", -1f);
                    }
                    if (xCurrentRoom.xWest != null && xCurrentRoom.xWest.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceK) !=
                        xCurrentRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceK))
                    {
                        TimeRift rift1 = (TimeRift)_EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.RogueLike_EmptyTimeRift, new Vector2(50f, 186f));
                        rift1.SetInfo("lol", -1f);
                    }

                    // COLLISION

                    if (xCurrentRoom.xNorth == null)
                    {
                        // With no room above, one 640 by 76 block closes the whole top edge from y
                        // 50 to 126.
                        xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(0, 50, 640, 76));
                    }
                    else
                    {
                        // A north exit gets normal walls only when no house exit or mimic entrance
                        // has already added its own colliders and zoning field.
                        if (!xCurrentRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceE) && !bUpperCornerFencesDisabled)
                        {
                            // Walls cover x 0 to 291 and 339 to 640, and the middle block covers x
                            // 264 to 370 down to y 114. That leaves the zoning strip at y 114 to
                            // 124 as the way out.
                            xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(0, 50, 291, 78));
                            xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(339, 50, 301, 78));
                            xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(264, 50, 106, 64));
                            xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(264, 114, 75, 10), Level.ZoneEnum.RogueLike_ZoneNorth, 3));
                        }
                    }
                    if (xCurrentRoom.xEast == null)
                    {
                        // With no east room, everything from x 542 to the screen edge is blocked.
                        xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(542, 0, 98, 360));
                    }
                    else
                    {
                        // A right house exit already added its colliders, so these walls apply
                        // only without RoomVarianceF.
                        if (!xCurrentRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceF))
                        {
                            // The two blocks leave a gap from y 169 to 213, and the third block
                            // seals everything beyond x 557. The zone at x 550 to 561, y 163 to
                            // 213 catches players in that pocket.
                            xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(541, 0, 100, 169));
                            xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(541, 213, 100, 147));
                            xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(557, 0, 86, 360));
                            xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(550, 163, 11, 50), Level.ZoneEnum.RogueLike_ZoneEast, 4));
                        }
                    }
                    if (xCurrentRoom.xSouth == null)
                    {
                        // With no south room, a 54-high block closes the bottom edge from y 306.
                        xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(0, 306, 640, 54));
                    }
                    else
                    {
                        // River rooms block the whole bottom from y 314 with two posts beside the
                        // bridge. The zoning strip at x 294 to 345 spans the bridge gap.
                        if (xCurrentRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceC))
                        {
                            xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(0, 314, 640, 46));
                            xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(284, 307, 13, 16));
                            xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(343, 307, 13, 16));
                            xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(294, 307, 51, 8), Level.ZoneEnum.RogueLike_ZoneSouth, 1));
                        }
                        else if (!xCurrentRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceG))
                        {
                            // Without a river or house exit, the bottom walls leave x 294 to 346
                            // open; the block from y 316 closes the area below, so the strip at y
                            // 310 to 321 is reached first.
                            xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(346, 306, 294, 56));
                            xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(0, 306, 294, 56));
                            xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(269, 316, 104, 44));
                            xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(289, 310, 62, 11), Level.ZoneEnum.RogueLike_ZoneSouth, 1));
                        }
                    }
                    if (xCurrentRoom.xWest == null)
                    {
                        // With no west room, everything left of x 98 is blocked.
                        xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(0, 0, 98, 360));
                    }
                    else
                    {
                        if (!xCurrentRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceH))
                        {
                            // The west walls leave y 170 to 213 open; the third block seals x 0 to
                            // 81. The zoning strip at x 78 to 89 sits in the pocket between them.
                            xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(0, 0, 99, 170));
                            xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(0, 213, 99, 147));
                            xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(0, 101, 81, 165));
                            xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(78, 165, 11, 51), Level.ZoneEnum.RogueLike_ZoneWest, 2));
                        }
                    }
                }
                else
                {
                    // Interior rooms derive three independent indices from the seed. Example: seed
                    // 257 gives 257 % 3 = 2 (wall C), (257 / 3) % 3 = 85 % 3 = 1 (floor B) and
                    // (257 / 100) % 2 = 2 % 2 = 0 (layout 01).
                    int iInteriorType = xCurrentRoom.iRandSeed % 3;
                    int iFloorType = (xCurrentRoom.iRandSeed / 3) % 3;
                    // The hundreds digit's parity picks between the two floor plans of the chosen
                    // orientation; it does not choose vertical or horizontal itself.
                    int iVertOrHor = (xCurrentRoom.iRandSeed / 100) % 2;

                    // A room above makes the interior vertical, with north and south zoning
                    // fields; otherwise it is horizontal, with west and east fields. Either way
                    // both exits of that axis are registered.
                    if (xCurrentRoom.xNorth != null)
                    {
                        if (iVertOrHor == 0)
                        {
                            // North passes entry point 3 and south passes 1, matching the outdoor
                            // exits.
                            xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(307, 104, 27, 12),
                                Level.ZoneEnum.RogueLike_ZoneNorth, 3));

                            xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(294, 289, 52, 8),
                                Level.ZoneEnum.RogueLike_ZoneSouth, 1));

                            // Interiors use a fixed spawn rectangle per floor plan instead of the
                            // entry-point rectangles used outdoors.
                            xCurrentRoom.recSpawnRectangle = new Rectangle(187, 149, 265, 98);
                            xCurrentRoom.recBounds = new Rectangle(179, 113, 281, 177);

                            // The age picks the past or present floor plan. The wall index then
                            // adds a wall texture and, for most variants, colliders; the floor
                            // index adds a floor texture at depth value -100.
                            if (xCurrentRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceK))
                            {
                                StaticRenderComponent renderVert = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>(strBkgPath + "InteriorVertical_Past01"),
                                    new TransformComponent(Vector2.Zero));
                                renderVert.v2Offset = Vector2.Zero;
                                xRenderMaster.RegisterBelowSorted(renderVert);

                                _LoadObject_LoadArbitraryStatic(strBkgPath + "Indoors/Vertical/DoorUpPast", new Vector2(291f, 65f), new Vector2(0f, 0f), -50f);

                                // Wall variant A of the past plan adds no colliders; variants B
                                // and C add boxes that match their wall textures.
                                if (iInteriorType == 0)
                                {
                                    _LoadObject_LoadArbitraryStatic(strBkgPath + "Indoors/Vertical/VerticalPast01_WallA", new Vector2(186f, 63f), new Vector2(0f, 0f), 0f);
                                }
                                else if (iInteriorType == 1)
                                {
                                    _LoadObject_LoadArbitraryStatic(strBkgPath + "Indoors/Vertical/VerticalPast01_WallB", new Vector2(181f, 64f), new Vector2(0f, 0f), 0f);
                                    xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(160, 87, 85, 38));
                                    xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(396, 87, 85, 38));
                                }
                                else if (iInteriorType == 2)
                                {
                                    _LoadObject_LoadArbitraryStatic(strBkgPath + "Indoors/Vertical/VerticalPast01_WallC", new Vector2(181f, 64f), new Vector2(0f, 0f), 0f);
                                    xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(164, 84, 72, 40));
                                    xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(225, 86, 70, 36));
                                    xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(349, 93, 124, 31));
                                }

                                if (iFloorType == 0)
                                {
                                    _LoadObject_LoadArbitraryStatic(strBkgPath + "Indoors/Vertical/VerticalPast01_FloorA", new Vector2(180f, 114f), new Vector2(0f, 0f), -100f);
                                }
                                else if (iFloorType == 1)
                                {
                                    _LoadObject_LoadArbitraryStatic(strBkgPath + "Indoors/Vertical/VerticalPast01_FloorB", new Vector2(186f, 114f), new Vector2(0f, 0f), -100f);
                                }
                                else if (iFloorType == 2)
                                {
                                    _LoadObject_LoadArbitraryStatic(strBkgPath + "Indoors/Vertical/VerticalPast01_FloorC", new Vector2(183f, 126f), new Vector2(0f, 0f), -100f);
                                }
                            }
                            else
                            {
                                // The present door piece is drawn at depth value 30, while the
                                // past one uses -50.
                                StaticRenderComponent renderVert = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>(strBkgPath + "InteriorVertical_Present01"),
                                new TransformComponent(Vector2.Zero));
                                renderVert.v2Offset = Vector2.Zero;
                                xRenderMaster.RegisterBelowSorted(renderVert);

                                _LoadObject_LoadArbitraryStatic(strBkgPath + "Indoors/Vertical/DoorUpPresent", new Vector2(291f, 65f), new Vector2(0f, 0f), 30f);

                                if (iInteriorType == 0)
                                {
                                    _LoadObject_LoadArbitraryStatic(strBkgPath + "Indoors/Vertical/VerticalPresent01_WallA", new Vector2(182f, 63f), new Vector2(0f, 0f), 0f);
                                    xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(164, 81, 123, 42));
                                    xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(430, 94, 44, 30));
                                }
                                else if (iInteriorType == 1)
                                {
                                    _LoadObject_LoadArbitraryStatic(strBkgPath + "Indoors/Vertical/VerticalPresent01_WallB", new Vector2(181f, 63f), new Vector2(0f, 0f), 0f);
                                    xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(170, 89, 72, 35));
                                    xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(346, 90, 123, 35));
                                }
                                else if (iInteriorType == 2)
                                {
                                    _LoadObject_LoadArbitraryStatic(strBkgPath + "Indoors/Vertical/VerticalPresent01_WallC", new Vector2(180f, 63f), new Vector2(0f, 0f), 0f);
                                    xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(174, 99, 73, 23));
                                }

                                if (iFloorType == 0)
                                {
                                    _LoadObject_LoadArbitraryStatic(strBkgPath + "Indoors/Vertical/VerticalPresent01_FloorA", new Vector2(187f, 113f), new Vector2(0f, 0f), -100f);
                                }
                                else if (iFloorType == 1)
                                {
                                    _LoadObject_LoadArbitraryStatic(strBkgPath + "Indoors/Vertical/VerticalPresent01_FloorB", new Vector2(180f, 101f), new Vector2(0f, 0f), -100f);
                                }
                                else if (iFloorType == 2)
                                {
                                    _LoadObject_LoadArbitraryStatic(strBkgPath + "Indoors/Vertical/VerticalPresent01_FloorC", new Vector2(184f, 128f), new Vector2(0f, 0f), -100f);
                                }
                            }
                        }
                        else if (iVertOrHor == 1)
                        {
                            // Second vertical plan: the north strip is 14 high instead of 12, and
                            // the spawn and bounds are narrower (x 233 to 407).
                            xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(307, 104, 27, 14),
                                Level.ZoneEnum.RogueLike_ZoneNorth, 3));
                            xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(294, 289, 52, 8),
                                Level.ZoneEnum.RogueLike_ZoneSouth, 1));

                            xCurrentRoom.recSpawnRectangle = new Rectangle(232, 155, 176, 86);
                            xCurrentRoom.recBounds = new Rectangle(233, 115, 174, 172);

                            if (xCurrentRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceK))
                            {
                                StaticRenderComponent renderVert = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>(strBkgPath + "InteriorVertical_Past02"),
                                    new TransformComponent(Vector2.Zero));
                                renderVert.v2Offset = Vector2.Zero;
                                xRenderMaster.RegisterBelowSorted(renderVert);

                                _LoadObject_LoadArbitraryStatic(strBkgPath + "Indoors/Vertical/DoorUpPast", new Vector2(291f, 65f), new Vector2(0f, 0f), -50f);

                                if (iInteriorType == 0)
                                {
                                    _LoadObject_LoadArbitraryStatic(strBkgPath + "Indoors/Vertical/VerticalPast02_WallA", new Vector2(231f, 63f), new Vector2(0f, 0f), 0f);
                                }
                                else if (iInteriorType == 1)
                                {
                                    _LoadObject_LoadArbitraryStatic(strBkgPath + "Indoors/Vertical/VerticalPast02_WallB", new Vector2(232f, 64f), new Vector2(0f, 0f), 0f);
                                    xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(224, 101, 71, 23));
                                    xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(345, 101, 71, 23));
                                }
                                else if (iInteriorType == 2)
                                {
                                    _LoadObject_LoadArbitraryStatic(strBkgPath + "Indoors/Vertical/VerticalPast02_WallC", new Vector2(232f, 64f), new Vector2(0f, 0f), 0f);
                                    xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(214, 79, 81, 43));
                                    xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(350, 92, 70, 32));
                                }

                                if (iFloorType == 0)
                                {
                                    _LoadObject_LoadArbitraryStatic(strBkgPath + "Indoors/Vertical/VerticalPast02_FloorA", new Vector2(230f, 114f), new Vector2(0f, 0f), -100f);
                                }
                                else if (iFloorType == 1)
                                {
                                    _LoadObject_LoadArbitraryStatic(strBkgPath + "Indoors/Vertical/VerticalPast02_FloorB", new Vector2(240f, 114f), new Vector2(0f, 0f), -100f);
                                }
                                else if (iFloorType == 2)
                                {
                                    _LoadObject_LoadArbitraryStatic(strBkgPath + "Indoors/Vertical/VerticalPast02_FloorC", new Vector2(234f, 157f), new Vector2(0f, 0f), -100f);
                                }
                            }
                            else
                            {
                                StaticRenderComponent renderVert = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>(strBkgPath + "InteriorVertical_Present02"),
                                new TransformComponent(Vector2.Zero));
                                renderVert.v2Offset = Vector2.Zero;
                                xRenderMaster.RegisterBelowSorted(renderVert);

                                _LoadObject_LoadArbitraryStatic(strBkgPath + "Indoors/Vertical/DoorUpPresent", new Vector2(291f, 65f), new Vector2(0f, 0f), 30f);

                                if (iInteriorType == 0)
                                {
                                    _LoadObject_LoadArbitraryStatic(strBkgPath + "Indoors/Vertical/VerticalPresent02_WallA", new Vector2(230f, 63f), new Vector2(0f, 0f), 0f);
                                    xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(214, 85, 73, 37));
                                }
                                else if (iInteriorType == 1)
                                {
                                    _LoadObject_LoadArbitraryStatic(strBkgPath + "Indoors/Vertical/VerticalPresent02_WallB", new Vector2(230f, 63f), new Vector2(0f, 0f), 0f);
                                    xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(221, 101, 67, 23));
                                    xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(347, 100, 70, 24));
                                }
                                else if (iInteriorType == 2)
                                {
                                    _LoadObject_LoadArbitraryStatic(strBkgPath + "Indoors/Vertical/VerticalPresent02_WallC", new Vector2(230f, 63f), new Vector2(0f, 0f), 0f);
                                    xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(218, 72, 76, 48));
                                }

                                if (iFloorType == 0)
                                {
                                    _LoadObject_LoadArbitraryStatic(strBkgPath + "Indoors/Vertical/VerticalPresent02_FloorA", new Vector2(241f, 113f), new Vector2(0f, 0f), -100f);
                                }
                                else if (iFloorType == 1)
                                {
                                    _LoadObject_LoadArbitraryStatic(strBkgPath + "Indoors/Vertical/VerticalPresent02_FloorB", new Vector2(230f, 101f), new Vector2(0f, 0f), -100f);
                                }
                                else if (iFloorType == 2)
                                {
                                    _LoadObject_LoadArbitraryStatic(strBkgPath + "Indoors/Vertical/VerticalPresent02_FloorC", new Vector2(234f, 103f), new Vector2(0f, 0f), -100f);
                                }
                            }
                        }
                    }
                    else if (iVertOrHor == 0)
                    {
                        // Horizontal plan one puts exits at x 170 to 179 and 460 to 469, just
                        // outside bounds that span x 182 to 458. West passes entry point 2 and
                        // east passes 4.
                        xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(170, 182, 9, 41),
                            Level.ZoneEnum.RogueLike_ZoneWest, 2));
                        xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(460, 182, 9, 41),
                            Level.ZoneEnum.RogueLike_ZoneEast, 4));

                        // Spawn is a sub-rectangle of bounds: x 239 to 405 and y 131 to 287 inside
                        // x 182 to 458 and y 128 to 287.
                        xCurrentRoom.recSpawnRectangle = new Rectangle(239, 131, 166, 156);
                        xCurrentRoom.recBounds = new Rectangle(182, 128, 276, 159);

                        if (xCurrentRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceK))
                        {
                            StaticRenderComponent renderHor = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>(strBkgPath + "InteriorHorizontal_Past01"),
                                new TransformComponent(Vector2.Zero));
                            renderHor.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterBelowSorted(renderHor);

                            if (iInteriorType == 0)
                            {
                                _LoadObject_LoadArbitraryStatic(strBkgPath + "Indoors/Horizontal/HorizontalPast01_WallA", new Vector2(186f, 63f), new Vector2(0f, 0f), 0f);
                            }
                            else if (iInteriorType == 1)
                            {
                                _LoadObject_LoadArbitraryStatic(strBkgPath + "Indoors/Horizontal/HorizontalPast01_WallB", new Vector2(186f, 64f), new Vector2(0f, 0f), 0f);
                                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(162, 92, 88, 31));
                                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(391, 92, 88, 31));
                            }
                            else if (iInteriorType == 2)
                            {
                                _LoadObject_LoadArbitraryStatic(strBkgPath + "Indoors/Horizontal/HorizontalPast01_WallC", new Vector2(187f, 64f), new Vector2(0f, 0f), 0f);
                                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(173, 80, 69, 44));
                                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(226, 77, 96, 45));
                                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(308, 78, 160, 46));
                            }

                            if (iFloorType == 0)
                            {
                                _LoadObject_LoadArbitraryStatic(strBkgPath + "Indoors/Horizontal/HorizontalPast01_FloorA", new Vector2(179f, 130f), new Vector2(0f, 0f), -100f);
                            }
                            else if (iFloorType == 1)
                            {
                                _LoadObject_LoadArbitraryStatic(strBkgPath + "Indoors/Horizontal/HorizontalPast01_FloorB", new Vector2(144f, 131f), new Vector2(0f, 0f), -100f);
                            }
                            else if (iFloorType == 2)
                            {
                                _LoadObject_LoadArbitraryStatic(strBkgPath + "Indoors/Horizontal/HorizontalPast01_FloorC", new Vector2(144f, 134f), new Vector2(0f, 0f), -100f);
                            }
                        }
                        else
                        {
                            StaticRenderComponent renderHor = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>(strBkgPath + "InteriorHorizontal_Present01"),
                                new TransformComponent(Vector2.Zero));
                            renderHor.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterBelowSorted(renderHor);

                            if (iInteriorType == 0)
                            {
                                _LoadObject_LoadArbitraryStatic(strBkgPath + "Indoors/Horizontal/HorizontalPresent01_WallA", new Vector2(180f, 63f), new Vector2(0f, 0f), 0f);
                            }
                            else if (iInteriorType == 1)
                            {
                                _LoadObject_LoadArbitraryStatic(strBkgPath + "Indoors/Horizontal/HorizontalPresent01_WallB", new Vector2(180f, 63f), new Vector2(0f, 0f), 0f);
                                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(167, 72, 123, 54));
                                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(380, 58, 113, 67));
                                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(356, 54, 113, 67));
                            }
                            else if (iInteriorType == 2)
                            {
                                _LoadObject_LoadArbitraryStatic(strBkgPath + "Indoors/Horizontal/HorizontalPresent01_WallC", new Vector2(180f, 63f), new Vector2(0f, 0f), 0f);
                                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(170, 101, 132, 23));
                                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(290, 92, 56, 16));
                                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(336, 103, 68, 18));
                                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(418, 102, 54, 26));
                                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(373, 103, 72, 19));
                                // One round collider of radius 25 at (412, 109) is added alongside
                                // the boxes of this wall variant.
                                xCollisionMaster.RegisterStaticCollider_Outline(new SphereCollider(25f, new Vector2(412, 109f)));
                            }

                            if (iFloorType == 0)
                            {
                                _LoadObject_LoadArbitraryStatic(strBkgPath + "Indoors/Horizontal/HorizontalPresent01_FloorA", new Vector2(180f, 131f), new Vector2(0f, 0f), -100f);
                            }
                            else if (iFloorType == 1)
                            {
                                _LoadObject_LoadArbitraryStatic(strBkgPath + "Indoors/Horizontal/HorizontalPresent01_FloorB", new Vector2(180f, 126f), new Vector2(0f, 0f), -100f);
                            }
                            else if (iFloorType == 2)
                            {
                                _LoadObject_LoadArbitraryStatic(strBkgPath + "Indoors/Horizontal/HorizontalPresent01_FloorC", new Vector2(144f, 130f), new Vector2(0f, 0f), -100f);
                            }
                        }
                    }
                    else if (iVertOrHor == 1)
                    {
                        // Horizontal plan two widens the room: exits at x 154 to 162 and 477 to
                        // 485 around bounds x 167 to 472, but the height shrinks to 111.
                        xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(154, 168, 8, 45),
                            Level.ZoneEnum.RogueLike_ZoneWest, 2));
                        xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(477, 168, 8, 45),
                            Level.ZoneEnum.RogueLike_ZoneEast, 4));

                        xCurrentRoom.recSpawnRectangle = new Rectangle(225, 129, 186, 100);
                        xCurrentRoom.recBounds = new Rectangle(167, 129, 305, 111);

                        if (xCurrentRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceK))
                        {
                            StaticRenderComponent renderHor = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>(strBkgPath + "InteriorHorizontal_Past02"),
                                new TransformComponent(Vector2.Zero));
                            renderHor.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterBelowSorted(renderHor);

                            if (iInteriorType == 0)
                            {
                                _LoadObject_LoadArbitraryStatic(strBkgPath + "Indoors/Horizontal/HorizontalPast02_WallA", new Vector2(176f, 63f), new Vector2(0f, 0f), 0f);
                            }
                            else if (iInteriorType == 1)
                            {
                                _LoadObject_LoadArbitraryStatic(strBkgPath + "Indoors/Horizontal/HorizontalPast02_WallB", new Vector2(171f, 64f), new Vector2(0f, 0f), 0f);
                                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(151, 80, 83, 45));
                                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(406, 80, 83, 45));
                            }
                            else if (iInteriorType == 2)
                            {
                                _LoadObject_LoadArbitraryStatic(strBkgPath + "Indoors/Horizontal/HorizontalPast02_WallC", new Vector2(168f, 64f), new Vector2(0f, 0f), 0f);
                                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(138, 80, 359, 44));
                            }

                            if (iFloorType == 0)
                            {
                                _LoadObject_LoadArbitraryStatic(strBkgPath + "Indoors/Horizontal/HorizontalPast02_FloorA", new Vector2(165f, 127f), new Vector2(0f, 0f), -100f);
                            }
                            else if (iFloorType == 1)
                            {
                                _LoadObject_LoadArbitraryStatic(strBkgPath + "Indoors/Horizontal/HorizontalPast02_FloorB", new Vector2(127f, 130f), new Vector2(0f, 0f), -100f);
                            }
                            else if (iFloorType == 2)
                            {
                                _LoadObject_LoadArbitraryStatic(strBkgPath + "Indoors/Horizontal/HorizontalPast02_FloorC", new Vector2(127f, 129f), new Vector2(0f, 0f), -100f);
                            }
                        }
                        else
                        {
                            StaticRenderComponent renderHor = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>(strBkgPath + "InteriorHorizontal_Present02"),
                                new TransformComponent(Vector2.Zero));
                            renderHor.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterBelowSorted(renderHor);

                            if (iInteriorType == 0)
                            {
                                _LoadObject_LoadArbitraryStatic(strBkgPath + "Indoors/Horizontal/HorizontalPresent02_WallA", new Vector2(164f, 63f), new Vector2(0f, 0f), 0f);
                            }
                            else if (iInteriorType == 1)
                            {
                                _LoadObject_LoadArbitraryStatic(strBkgPath + "Indoors/Horizontal/HorizontalPresent02_WallB", new Vector2(164f, 63f), new Vector2(0f, 0f), 0f);
                                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(145, 84, 130, 40));
                                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(340, 88, 38, 33));
                                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(364, 90, 133, 35));
                            }
                            else if (iInteriorType == 2)
                            {
                                _LoadObject_LoadArbitraryStatic(strBkgPath + "Indoors/Horizontal/HorizontalPresent02_WallC", new Vector2(166f, 63f), new Vector2(0f, 0f), 0f);
                                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(157, 86, 161, 37));
                                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(306, 86, 54, 39));
                                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(342, 85, 146, 36));
                                xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(428, 92, 56, 35));
                                // As in the first horizontal plan, this present wall variant adds
                                // a radius 25 circle, here at (426, 105).
                                xCollisionMaster.RegisterStaticCollider_Outline(new SphereCollider(25f, new Vector2(426, 105f)));
                            }

                            if (iFloorType == 0)
                            {
                                _LoadObject_LoadArbitraryStatic(strBkgPath + "Indoors/Horizontal/HorizontalPresent02_FloorA", new Vector2(170f, 131f), new Vector2(0f, 0f), -100f);
                            }
                            else if (iFloorType == 1)
                            {
                                _LoadObject_LoadArbitraryStatic(strBkgPath + "Indoors/Horizontal/HorizontalPresent02_FloorB", new Vector2(163f, 126f), new Vector2(0f, 0f), -100f);
                            }
                            else if (iFloorType == 2)
                            {
                                _LoadObject_LoadArbitraryStatic(strBkgPath + "Indoors/Horizontal/HorizontalPresent02_FloorC", new Vector2(127f, 117f), new Vector2(0f, 0f), -100f);
                            }
                        }
                    }
                }

                #endregion

            }
            #endregion
        }
    }
}
