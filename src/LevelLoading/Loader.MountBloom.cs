/*
 * Builds one LevelBlueprint per Mount Bloom room, filling each with the zone's identity,
 * background art, bounds, zoning and phasing fields, spawn points and colliders read from a .col
 * file. Every builder follows the same order: it clears the shared static afCurrentHeightLayers
 * and v2CurrentColliderOffset, points the shared lxCurrentSC at a fresh collider list, fills that
 * list through LoadCollidersFromFile, and finally sets afCurrentHeightLayers from the blueprint's
 * layer heights. That static state stays set after the method returns, so two builds running at
 * once would overwrite each other's values. Coordinates are pixels in the room's own space.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using SoG;
namespace LevelLoading
{
    public partial class Loader
    {
        #region MtBloom_BotRight

        /// <summary>
        /// Builds the BotRight interior, a 1373×933 room with four exits (BotLeft, TopRight,
        /// OutsideRight and the flower challenge) and four spawn points; each call returns a new
        /// blueprint.
        /// </summary>
        public static LevelBlueprint GetZone_MountBloom_BotRight()
        {
            // Clearing the shared height layers and collider offset first stops values left by the
            // previously built zone from leaking into this one; the height layers are set again
            // only at the end.
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;

            LevelBlueprint rLB = new LevelBlueprint();
            List<LevelBlueprint.LevelObjectBlueprint> lbp1 = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> lbp2 = new List<LevelBlueprint.LevelObjectBlueprint>();
            // One list serves three roles: lxCurrentSC, lxInvisibleWalls and the target of
            // LoadCollidersFromFile. Because all three share the reference, lxInvisibleWalls is
            // assigned before loading and still ends up holding the loaded colliders.
            List<Collider> temp = new List<Collider>();
            lxCurrentSC = temp;

            #region header...
            rLB.enZone = Level.ZoneEnum.MountBloom_BotRight;
            rLB.sDialogueFiles = "MtBloom";
            rLB.enRegion = Level.WorldRegion.MtBloom;
            rLB.sMenuBackground = "bg11_mtbloom";
            rLB.sDefaultMusic = "MountBloom";
            rLB.sZoneName = "Bkg/Zone015_MountBloom/zonetitle"; 
            rLB.sZoneNameTranslationHandle = "zt_mb"; 

            rLB.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
            rLB.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone015_MountBloom/Inside02",new Vector2(0,0)));
            rLB.lxInvisibleWalls = temp;
            rLB.recLevelBounds = new Rectangle(0, 0, 1373, 933);


            // Add room tints for levelpartitions
            Color tintColor = (new Color(29, 55, 237)) * 0f;

            // The partition reuses recLevelBounds, so it covers the whole room. tintColor is the
            // blue base multiplied by 0f, and Color * float scales all four channels, so the tint
            // works out to (0,0,0,0). The blue values only matter if that factor is raised above
            // zero.
            rLB.lxLevelPartitions.Add(new Level.LevelPartition(rLB.recLevelBounds,
                false, SoG.Level.LevelPartition.ReverbSetting.Normal, tintColor));

            // Each zoning field pairs a rectangle in this room with a target zone and a trailing
            // index.
            rLB.lxZoningFields.Add(new Level.ZoningField(new Rectangle(153, 544, 13, 48),
    Level.ZoneEnum.MountBloom_BotLeft, 1));
            // The trailing 1 lines up with spawn point 1 of GetZone_MountBloom_TopRight,
            // (577,1300), which sits just above TopRight's own field back into BotRight at y 1311.
            rLB.lxZoningFields.Add(new Level.ZoningField(new Rectangle(637, 151, 34, 12),
    Level.ZoneEnum.MountBloom_TopRight, 1));
            rLB.lxZoningFields.Add(new Level.ZoningField(new Rectangle(593, 856, 51, 8),
    Level.ZoneEnum.MountBloom_OutsideRight, 0));
            // The challenge room's exit back here uses index 3, and this room's spawn point 3,
            // (434,554), lies just below this field's rectangle, which spans y 532 to 544.
            rLB.lxZoningFields.Add(new Level.ZoningField(new Rectangle(418, 532, 35, 12),
    Level.ZoneEnum.MountBloom_FlowerChallenge, 0));
            // Spawn slots line up with the indices other rooms' fields carry. For example, slot 1
            // at (617,844) sits just above the OutsideRight exit, which starts at y 856.
            rLB.av2SpawnPoint = new Vector2[4];
            rLB.av2SpawnPoint[0] = new Vector2(191.0f, 561.0f);
            rLB.av2SpawnPoint[1] = new Vector2(617.0f, 844.0f);
            rLB.av2SpawnPoint[2] = new Vector2(655.0f, 192.0f);
            rLB.av2SpawnPoint[3] = new Vector2(434.0f, 554.0f);
            #endregion

            // Reads collider shapes into temp with no offset. The list is already exposed as
            // lxInvisibleWalls and lxCurrentSC, so nothing needs reassigning afterward.
            LoadCollidersFromFile("Bkg/Zone015_MountBloom/Inside02.col",
                temp,
                Vector2.Zero, 0);
            // The sprite and waypoint maps are keyed by file path, with the placement offset as
            // the value. Zero matches the background placed at (0,0).
            rLB.dsv2ElmevoSpriteFiles["Bkg/Zone015_MountBloom/Inside02.gsf"] = Vector2.Zero;
            rLB.dsv2ElmevoWaypointFiles["Bkg/Zone015_MountBloom/Inside02.wpt"] = Vector2.Zero;

            // There are two height layers, 0 and 60. The next line copies them as floats, {0f,
            // 60f}, into the shared afCurrentHeightLayers, which stays set after this method
            // returns.
            rLB.aiLayerDefaultHeight = new int[] { 0, 60 };
            afCurrentHeightLayers = rLB.aiLayerDefaultHeight.Select(x => (float)x).ToArray();
            rLB.aiSpawnColliderLayer = new int[] { 1, 1, 1, 1, 1, 1};

            // Both object lists were created empty and nothing is added to them, so this room has
            // no static or dynamic level objects.
            rLB.lxStaticLevelObjects = lbp1;
            rLB.lxDynamicLevelObjects = lbp2;
            return rLB;
        }
        #endregion

        #region MtBloom_TopRight

        /// <summary>
        /// Builds the TopRight interior, a 1499×1334 room with five exits and seven spawn points,
        /// in the same order as BotRight.
        /// </summary>
        public static LevelBlueprint GetZone_MountBloom_TopRight()
        {
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;

            LevelBlueprint rLB = new LevelBlueprint();
            List<LevelBlueprint.LevelObjectBlueprint> lbp1 = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> lbp2 = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<Collider> temp = new List<Collider>();
            lxCurrentSC = temp;

            #region header...
            rLB.enZone = Level.ZoneEnum.MountBloom_TopRight;
            rLB.sDialogueFiles = "MtBloom";
            rLB.enRegion = Level.WorldRegion.MtBloom;
            rLB.sMenuBackground = "bg11_mtbloom";
            rLB.sDefaultMusic = "MountBloom";
            rLB.sZoneName = "Bkg/Zone015_MountBloom/zonetitle"; 
            rLB.sZoneNameTranslationHandle = "zt_mb"; 

            rLB.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
            rLB.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone015_MountBloom/Inside03",new Vector2(0,0)));
            rLB.lxInvisibleWalls = temp;
            rLB.recLevelBounds = new Rectangle(0, 0, 1499, 1334);


            // Add room tints for levelpartitions
            Color tintColor = (new Color(29, 55, 237)) * 0f;

            rLB.lxLevelPartitions.Add(new Level.LevelPartition(rLB.recLevelBounds,
                false, SoG.Level.LevelPartition.ReverbSetting.Normal, tintColor));

            rLB.lxZoningFields.Add(new Level.ZoningField(new Rectangle(51, 1195, 13, 44),
    Level.ZoneEnum.MountBloom_BotLeft, 2));
            // Index 2 lines up with BotRight's spawn point 2, (655,192), just below BotRight's
            // TopRight exit, which ends at y 163.
            rLB.lxZoningFields.Add(new Level.ZoningField(new Rectangle(553, 1311, 48, 12),
    Level.ZoneEnum.MountBloom_BotRight, 2));
            rLB.lxZoningFields.Add(new Level.ZoningField(new Rectangle(1213, 1132, 33, 12),
    Level.ZoneEnum.MountBloom_PrePoisonRoom, 0));
            rLB.lxZoningFields.Add(new Level.ZoningField(new Rectangle(81, 404, 13, 37),
    Level.ZoneEnum.MountBloom_DecorativeRoom, 0));
            rLB.lxZoningFields.Add(new Level.ZoningField(new Rectangle(1100, 445, 26, 7),
                Level.ZoneEnum.MountBloom_CardRoom, 0));
            // Slots 0 to 3 and 6 each sit beside one of the five fields here. For example, slot 6
            // at (1114,457) lies just below the CardRoom field, which spans y 445 to 452. Slots 4
            // and 5 have no field in this room beside them.
            rLB.av2SpawnPoint = new Vector2[7];
            rLB.av2SpawnPoint[0] = new Vector2(74.0f, 1213.0f);
            rLB.av2SpawnPoint[1] = new Vector2(577.0f, 1300.0f);
            rLB.av2SpawnPoint[2] = new Vector2(1228.0f, 1152.0f);
            rLB.av2SpawnPoint[3] = new Vector2(100.0f, 419.0f);
            rLB.av2SpawnPoint[4] = new Vector2(439.0f, 1144.0f);
            rLB.av2SpawnPoint[5] = new Vector2(225.0f, 415.0f);
            rLB.av2SpawnPoint[6] = new Vector2(1114.0f, 457.0f);
            #endregion

            LoadCollidersFromFile("Bkg/Zone015_MountBloom/Inside03.col",
                temp,
                Vector2.Zero, 0);
            rLB.dsv2ElmevoSpriteFiles["Bkg/Zone015_MountBloom/Inside03.gsf"] = Vector2.Zero;
            rLB.dsv2ElmevoWaypointFiles["Bkg/Zone015_MountBloom/Inside03.wpt"] = Vector2.Zero;

            rLB.aiLayerDefaultHeight = new int[] { 0, 60 };
            afCurrentHeightLayers = rLB.aiLayerDefaultHeight.Select(x => (float)x).ToArray();
            // There are seven entries, one per spawn slot of this room.
            rLB.aiSpawnColliderLayer = new int[] { 1, 1, 1, 1, 1, 1, 1};

            rLB.lxStaticLevelObjects = lbp1;
            rLB.lxDynamicLevelObjects = lbp2;
            return rLB;
        }
        #endregion

        #region MountBloom_OutsideRight

        /// <summary>
        /// Builds the outdoor room east of BotRight, with a single exit back to BotRight. It sets
        /// no sZoneName or translation handle and adds no level partition.
        /// </summary>
        public static LevelBlueprint GetZone_MountBloom_OutsideRight()
        {
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;

            LevelBlueprint rLB = new LevelBlueprint();
            List<LevelBlueprint.LevelObjectBlueprint> lbp1 = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> lbp2 = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<Collider> temp = new List<Collider>();
            lxCurrentSC = temp;

            #region header...
            rLB.enZone = Level.ZoneEnum.MountBloom_OutsideRight;
            rLB.sDialogueFiles = "MtBloom";
            rLB.enRegion = Level.WorldRegion.MtBloom;
            rLB.sMenuBackground = "bg11_mtbloom";
            rLB.sDefaultMusic = "MountBloom";

            rLB.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
            rLB.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone015_MountBloom/Outside02",new Vector2(0,0)));
            rLB.lxInvisibleWalls = temp;
            rLB.recLevelBounds = new Rectangle(0, 0, 774, 481);


            // Index 1 lines up with BotRight's spawn point 1 at (617,844), next to BotRight's exit
            // at (593,856).
            rLB.lxZoningFields.Add(new Level.ZoningField(new Rectangle(395, 110, 31, 8),
    Level.ZoneEnum.MountBloom_BotRight, 1));
            // Four slots are allocated but only slot 0 is set, so slots 1 to 3 keep Vector2's
            // default of (0,0). Slot 0 at (410,125) sits just below the exit rectangle, which
            // spans y 110 to 118.
            rLB.av2SpawnPoint = new Vector2[4];
            rLB.av2SpawnPoint[0] = new Vector2(410, 125);
            #endregion

            LoadCollidersFromFile("Bkg/Zone015_MountBloom/Outside02.col",
                temp,
                Vector2.Zero, 0);
            // Only a sprite file is registered here; unlike the interior rooms, no waypoint file
            // is added.
            rLB.dsv2ElmevoSpriteFiles["Bkg/Zone015_MountBloom/Outside02.gsf"] = Vector2.Zero;

            rLB.aiLayerDefaultHeight = new int[] { 0, 60 };
            afCurrentHeightLayers = rLB.aiLayerDefaultHeight.Select(x => (float)x).ToArray();
            rLB.aiSpawnColliderLayer = new int[] { 1, 1, 1, 1, 1, 1};

            rLB.lxStaticLevelObjects = lbp1;
            rLB.lxDynamicLevelObjects = lbp2;
            return rLB;
        }
        #endregion

        #region MountBloom_OutsideLeft

        /// <summary>
        /// Builds the outdoor room that links EvergrindFields_East on its west edge with BotLeft.
        /// Like OutsideRight, it adds no level partition and no zone title.
        /// </summary>
        public static LevelBlueprint GetZone_MountBloom_OutsideLeft()
        {
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;

            LevelBlueprint rLB = new LevelBlueprint();
            List<LevelBlueprint.LevelObjectBlueprint> lbp1 = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> lbp2 = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<Collider> temp = new List<Collider>();
            lxCurrentSC = temp;

            #region header...
            rLB.enZone = Level.ZoneEnum.MountBloom_OutsideLeft;
            rLB.sDialogueFiles = "MtBloom";
            rLB.enRegion = Level.WorldRegion.MtBloom;
            rLB.sMenuBackground = "bg11_mtbloom";
            rLB.sDefaultMusic = "";

            rLB.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
            rLB.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone015_MountBloom/Outside01",new Vector2(0,0)));
            // In this builder the sprite file is registered before colliders load; the other
            // builders register it afterward.
            rLB.dsv2ElmevoSpriteFiles["Bkg/Zone015_MountBloom/Outside01.gsf"] = Vector2.Zero;
            rLB.lxInvisibleWalls = temp;
            rLB.recLevelBounds = new Rectangle(0, 0, 967, 519);

            // This is a 12-pixel strip on the west edge covering y 300 to 438. Spawn point 0 at
            // (24,369) lies just east of it, inside the room.
            rLB.lxZoningFields.Add(new Level.ZoningField(new Rectangle(0, 300, 12, 138),
                Level.ZoneEnum.EvergrindFields_East, 1));
            rLB.lxZoningFields.Add(new Level.ZoningField(new Rectangle(629, 125, 31, 13),
    Level.ZoneEnum.MountBloom_BotLeft, 0));
            // Four slots are allocated and two are filled. Slot 1 at (643,158) sits below the
            // BotLeft field, which ends at y 138.
            rLB.av2SpawnPoint = new Vector2[4];
            rLB.av2SpawnPoint[0] = new Vector2(24.0f, 369.0f);
            rLB.av2SpawnPoint[1] = new Vector2(643.0f, 158.0f);
            #endregion

            LoadCollidersFromFile("Bkg/Zone015_MountBloom/Outside01.col",
                temp,
                Vector2.Zero, 0);

            rLB.aiLayerDefaultHeight = new int[] { 0, 60 };
            afCurrentHeightLayers = rLB.aiLayerDefaultHeight.Select(x => (float)x).ToArray();
            rLB.aiSpawnColliderLayer = new int[] { 1, 1, 1, 1, 1, 1};

            rLB.lxStaticLevelObjects = lbp1;
            rLB.lxDynamicLevelObjects = lbp2;
            return rLB;
        }
        #endregion

        #region SpinsectChallenge

        /// <summary>
        /// Builds the 640×643 spinsect challenge room, whose only exit leads to BotLeft with index
        /// 3.
        /// </summary>
        public static LevelBlueprint GetZone_MountBloom_SpinsectChallenge()
        {
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;

            LevelBlueprint rLB = new LevelBlueprint();
            List<LevelBlueprint.LevelObjectBlueprint> lbp1 = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> lbp2 = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<Collider> temp = new List<Collider>();
            lxCurrentSC = temp;

            #region header...
            rLB.enZone = Level.ZoneEnum.MountBloom_SpinsectChallenge;
            rLB.sDialogueFiles = "MtBloom";
            rLB.enRegion = Level.WorldRegion.MtBloom;
            rLB.sMenuBackground = "bg11_mtbloom";
            rLB.sDefaultMusic = "MountBloom";

            rLB.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
            rLB.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone015_MountBloom/SpinsectChallenge2",new Vector2(0,0)));
            rLB.lxInvisibleWalls = temp;
            rLB.recLevelBounds = new Rectangle(0,0,640,643);


            // Add room tints for levelpartitions
            Color tintColor = (new Color(29, 55, 237)) * 0f;

            // As in the other interiors, the single partition spans recLevelBounds with a fully
            // transparent tint.
            rLB.lxLevelPartitions.Add(new Level.LevelPartition(rLB.recLevelBounds,
                false, SoG.Level.LevelPartition.ReverbSetting.Normal, tintColor));

            rLB.lxZoningFields.Add(new Level.ZoningField(new Rectangle(287, 617, 53, 14),
                                            Level.ZoneEnum.MountBloom_BotLeft, 3));
            // Three slots are allocated and only slot 0 is set, at (313,607), just above the exit
            // rectangle that starts at y 617.
            rLB.av2SpawnPoint = new Vector2[3];
            rLB.av2SpawnPoint[0] = new Vector2(313, 607);
            #endregion

            LoadCollidersFromFile("Bkg/Zone015_MountBloom/SpinsectChallenge2.col",
                temp,
                Vector2.Zero, 0);
            rLB.dsv2ElmevoSpriteFiles["Bkg/Zone015_MountBloom/SpinsectChallenge2.gsf"] = new Vector2(0,0);

            rLB.aiLayerDefaultHeight = new int[] { 0, 60 };
            afCurrentHeightLayers = rLB.aiLayerDefaultHeight.Select(x => (float)x).ToArray();
            rLB.aiSpawnColliderLayer = new int[] { 1, 1, 1, 1, 1, 1};

            rLB.lxStaticLevelObjects = lbp1;
            rLB.lxDynamicLevelObjects = lbp2;
            return rLB;
        }
        #endregion

        #region FlowerDebuffChallenge

        /// <summary>
        /// Builds the flower challenge as two rooms in one blueprint: the main room at the origin
        /// and the chest room shifted 1000 pixels right. The two are joined by a pair of phasing
        /// fields rather than zoning fields, and each has its own partition.
        /// </summary>
        public static LevelBlueprint GetZone_MountBloom_FlowerDebuffChallenge()
        {
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;
            // This holds only the chest-room collider path; the initial value is overwritten
            // before it is used.
            string colFileName = "";


            LevelBlueprint rLB = new LevelBlueprint();
            List<LevelBlueprint.LevelObjectBlueprint> lbp1 = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> lbp2 = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<Collider> temp = new List<Collider>();
            lxCurrentSC = temp;

            #region header...
            rLB.enZone = Level.ZoneEnum.MountBloom_FlowerChallenge;
            rLB.sDialogueFiles = "MtBloom";
            rLB.enRegion = Level.WorldRegion.MtBloom;
            rLB.sMenuBackground = "bg11_mtbloom";
            rLB.sDefaultMusic = "MountBloom";

            rLB.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
            rLB.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone015_MountBloom/FlowerChallenge",new Vector2(0,0)));
            // The chest room's art is placed at x offset 1000. The same (1000,0) offset is passed
            // for its colliders and sprite file below, and keeping all three equal keeps its art
            // and collision aligned.
            rLB.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone015_MountBloom/FlowerChallenge_ChestRoom",new Vector2(1000,0)));
            rLB.lxInvisibleWalls = temp;
            // Bounds start at y 270, so this region spans x 0 to 640 and y 270 to 667. It does not
            // include the chest room at x 1000.
            rLB.recLevelBounds = new Rectangle(0,270,640,397);


            // Add room tints for levelpartitions
            Color tintColor = (new Color(29, 55, 237)) * 0f;

            rLB.lxLevelPartitions.Add(new Level.LevelPartition(rLB.recLevelBounds,
                false, SoG.Level.LevelPartition.ReverbSetting.Normal, tintColor));

            // The second partition covers the chest room, spanning x 1000 to 1640 and y -50 to
            // 413.
            rLB.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(1000, -50, 640, 463),
                false, SoG.Level.LevelPartition.ReverbSetting.Normal, tintColor));


            rLB.lxZoningFields.Add(new Level.ZoningField(new Rectangle(291, 639, 60, 14),
                                                Level.ZoneEnum.MountBloom_BotRight, 3));
            // This field covers x 302 to 341 and y 411 to 420 of the main room. Its target works
            // out to (1000,0) + (318,382) = (1318,382), which lies inside the chest-room
            // partition.
            rLB.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(302, 411, 39, 9),
                                                new Vector2(1000,0)+new Vector2(318,382),1));
            
            // This return field sits in chest-room coordinates (x 1293 to 1348) and targets
            // (320,426), close to spawn point 1 at (318,430), just below the first field.
            rLB.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(1293, 398, 55, 8),
                                                new Vector2(320,426), 1));
            // Five slots are allocated and three are set. Slot 0 at (318,628) sits just above the
            // BotRight exit, which starts at y 639.
            rLB.av2SpawnPoint = new Vector2[5];
            rLB.av2SpawnPoint[0] = new Vector2(318, 628);
            rLB.av2SpawnPoint[1] = new Vector2(318, 430);
            rLB.av2SpawnPoint[2] = new Vector2(1427, 979);
            #endregion

            // The main room's colliders load at zero offset, and the chest room's colliders follow
            // into the same list, so temp ends up holding both sets.
            LoadCollidersFromFile("Bkg/Zone015_MountBloom/FlowerChallenge.col",
                temp,
                Vector2.Zero, 0);
            rLB.dsv2ElmevoSpriteFiles["Bkg/Zone015_MountBloom/FlowerChallenge.gsf"] = new Vector2(0,0);
            colFileName = "Bkg/Zone015_MountBloom/FlowerChallenge_ChestRoom.col";
            // The (1000,0) offset moves the chest-room colliders onto its art, which is placed at
            // x 1000.
            LoadCollidersFromFile(colFileName, temp,
                new Vector2(1000, 0), 0);
            rLB.dsv2ElmevoSpriteFiles["Bkg/Zone015_MountBloom/FlowerChallenge_ChestRoom.gsf"] = new Vector2(1000,0);

            rLB.aiLayerDefaultHeight = new int[] { 0, 60 };
            afCurrentHeightLayers = rLB.aiLayerDefaultHeight.Select(x => (float)x).ToArray();
            rLB.aiSpawnColliderLayer = new int[] { 1, 1, 1, 1, 1, 1};

            rLB.lxStaticLevelObjects = lbp1;
            rLB.lxDynamicLevelObjects = lbp2;
            return rLB;
        }
        /// <summary>
        /// Builds zone MountBloom_FlowerChallenge_ExplodingShrooms from the main FlowerChallenge
        /// art and colliders only, with no chest-room art and no zoning or phasing fields.
        /// </summary>
        public static LevelBlueprint GetZone_MountBloom_FlowerDebuffChallenge_ChestRoom()
        {
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;


            LevelBlueprint rLB = new LevelBlueprint();
            List<LevelBlueprint.LevelObjectBlueprint> lbp1 = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> lbp2 = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<Collider> temp = new List<Collider>();
            lxCurrentSC = temp;

            #region header...
            rLB.enZone = Level.ZoneEnum.MountBloom_FlowerChallenge_ExplodingShrooms;
            rLB.sDialogueFiles = "MtBloom";
            rLB.enRegion = Level.WorldRegion.MtBloom;
            rLB.sMenuBackground = "bg11_mtbloom";
            rLB.sDefaultMusic = "MountBloom";

            rLB.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
            rLB.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone015_MountBloom/FlowerChallenge",new Vector2(0,0)));
            rLB.lxInvisibleWalls = temp;
            // Bounds start at y 0 here, unlike the y 270 start that
            // GetZone_MountBloom_FlowerDebuffChallenge uses for the same art.
            rLB.recLevelBounds = new Rectangle(0, 0, 640, 667);


            // Add room tints for levelpartitions
            Color tintColor = (new Color(29, 55, 237)) * 0f;

            rLB.lxLevelPartitions.Add(new Level.LevelPartition(rLB.recLevelBounds,
                false, SoG.Level.LevelPartition.ReverbSetting.Normal, tintColor));
            rLB.av2SpawnPoint = new Vector2[5];
            rLB.av2SpawnPoint[0] = new Vector2(317, 588);
            rLB.av2SpawnPoint[1] = new Vector2(1479, 1413);
            rLB.av2SpawnPoint[2] = new Vector2(1427, 979);
            #endregion

            // Only colliders are loaded; no sprite or waypoint file is registered for this zone.
            LoadCollidersFromFile("Bkg/Zone015_MountBloom/FlowerChallenge.col",
                temp,
                Vector2.Zero, 0);

            // The layer heights and the shared float copy match every other builder in this class:
            // {0, 60} and {0f, 60f}.
            rLB.aiLayerDefaultHeight = new int[] { 0, 60 };
            afCurrentHeightLayers = rLB.aiLayerDefaultHeight.Select(x => (float)x).ToArray();
            rLB.aiSpawnColliderLayer = new int[] { 1, 1, 1, 1, 1, 1};

            // Both object lists are returned empty, as in each of the other rooms built here.
            rLB.lxStaticLevelObjects = lbp1;
            rLB.lxDynamicLevelObjects = lbp2;
            return rLB;
        }
        #endregion
    }
}
