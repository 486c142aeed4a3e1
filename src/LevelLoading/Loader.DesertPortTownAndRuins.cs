/*
 * Builds the level blueprints for four desert zones: a port town with nine interiors, a three-room
 * cave, and two ruin rooms that link to each other. Every method follows the same order. It clears
 * the shared statics afCurrentHeightLayers and v2CurrentColliderOffset, points lxCurrentSC at a
 * fresh wall list, and fills in zone data, sprites, partitions, phasing and zoning fields and
 * spawn points. It then loads collider files into that list and sets the layer heights last.
 * Interiors share one coordinate space with the outdoor map but sit far off it on the diagonal, so
 * a room's sprite, partition, collider offset and doorway targets all use the same base vector.
 */
using Microsoft.Xna.Framework;
using SoG;
using System.Collections.Generic;

namespace LevelLoading
{
    public partial class Loader
    {
        /// <summary>
        /// Port town outdoor map plus nine interiors placed at (3000,3000), (4000,4000) and so on
        /// up to (11000,11000), 1000 apart on both axes. Each interior gets a background sprite, a
        /// level partition and a collider load at its base, and pairs of phasing fields connect its
        /// doors to the outdoor map or to another interior.
        /// </summary>
        public static LevelBlueprint GetZone_Desert_PortTown()
        {
            // Both statics are reset before anything else so values from the previously built zone
            // do not carry into this one; the height layers stay null until the end of the method.
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;
            LevelBlueprint level = new LevelBlueprint();
            List<LevelBlueprint.LevelObjectBlueprint> lxStaticLevelObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> lxDynamicLevelObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<Collider> lxInvisibleWalls = new List<Collider>();
            // lxCurrentSC, level.lxInvisibleWalls and lxInvisibleWalls all refer to this one list
            // object, so any collider added to it later is seen through all three references.
            lxCurrentSC = lxInvisibleWalls;
            level.enZone = Level.ZoneEnum.Desert_PortTown;
            level.sDialogueFiles = "Desert";
            level.enRegion = Level.WorldRegion.Desert;
            level.sMenuBackground = "bg13_desert";
            level.sDefaultMusic = "PortMonnaie";
            level.sZoneName = "Bkg/Zone017_Desert/title_portmonnaie";
            level.sZoneNameTranslationHandle = "zt_port";
            level.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
            level.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone017_Desert/Map05", new Vector2(0f, 0f)));
            // Each interior sprite sits at its base vector, and that room's partition, collider
            // offset and phasing-field targets must use the same vector or the art, walls and
            // doorways drift apart. For example, the author house has its sprite at (3000,3000),
            // its partition at (3000,3000,640,360) and its colliders offset by (3000,3000).
            level.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone017_Desert/inside_authorhouse", new Vector2(3000f, 3000f)));
            level.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone017_Desert/inside_home1", new Vector2(4000f, 4000f)));
            level.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone017_Desert/inside_church", new Vector2(5000f, 5000f)));
            level.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone017_Desert/inside_houseboat", new Vector2(6000f, 6000f)));
            level.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone017_Desert/inside_icecreambar", new Vector2(7000f, 7000f)));
            level.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone017_Desert/inside_mayorF1", new Vector2(8000f, 8000f)));
            level.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone017_Desert/inside_mayorF2", new Vector2(9000f, 9000f)));
            level.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone017_Desert/inside_warehouse", new Vector2(10000f, 10000f)));
            level.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone017_Desert/inside_churchBasement", new Vector2(11000f, 11000f)));
            level.lxInvisibleWalls = lxInvisibleWalls;
            // The outdoor map spans 1517 by 1388, so every interior starting at 3000 lies outside
            // it and is reached through phasing fields or through spawn points 2 and 4.
            level.recLevelBounds = new Rectangle(0, 0, 1517, 1388);
            // The first partition reuses the level bounds for the outdoor map; the nine that
            // follow each cover one interior, 640 wide at its base.
            level.lxLevelPartitions.Add(new Level.LevelPartition(level.recLevelBounds, false, Level.LevelPartition.ReverbSetting.Normal));
            level.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(3000, 3000, 640, 360), false, Level.LevelPartition.ReverbSetting.Normal));
            level.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(4000, 4000, 640, 360), false, Level.LevelPartition.ReverbSetting.Normal));
            level.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(5000, 5000, 640, 360), false, Level.LevelPartition.ReverbSetting.Normal));
            level.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(6000, 6000, 640, 360), false, Level.LevelPartition.ReverbSetting.Normal));
            level.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(7000, 7000, 640, 360), false, Level.LevelPartition.ReverbSetting.Normal));
            // The mayor's ground floor is 634 tall instead of 360 because its front door target at
            // offset (318,524) and its return field at y 8528 lie below offset 360.
            level.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(8000, 8000, 640, 634), false, Level.LevelPartition.ReverbSetting.Normal));
            level.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(9000, 9000, 640, 360), false, Level.LevelPartition.ReverbSetting.Normal));
            level.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(10000, 10000, 640, 360), false, Level.LevelPartition.ReverbSetting.Normal));
            level.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(11000, 11000, 640, 360), false, Level.LevelPartition.ReverbSetting.Normal));
            // Phasing fields come in pairs of a trigger rectangle and the point it sends to. Here
            // the town door at (472,166,36,5) sends to (3000,3000)+(320,262) = (3320,3262), which
            // is 5 above the matching return field on the next line (y 3267 to 3274). That field
            // sends back to (489,179), 8 below this rectangle's bottom edge at y 171.
            level.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(472, 166, 36, 5), new Vector2(3000f, 3000f) + new Vector2(320f, 262f), 1));
            level.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(3294, 3267, 52, 7), new Vector2(489f, 179f), 1));
            // home1's door is a thin side entry, 5 wide and 13 tall, sending to (4439,4201). Its
            // return field (4446,4187,5,29) sends back to (1097,164), at x 1097 where this
            // rectangle ends.
            level.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(1092, 158, 5, 13), new Vector2(4000f, 4000f) + new Vector2(439f, 201f), 1));
            level.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(4446, 4187, 5, 29), new Vector2(1097f, 164f), 1));
            level.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(445, 432, 31, 5), new Vector2(5000f, 5000f) + new Vector2(318f, 322f), 1));
            level.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(5294, 5330, 52, 7), new Vector2(461f, 442f), 1));
            // This pair links two interiors rather than the town: the church field at (5374,5270)
            // sends to (11446,11134) in the basement, and the basement field at (11429,11125)
            // sends back to (5392,5266).
            level.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(5374, 5270, 32, 6), new Vector2(11000f, 11000f) + new Vector2(446f, 134f), 1));
            level.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(11429, 11125, 34, 6), new Vector2(5000f, 5000f) + new Vector2(392f, 266f), 1));
            level.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(1014, 1020, 26, 5), new Vector2(6000f, 6000f) + new Vector2(300f, 238f), 1));
            level.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(6273, 6244, 52, 7), new Vector2(1027f, 1029f), 1));
            level.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(653, 500, 33, 5), new Vector2(7000f, 7000f) + new Vector2(321f, 262f), 1));
            level.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(7294, 7269, 52, 6), new Vector2(669f, 508f), 1));
            level.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(1001, 693, 28, 5), new Vector2(8000f, 8000f) + new Vector2(318f, 524f), 1));
            level.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(8294, 8528, 52, 5), new Vector2(1015f, 703f), 1));
            // A second exit pair for the mayor's ground floor: the town field (932,560,4,16) sends
            // to (8154,8217), and the field at (8148,8200) sends back to (926,566).
            level.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(932, 560, 4, 16), new Vector2(8000f, 8000f) + new Vector2(154f, 217f), 1));
            level.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(8148, 8200, 6, 29), new Vector2(926f, 566f), 1));
            // Stairs between the mayor's two floors: (8392,8179) on the ground floor sends to
            // (9410,9192), and (9395,9178) sends back to (8411,8196). These two and the next two
            // fields pass a fourth argument of 2, unlike the rest.
            level.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(8392, 8179, 36, 7), new Vector2(9000f, 9000f) + new Vector2(410f, 192f), 1, 2));
            level.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(9395, 9178, 30, 5), new Vector2(8000f, 8000f) + new Vector2(411f, 196f), 1, 2));
            // Outdoor entry to the mayor's upper floor at (1000,417), sending to (9338,9174).
            level.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(1000, 417, 31, 6), new Vector2(9000f, 9000f) + new Vector2(338f, 174f), 1, 2));
            // Count - 1 picks the field added on the line above, so this line must stay directly
            // after that Add; another Add placed between them would move the setting onto the
            // wrong field.
            level.lxPhasingFields[level.lxPhasingFields.Count - 1].ibitEnforceColliderLayer = 2;
            // Return from the upper floor to the town at (1015,443), 20 below the bottom of the
            // outdoor field it pairs with, which ends at y 423. It is the only field in this zone
            // whose third argument is 2 instead of 1.
            level.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(9317, 9158, 41, 7), new Vector2(1015f, 443f), 2, 2));
            level.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(1252, 692, 33, 6), new Vector2(10000f, 10000f) + new Vector2(320f, 260f), 1));
            level.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(10294, 10267, 52, 6), new Vector2(1269f, 704f), 1));
            // Two exits to other desert zones. One is a strip along the top of the map near spawn
            // point 0 at (818,100). The other is a tall strip from x 1510 to 1519, crossing the
            // right bound at 1517, next to spawn point 1 at (1502,714).
            level.lxZoningFields.Add(new Level.ZoningField(new Rectangle(746, 87, 151, 8), Level.ZoneEnum.Desert_Left, 2));
            level.lxZoningFields.Add(new Level.ZoningField(new Rectangle(1510, 653, 9, 120), Level.ZoneEnum.Desert_MidBot, 2));
            // All five spawn points are set. Points 2 and 4 lie inside the mayor's ground floor
            // and the author house, each written as a room offset added to that room's base.
            level.av2SpawnPoint = new Vector2[5];
            level.av2SpawnPoint[0] = new Vector2(818f, 100f);
            level.av2SpawnPoint[1] = new Vector2(1502f, 714f);
            level.av2SpawnPoint[2] = new Vector2(308f, 226f) + new Vector2(8000f, 8000f);
            level.av2SpawnPoint[3] = new Vector2(893f, 391f);
            level.av2SpawnPoint[4] = new Vector2(200f, 200f) + new Vector2(3000f, 3000f);
            // Collider files load in the same base order as the sprites, and each call passes the
            // room's base as the offset and 0 as the last argument. While these calls run,
            // afCurrentHeightLayers still holds the null set at the start.
            LoadCollidersFromFile("Bkg/Zone017_Desert/town.col", lxInvisibleWalls, Vector2.Zero, 0);
            // dsv2ElmevoSpriteFiles is keyed by file path with a Vector2 matching the file's base;
            // in this zone only the outdoor map and the warehouse get an entry.
            level.dsv2ElmevoSpriteFiles["Bkg/Zone017_Desert/town.gsf"] = new Vector2(0f, 0f);
            LoadCollidersFromFile("Bkg/Zone017_Desert/inside_authorhouse.col", lxInvisibleWalls, new Vector2(3000f, 3000f), 0);
            LoadCollidersFromFile("Bkg/Zone017_Desert/inside_home1.col", lxInvisibleWalls, new Vector2(4000f, 4000f), 0);
            LoadCollidersFromFile("Bkg/Zone017_Desert/inside_church.col", lxInvisibleWalls, new Vector2(5000f, 5000f), 0);
            LoadCollidersFromFile("Bkg/Zone017_Desert/inside_houseboat.col", lxInvisibleWalls, new Vector2(6000f, 6000f), 0);
            LoadCollidersFromFile("Bkg/Zone017_Desert/inside_icecreambar.col", lxInvisibleWalls, new Vector2(7000f, 7000f), 0);
            LoadCollidersFromFile("Bkg/Zone017_Desert/inside_mayorF1.col", lxInvisibleWalls, new Vector2(8000f, 8000f), 0);
            LoadCollidersFromFile("Bkg/Zone017_Desert/inside_mayorF2.col", lxInvisibleWalls, new Vector2(9000f, 9000f), 0);
            LoadCollidersFromFile("Bkg/Zone017_Desert/inside_warehouse.col", lxInvisibleWalls, new Vector2(10000f, 10000f), 0);
            level.dsv2ElmevoSpriteFiles["Bkg/Zone017_Desert/inside_warehouse.gsf"] = new Vector2(10000f, 10000f);
            LoadCollidersFromFile("Bkg/Zone017_Desert/inside_churchbasement.col", lxInvisibleWalls, new Vector2(11000f, 11000f), 0);
            // There are two layers: index 0 keeps the int default of 0, and index 1 is 200 here,
            // while the cave and the ruins use 45.
            int[] aiLayerDefaultHeight;
            { var temp = new int[2]; temp[1] = 200; aiLayerDefaultHeight = temp; }
            level.aiLayerDefaultHeight = aiLayerDefaultHeight;
            // The ints are copied into a new float array, so level.aiLayerDefaultHeight and
            // afCurrentHeightLayers hold separate arrays and a write to one does not reach the
            // other.
            float[] afLayerHeights = new float[aiLayerDefaultHeight.Length];
            for (int i = 0; i < aiLayerDefaultHeight.Length; i++)
            {
                afLayerHeights[i] = aiLayerDefaultHeight[i];
            }
            // This is set only after every collider file has loaded, and it still points at this
            // array when the method returns.
            afCurrentHeightLayers = afLayerHeights;
            // All six entries are set to 1.
            level.aiSpawnColliderLayer = new int[6];
            level.aiSpawnColliderLayer[0] = 1;
            level.aiSpawnColliderLayer[1] = 1;
            level.aiSpawnColliderLayer[2] = 1;
            level.aiSpawnColliderLayer[3] = 1;
            level.aiSpawnColliderLayer[4] = 1;
            level.aiSpawnColliderLayer[5] = 1;
            // No objects are added to either list in this method, so the blueprint receives both
            // lists empty.
            level.lxStaticLevelObjects = lxStaticLevelObjects;
            level.lxDynamicLevelObjects = lxDynamicLevelObjects;
            return level;
        }

        /// <summary>
        /// A cave made of three rooms: cave03a at the origin and cave03b and cave03c at (3000,3000)
        /// and (4000,4000). Phasing fields chain them a to b and b to c in both directions, and
        /// zoning fields lead out from room a to Desert_MidBot and from room c to Desert_MidTop.
        /// </summary>
        public static LevelBlueprint GetZone_Desert_MagicNumberCaveMain()
        {
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;
            LevelBlueprint level = new LevelBlueprint();
            List<LevelBlueprint.LevelObjectBlueprint> lxStaticLevelObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> lxDynamicLevelObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<Collider> lxInvisibleWalls = new List<Collider>();
            lxCurrentSC = lxInvisibleWalls;
            level.enZone = Level.ZoneEnum.Desert_MagicNumberCaveMain;
            level.sDialogueFiles = "Desert";
            level.enRegion = Level.WorldRegion.Desert;
            level.sMenuBackground = "bg13_desert";
            level.sDefaultMusic = "Desert";
            level.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
            level.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone017_Desert/cave03a", new Vector2(0f, 0f)));
            level.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone017_Desert/cave03b", new Vector2(3000f, 3000f)));
            level.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone017_Desert/cave03c", new Vector2(4000f, 4000f)));
            level.lxInvisibleWalls = lxInvisibleWalls;
            level.recLevelBounds = new Rectangle(0, 0, 640, 516);
            level.lxLevelPartitions.Add(new Level.LevelPartition(level.recLevelBounds, false, Level.LevelPartition.ReverbSetting.Normal));
            level.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(3000, 3000, 640, 360), false, Level.LevelPartition.ReverbSetting.Normal));
            level.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(4000, 4000, 640, 382), false, Level.LevelPartition.ReverbSetting.Normal));
            // The first exit sits on the bottom edge of room a, near spawn point 0 at (311,460).
            // The second lies in room c at its base plus (303,87), near spawn point 1 at c's base
            // plus (324,109).
            level.lxZoningFields.Add(new Level.ZoningField(new Rectangle(282, 467, 57, 7), Level.ZoneEnum.Desert_MidBot, 4));
            level.lxZoningFields.Add(new Level.ZoningField(new Rectangle(4303, 4087, 35, 9), Level.ZoneEnum.Desert_MidTop, 2));
            level.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(295, 114, 33, 7), new Vector2(3000f, 3000f) + new Vector2(313f, 316f), 1));
            level.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(3281, 3322, 59, 7), new Vector2(310f, 131f), 1));
            // This field leads from the top of room b at (3296,3087) to the bottom of room c at
            // (4323,4330). The next field, at c's bottom (4291,4342), leads back to (3311,3104),
            // 10 below this field's bottom edge at 3094.
            level.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(3296, 3087, 32, 7), new Vector2(4000f, 4000f) + new Vector2(323f, 330f), 1));
            level.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(4291, 4342, 58, 6), new Vector2(3000f, 3000f) + new Vector2(311f, 104f), 1));
            // Only entries 0 to 2 are set; entries 3 and 4 keep the default Vector2.Zero.
            level.av2SpawnPoint = new Vector2[5];
            level.av2SpawnPoint[0] = new Vector2(311f, 460f);
            level.av2SpawnPoint[1] = new Vector2(4000f, 4000f) + new Vector2(324f, 109f);
            level.av2SpawnPoint[2] = new Vector2(407f, 1166f);
            // No dsv2ElmevoSpriteFiles entry is added for this zone.
            LoadCollidersFromFile("Bkg/Zone017_Desert/cave03a.col", lxInvisibleWalls, Vector2.Zero, 0);
            LoadCollidersFromFile("Bkg/Zone017_Desert/cave03b.col", lxInvisibleWalls, new Vector2(3000f, 3000f), 0);
            LoadCollidersFromFile("Bkg/Zone017_Desert/cave03c.col", lxInvisibleWalls, new Vector2(4000f, 4000f), 0);
            // This uses the same two-layer setup as the town, with layer 1 at 45.
            int[] aiLayerDefaultHeight;
            { var temp = new int[2]; temp[1] = 45; aiLayerDefaultHeight = temp; }
            level.aiLayerDefaultHeight = aiLayerDefaultHeight;
            float[] afLayerHeights = new float[aiLayerDefaultHeight.Length];
            for (int i = 0; i < aiLayerDefaultHeight.Length; i++)
            {
                afLayerHeights[i] = aiLayerDefaultHeight[i];
            }
            afCurrentHeightLayers = afLayerHeights;
            level.aiSpawnColliderLayer = new int[6];
            level.aiSpawnColliderLayer[0] = 1;
            level.aiSpawnColliderLayer[1] = 1;
            level.aiSpawnColliderLayer[2] = 1;
            level.aiSpawnColliderLayer[3] = 1;
            level.aiSpawnColliderLayer[4] = 1;
            level.aiSpawnColliderLayer[5] = 1;
            level.lxStaticLevelObjects = lxStaticLevelObjects;
            level.lxDynamicLevelObjects = lxDynamicLevelObjects;
            return level;
        }

        /// <summary>
        /// A single ruin room at the origin with no interiors, partitions or phasing fields. It
        /// links out to Desert_MidTop at the bottom and to Desert_MainRuins02 at the top.
        /// </summary>
        public static LevelBlueprint GetZone_Desert_MainRuins01()
        {
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;
            LevelBlueprint level = new LevelBlueprint();
            List<LevelBlueprint.LevelObjectBlueprint> lxStaticLevelObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> lxDynamicLevelObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<Collider> lxInvisibleWalls = new List<Collider>();
            lxCurrentSC = lxInvisibleWalls;
            level.enZone = Level.ZoneEnum.Desert_MainRuins01;
            level.sDialogueFiles = "Desert";
            level.enRegion = Level.WorldRegion.Desert;
            level.sMenuBackground = "bg13_desert";
            level.sDefaultMusic = "Desert";
            level.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
            level.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone017_Desert/ruin01", new Vector2(0f, 0f)));
            level.lxInvisibleWalls = lxInvisibleWalls;
            level.recLevelBounds = new Rectangle(0, 0, 640, 360);
            level.lxZoningFields.Add(new Level.ZoningField(new Rectangle(294, 307, 53, 7), Level.ZoneEnum.Desert_MidTop, 4));
            // The top exit at (288,126,62,7) leads to the second ruin room, whose only exit leads
            // back here. Spawn point 1 at (320,147) sits 14 below this field's bottom edge at 133.
            level.lxZoningFields.Add(new Level.ZoningField(new Rectangle(288, 126, 62, 7), Level.ZoneEnum.Desert_MainRuins02, 0));
            // Only the first two of the five spawn points are set; the rest stay at Vector2.Zero.
            level.av2SpawnPoint = new Vector2[5];
            level.av2SpawnPoint[0] = new Vector2(320f, 303f);
            level.av2SpawnPoint[1] = new Vector2(320f, 147f);
            LoadCollidersFromFile("Bkg/Zone017_Desert/ruin01.col", lxInvisibleWalls, Vector2.Zero, 0);
            level.dsv2ElmevoSpriteFiles["Bkg/Zone017_Desert/ruin01.gsf"] = new Vector2(0f, 0f);
            int[] aiLayerDefaultHeight;
            { var temp = new int[2]; temp[1] = 45; aiLayerDefaultHeight = temp; }
            level.aiLayerDefaultHeight = aiLayerDefaultHeight;
            float[] afLayerHeights = new float[aiLayerDefaultHeight.Length];
            for (int i = 0; i < aiLayerDefaultHeight.Length; i++)
            {
                afLayerHeights[i] = aiLayerDefaultHeight[i];
            }
            afCurrentHeightLayers = afLayerHeights;
            level.aiSpawnColliderLayer = new int[6];
            level.aiSpawnColliderLayer[0] = 1;
            level.aiSpawnColliderLayer[1] = 1;
            level.aiSpawnColliderLayer[2] = 1;
            level.aiSpawnColliderLayer[3] = 1;
            level.aiSpawnColliderLayer[4] = 1;
            level.aiSpawnColliderLayer[5] = 1;
            level.lxStaticLevelObjects = lxStaticLevelObjects;
            level.lxDynamicLevelObjects = lxDynamicLevelObjects;
            return level;
        }

        /// <summary>
        /// The second ruin room is a tall 640 by 1082 map whose only exit, at the bottom, returns
        /// to Desert_MainRuins01. Like that room, it adds no partitions or phasing fields.
        /// </summary>
        public static LevelBlueprint GetZone_Desert_MainRuins02()
        {
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;
            LevelBlueprint level = new LevelBlueprint();
            List<LevelBlueprint.LevelObjectBlueprint> lxStaticLevelObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> lxDynamicLevelObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<Collider> lxInvisibleWalls = new List<Collider>();
            lxCurrentSC = lxInvisibleWalls;
            level.enZone = Level.ZoneEnum.Desert_MainRuins02;
            level.sDialogueFiles = "Desert";
            level.enRegion = Level.WorldRegion.Desert;
            level.sMenuBackground = "bg13_desert";
            level.sDefaultMusic = "Desert";
            level.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
            level.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone017_Desert/ruin02", new Vector2(0f, 0f)));
            level.lxInvisibleWalls = lxInvisibleWalls;
            level.recLevelBounds = new Rectangle(0, 0, 640, 1082);
            level.lxZoningFields.Add(new Level.ZoningField(new Rectangle(294, 1043, 52, 8), Level.ZoneEnum.Desert_MainRuins01, 1));
            level.av2SpawnPoint = new Vector2[5];
            // Spawn point 0 at (320,1032) sits 11 above the exit field's top at 1043, and spawn
            // point 1 at (320,205) is near the top of the map.
            level.av2SpawnPoint[0] = new Vector2(320f, 1032f);
            level.av2SpawnPoint[1] = new Vector2(320f, 205f);
            LoadCollidersFromFile("Bkg/Zone017_Desert/ruin02.col", lxInvisibleWalls, Vector2.Zero, 0);
            level.dsv2ElmevoSpriteFiles["Bkg/Zone017_Desert/ruin02.gsf"] = new Vector2(0f, 0f);
            int[] aiLayerDefaultHeight;
            { var temp = new int[2]; temp[1] = 45; aiLayerDefaultHeight = temp; }
            level.aiLayerDefaultHeight = aiLayerDefaultHeight;
            float[] afLayerHeights = new float[aiLayerDefaultHeight.Length];
            for (int i = 0; i < aiLayerDefaultHeight.Length; i++)
            {
                afLayerHeights[i] = aiLayerDefaultHeight[i];
            }
            afCurrentHeightLayers = afLayerHeights;
            level.aiSpawnColliderLayer = new int[6];
            level.aiSpawnColliderLayer[0] = 1;
            level.aiSpawnColliderLayer[1] = 1;
            level.aiSpawnColliderLayer[2] = 1;
            level.aiSpawnColliderLayer[3] = 1;
            level.aiSpawnColliderLayer[4] = 1;
            level.aiSpawnColliderLayer[5] = 1;
            level.lxStaticLevelObjects = lxStaticLevelObjects;
            level.lxDynamicLevelObjects = lxDynamicLevelObjects;
            return level;
        }
    }
}
