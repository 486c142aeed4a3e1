/*
 * Builds the level blueprints for three zones: the southern and western Evergrind fields and the
 * mansion reached from the south. Each static method works the same way. It clears the shared
 * static height layers and collider offset, then creates fresh object and wall lists. It points
 * the static lxCurrentSC at the new wall list and fills a new LevelBlueprint with assets, bounds,
 * partitions, spawns, zoning and phasing fields. Last, it loads collider files into that same wall
 * list. Interiors sit far to the right of the main map, at x offsets such as 2000, 3000 or 5000,
 * and phasing fields move the player between them and the outside area.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

using SoG;

namespace LevelLoading
{
    public partial class Loader
    {

        #region EVERGRIND SOUTH

        /// <summary>
        /// Lays out the southern fields with a house interior at x 3000 and a grotto at x 5000.
        /// Both sit outside the 1896-wide main bounds and are reached only through the phasing
        /// fields below.
        /// </summary>
        public static LevelBlueprint GetZone_EvergrindFields_South()
        {
            afCurrentHeightLayers = null; //reset it in case we're moving from level to level.
            // Resets the static collider offset so nothing from the previously built zone carries
            // over. None of these methods set it again afterwards.
            v2CurrentColliderOffset = Vector2.Zero;
            LevelBlueprint lbReturn = new LevelBlueprint();

            List<LevelBlueprint.LevelObjectBlueprint> laLevelStaticObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> laLevelDynamicObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<Collider> laInvisibleWalls = new List<Collider>();
            // The shared static lxCurrentSC now refers to this call's wall list, the same object
            // later stored in lxInvisibleWalls, so it follows whichever zone was built most
            // recently.
            lxCurrentSC = laInvisibleWalls;

            lbReturn.enZone = Level.ZoneEnum.EvergrindFields_South;
            lbReturn.sDialogueFiles = "EvergrindFields";
            lbReturn.enRegion = Level.WorldRegion.EvergrindSouth;
            lbReturn.sMenuBackground = "bg07_evergrindfields";
            lbReturn.sDefaultMusic = "EvergrindFields";
            lbReturn.sZoneName = "Bkg/Zone011_EvergrindSouth/zonetitle";
            lbReturn.sZoneNameTranslationHandle = "zt_egs";

            lbReturn.dsv2ElmevoSpriteFiles["Bkg/Zone011_EvergrindSouth/South.gsf"] = Vector2.Zero;
            // (5000,0)+(68,0) gives (5068,0). That is the same offset used for the grottis
            // background and South_grotto.col, so the sprite file, background and walls of the
            // grotto are placed together.
            lbReturn.dsv2ElmevoSpriteFiles["Bkg/Zone011_EvergrindSouth/South_groto.gsf"] = new Vector2(5000, 0) + new Vector2(68, 0);
            lbReturn.dsv2ElmevoWaypointFiles["Bkg/Zone011_EvergrindSouth/evergrindsouth.wpt"] = Vector2.Zero;

            lbReturn.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
            lbReturn.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone011_EvergrindSouth/southbkg", new Vector2(0, 0)));
            // (3000,0)+(145,31) gives (3145,31), matching the offset passed for South_bowhouse.col
            // further down.
            lbReturn.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone011_EvergrindSouth/bowhouse_bg", new Vector2(3000, 0) + new Vector2(145, 31)));
            lbReturn.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone011_EvergrindSouth/grottis", new Vector2(5000, 0) + new Vector2(68, 0)));

            // Because List is a reference type, colliders that LoadCollidersFromFile adds to
            // laInvisibleWalls later in this method still show up in lxInvisibleWalls.
            lbReturn.lxInvisibleWalls = laInvisibleWalls;
            lbReturn.recLevelBounds = new Rectangle(0, 0, 1896, 953); //The bounds of the entire island.

            lbReturn.lxLevelPartitions.Add(new Level.LevelPartition(lbReturn.recLevelBounds, false, Level.LevelPartition.ReverbSetting.Normal)); //Default partition
            // The house partition spans x 3000 to 3640, which covers the house arrival point
            // (3323,299) and the house exit field.
            lbReturn.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(3000, 0, 640, 360), true, Level.LevelPartition.ReverbSetting.Normal));
            // The grotto partition, x 5000 to 5640 and y 0 to 360, is the only one in this file
            // with Cave reverb. It covers the grotto arrival (5343,331) and the exit field
            // (5320,346,49,14).
            lbReturn.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(5000, 0, 640, 360), true, Level.LevelPartition.ReverbSetting.Cave));
            // Three default layer heights, 0, 60 and 120, are stored. Unlike the mansion,
            // afCurrentHeightLayers is left null here.
            int[] aiCiH = { 0, 60, 120 };
            lbReturn.aiLayerDefaultHeight = aiCiH;

            lbReturn.av2SpawnPoint = new Vector2[] { new Vector2(711, 113) /*Zoning Area S<->EGW*/, new Vector2(1871, 732) /*House at GameStart*/,
            new Vector2(1346, 931), new Vector2(1022, 618)/*To Mansion*/, new Vector2(1022, 421)/* East Evergrind Fields */ };
            // aiSpawnColliderLayer is a parallel array sized from av2SpawnPoint. When a spawn
            // point is added, its entry must be set below, or it stays at the int default of 0.
            lbReturn.aiSpawnColliderLayer = new int[lbReturn.av2SpawnPoint.Length];
            lbReturn.aiSpawnColliderLayer[0] = 3;
            lbReturn.aiSpawnColliderLayer[1] = 1;
            lbReturn.aiSpawnColliderLayer[2] = 1;
            lbReturn.aiSpawnColliderLayer[3] = 2;
            lbReturn.aiSpawnColliderLayer[4] = 2;

            // The trailing number lines up with a spawn index in the target zone where that zone
            // is built here. Spawn 0 here, (711,113), sits just below this city field, whose y
            // range is 88 to 99.
            lbReturn.lxZoningFields.Add(new Level.ZoningField(new Rectangle(669, 88, 86, 11), new Rectangle(669, 88, 86, 19),
                Level.ZoneEnum.EvergrindCity_Main, 4));
            // The field runs x 1887 to 1896, which is the right edge of the 1896-wide bounds. Its
            // second rectangle starts 8 px further left and ends at the same edge.
            lbReturn.lxZoningFields.Add(new Level.ZoningField(new Rectangle(1887, 670, 9, 135), new Rectangle(1879, 670, 17, 135),
                     Level.ZoneEnum.HalloweenForestWest, 0));
            // y 945 to 953 is the bottom strip of the 953-high bounds.
            lbReturn.lxZoningFields.Add(new Level.ZoningField(new Rectangle(1313, 945, 70, 8), new Rectangle(1313, 949, 70, 8),
                     Level.ZoneEnum.Desert_Right, 0));
            // This uses the single-rectangle overload. Index 0 lines up with the mansion's spawn
            // 0, (320,471), which sits just above the mansion's exit field.
            lbReturn.lxZoningFields.Add(new Level.ZoningField(new Rectangle(994, 402, 58, 7),
                Level.ZoneEnum.MarinoMansion_Main, 0));


            // The target is (3000,0)+(323,299), which gives (3323,299). That is 16 px above the
            // top edge of the house exit field at y 315, so the arrival point lies outside the
            // return field.
            lbReturn.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(298, 677, 34, 12), //go into the house
                new Vector2(3000, 0) + new Vector2(323, 299), 1));
            // The target (315,695) is 6 px below the entry field, whose y range is 677 to 689.
            lbReturn.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(3297, 315, 53, 13), //exit the house
                new Vector2(315, 695), 1));
            // The target is (5343,331), 15 px above the grotto exit field starting at y 346.
            lbReturn.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(1427, 298, 37, 7), //go to southern screen grotto
                new Vector2(5000, 0) + new Vector2(343, 331), 1));
            // This is the only field here passing 2 rather than 1. It lands at (1445,314), just
            // below the grotto entry field, whose y range is 298 to 305.
            lbReturn.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(5320, 346, 49, 14), //exit the grotto
                new Vector2(1445, 314), 2));
            
            // The same laInvisibleWalls list is passed to each load, each time with the offset of
            // the area that file belongs to.
            LoadCollidersFromFile("Bkg/Zone011_EvergrindSouth/South.col", laInvisibleWalls, Vector2.Zero, 0);
            LoadCollidersFromFile("Bkg/Zone011_EvergrindSouth/South_bowhouse.col", laInvisibleWalls, new Vector2(3000, 0) + new Vector2(145, 31),0);
            LoadCollidersFromFile("Bkg/Zone011_EvergrindSouth/South_grotto.col", laInvisibleWalls, new Vector2(5000, 0) + new Vector2(68, 0),0);

            // The double sign at (1734,736) stands west of the east exit field, whose y range is
            // 670 to 805.
            laLevelStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_DoubleSign, new Vector2(1734, 736), true, 0f, 1));

            // The object lists are attached only at the end, and the dynamic list is left empty.
            lbReturn.lxStaticLevelObjects = laLevelStaticObjects;
            lbReturn.lxDynamicLevelObjects = laLevelDynamicObjects;
            return lbReturn;
        }

        #endregion

        #region MARINO MANSION

        /// <summary>
        /// Eleven mansion rooms are stacked 2000 px apart along x. Each room has a background, a
        /// partition and a collider file at the same offset, and the hallway at the origin doubles
        /// as the default partition.
        /// </summary>
        public static LevelBlueprint GetZone_MarinoMansion_Main()
        {
            afCurrentHeightLayers = null; //reset it in case we're moving from level to level.
            v2CurrentColliderOffset = Vector2.Zero;
            LevelBlueprint lbReturn = new LevelBlueprint();

            List<LevelBlueprint.LevelObjectBlueprint> laLevelStaticObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> laLevelDynamicObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<Collider> laInvisibleWalls = new List<Collider>();
            lxCurrentSC = laInvisibleWalls;

            lbReturn.enZone = Level.ZoneEnum.MarinoMansion_Main;
            // The mansion reuses the EvergrindFields dialogue and the EvergrindSouth region. It
            // sets no zone title or translation handle.
            lbReturn.sDialogueFiles = "EvergrindFields";
            lbReturn.enRegion = Level.WorldRegion.EvergrindSouth;
            lbReturn.sMenuBackground = "bg04_evergrind";
            lbReturn.sDefaultMusic = "MarinoMansion";

            lbReturn.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();

            // Background offsets run 0, 2000, … 20000. The partitions and collider calls below use
            // the same sequence, and keeping the three aligned places each room's art over its
            // walls.
            lbReturn.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone011_EvergrindSouth/Mansion/01Hallway", new Vector2(0, 0)));
            lbReturn.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone011_EvergrindSouth/Mansion/02Mancave", new Vector2(2000, 0)));
            lbReturn.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone011_EvergrindSouth/Mansion/03Library", new Vector2(4000, 0)));
            lbReturn.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone011_EvergrindSouth/Mansion/04Kitchen", new Vector2(6000, 0)));
            lbReturn.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone011_EvergrindSouth/Mansion/05Cellar", new Vector2(8000, 0)));
            lbReturn.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone011_EvergrindSouth/Mansion/06HallwayB", new Vector2(10000, 0)));
            lbReturn.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone011_EvergrindSouth/Mansion/07Matsal", new Vector2(12000, 0)));
            lbReturn.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone011_EvergrindSouth/Mansion/08Throne", new Vector2(14000, 0)));
            lbReturn.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone011_EvergrindSouth/Mansion/09PlantRoom", new Vector2(16000, 0)));
            lbReturn.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone011_EvergrindSouth/Mansion/10MasterBedroom", new Vector2(18000, 0)));
            lbReturn.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone011_EvergrindSouth/Mansion/11MarinoBedroom", new Vector2(20000, 0)));

            lbReturn.lxInvisibleWalls = laInvisibleWalls;
            // 640 by 493 is the hallway alone, so every other room lies outside recLevelBounds and
            // relies on its own partition.
            lbReturn.recLevelBounds = new Rectangle(0, 0, 640, 493); //The bounds of the entire island.

            lbReturn.lxLevelPartitions.Add(new Level.LevelPartition(lbReturn.recLevelBounds, false, Level.LevelPartition.ReverbSetting.Normal)); //Default partition
            lbReturn.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(2000, 0, 640, 493), false, Level.LevelPartition.ReverbSetting.Normal));
            lbReturn.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(4000, 0, 640, 493), false, Level.LevelPartition.ReverbSetting.Normal));
            lbReturn.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(6000, 0, 640, 360), false, Level.LevelPartition.ReverbSetting.Normal));
            // The cellar partition starts at y -100 and is 560 high, so it covers y -100 to 460.
            // It is the only mansion partition passing true.
            lbReturn.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(8000, -100, 640, 560), true, Level.LevelPartition.ReverbSetting.Normal));
            lbReturn.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(10000, 0, 640, 641), false, Level.LevelPartition.ReverbSetting.Normal));
            lbReturn.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(12000, 0, 640, 493), false, Level.LevelPartition.ReverbSetting.Normal));
            // The throne room and plant room partitions start lower, at y 7 and y 58, unlike the
            // rooms at y 0.
            lbReturn.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(14000, 7, 640, 360), false, Level.LevelPartition.ReverbSetting.Normal));
            lbReturn.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(16000, 58, 640, 360), false, Level.LevelPartition.ReverbSetting.Normal));
            lbReturn.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(18000, 0, 640, 360), false, Level.LevelPartition.ReverbSetting.Normal));
            lbReturn.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(20000, 0, 640, 360), false, Level.LevelPartition.ReverbSetting.Normal));


            // The target is (2483,371), 8 px left of the mancave return field at x 2491 to 2496,
            // so arrival is outside that field.
            lbReturn.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(100, 248, 7, 55), //from hallway to mancave
                new Vector2(2000, 0) + new Vector2(483, 371), 1));
            // The target (112,276) lies right of the hallway field at x 100 to 107. The same point
            // is reused as spawn 3.
            lbReturn.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(2491, 344, 5, 53), //from mancave to hallway
                new Vector2(112, 276), 1));
            lbReturn.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(534, 248, 7, 55), //from hallway to library
                new Vector2(4000, 0) + new Vector2(153, 372), 1));
            lbReturn.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(4142, 344, 7, 53), //from library to hallway
                new Vector2(527, 277), 1));
            // HallwayB at x 10000 is the hub. The throne room, dining room, plant room, kitchen
            // and Marino bedroom all connect through it, and the master bedroom connects through
            // the plant room.
            lbReturn.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(293, 98, 54, 6), //from hallway to hallwayB
                new Vector2(10000, 0) + new Vector2(320, 584), 1));
            lbReturn.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(10283, 592, 73, 7), //from hallwayB to hallway
                new Vector2(321, 112), 1));
            lbReturn.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(4292, 98, 54, 7), //from library to kitchen
                new Vector2(6000, 0) + new Vector2(322, 326), 1));
            lbReturn.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(6284, 333, 72, 7), //from kitchen to library
                new Vector2(4000, 0) + new Vector2(320, 114), 1));
            lbReturn.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(6407, 264, 34, 9), //from kitchen to cellar
                new Vector2(8000, 0) + new Vector2(318, 59), 1));
            lbReturn.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(8291, 41, 57, 9), //from cellar to kitchen
                new Vector2(6000, 0) + new Vector2(424, 255), 1));
            lbReturn.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(6141, 228, 7, 54), //from kitchen to hallwayB
                new Vector2(10000, 0) + new Vector2(526, 467), 1));
            lbReturn.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(10534, 439, 7, 57), //from hallwayB to kitchen
                new Vector2(6000, 0) + new Vector2(156, 254), 1));
            lbReturn.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(10100, 440, 7, 55), //from hallwayB to matsal
                new Vector2(12000, 0) + new Vector2(484, 288), 1));
            lbReturn.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(12491, 260, 7, 52), //from matsal to hallwayB
                new Vector2(10000, 0) + new Vector2(113, 466), 1));
            lbReturn.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(10292, 98, 55, 6), //from hallwayB to throneroom
                new Vector2(14000, 0) + new Vector2(322, 342), 1));
            lbReturn.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(14283, 351, 73, 7), //from throneroom to hallwayB
                new Vector2(10000, 0) + new Vector2(321, 113), 1));
            lbReturn.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(10100, 247, 6, 56), //from hallwayB to plantroom
                new Vector2(16000, 0) + new Vector2(480, 304), 1));
            lbReturn.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(16492, 276, 6, 54), //from plantroom to hallwayB
                new Vector2(10000, 0) + new Vector2(118, 275), 1));
            lbReturn.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(16312, 185, 53, 7), //from plantroom to masterbedroom
                new Vector2(18000, 0) + new Vector2(324, 276), 1));
            lbReturn.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(18284, 284, 72, 6), //from masterbedroom to plantroom
                new Vector2(16000, 0) + new Vector2(342, 200), 1));
            lbReturn.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(10534, 248, 7, 56), //from hallwayB to marino bedroom
                new Vector2(20000, 0) + new Vector2(211, 245), 1));
            lbReturn.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(20196, 219, 7, 53), //from marino bedroom to hallwayB
                new Vector2(10000, 0) + new Vector2(524, 275), 1));

            // This is the only way out of the mansion. Index 4 lines up with the southern fields'
            // spawn 4, (1022,421), just below that map's mansion entrance field at (994,402,58,7).
            lbReturn.lxZoningFields.Add(new Level.ZoningField(new Rectangle(284, 477, 73, 7), Level.ZoneEnum.EvergrindFields_South, 4));

            // The spawns are from the south (320,471), the kitchen (6424,214), the hallway below
            // the hallwayB door (320,114), and the hallway beside the mancave door (112,276).
            lbReturn.av2SpawnPoint = new Vector2[] { new Vector2(320, 471) /*From EGS*/, new Vector2(424, 214) + new Vector2(6000,0), new Vector2(320, 114), new Vector2(112, 276) };
            // The mansion uses a single height layer, at 0.
            int[] aiCiH = { 0}; //Cave Input Height
            lbReturn.aiLayerDefaultHeight = aiCiH;
            // Only the mansion rebuilds afCurrentHeightLayers. The loop converts each int height
            // to float, so { 0 } becomes a one-element array holding 0f.
            afCurrentHeightLayers = new float[aiCiH.Length];
            for (int i = 0; i < aiCiH.Length; ++i)
            {
                afCurrentHeightLayers[i] = aiCiH[i];
            }
            // All four mansion spawns use collider layer 1.
            lbReturn.aiSpawnColliderLayer = new int[lbReturn.av2SpawnPoint.Length];
            lbReturn.aiSpawnColliderLayer[0] = 1;
            lbReturn.aiSpawnColliderLayer[1] = 1;
            lbReturn.aiSpawnColliderLayer[2] = 1;
            lbReturn.aiSpawnColliderLayer[3] = 1;

            // There is one collider file per room, at the same 2000-step offset as its background
            // and partition.
            LoadCollidersFromFile("Bkg/Zone011_EvergrindSouth/Mansion/Mansion_Hallway.col", laInvisibleWalls, new Vector2(0, 0),0);
            LoadCollidersFromFile("Bkg/Zone011_EvergrindSouth/Mansion/Mansion_Mancave.col", laInvisibleWalls, new Vector2(2000, 0),0);
            LoadCollidersFromFile("Bkg/Zone011_EvergrindSouth/Mansion/Mansion_Library.col", laInvisibleWalls, new Vector2(4000, 0),0);
            LoadCollidersFromFile("Bkg/Zone011_EvergrindSouth/Mansion/Mansion_Kitchen.col", laInvisibleWalls, new Vector2(6000, 0),0);
            LoadCollidersFromFile("Bkg/Zone011_EvergrindSouth/Mansion/Mansion_Cellar.col", laInvisibleWalls, new Vector2(8000, 0),0);
            LoadCollidersFromFile("Bkg/Zone011_EvergrindSouth/Mansion/Mansion_HallwayB.col", laInvisibleWalls, new Vector2(10000, 0),0);
            LoadCollidersFromFile("Bkg/Zone011_EvergrindSouth/Mansion/Mansion_Matsal.col", laInvisibleWalls, new Vector2(12000, 0),0);
            LoadCollidersFromFile("Bkg/Zone011_EvergrindSouth/Mansion/Mansion_Throne.col", laInvisibleWalls, new Vector2(14000, 0),0);
            LoadCollidersFromFile("Bkg/Zone011_EvergrindSouth/Mansion/Mansion_PlantRoom.col", laInvisibleWalls, new Vector2(16000, 0),0);
            LoadCollidersFromFile("Bkg/Zone011_EvergrindSouth/Mansion/Mansion_MasterBedroom.col", laInvisibleWalls, new Vector2(18000, 0),0);
            LoadCollidersFromFile("Bkg/Zone011_EvergrindSouth/Mansion/Mansion_MarinoBedroom.col", laInvisibleWalls, new Vector2(20000, 0),0);

            lbReturn.lxStaticLevelObjects = laLevelStaticObjects;
            lbReturn.lxDynamicLevelObjects = laLevelDynamicObjects;
            return lbReturn;
        }

        #endregion



        #region EVERGRIND WEST

        
        /// <summary>
        /// Lays out the western fields with a farmhouse interior at x 3000. It has two doors, and
        /// each door has its own entry and exit phasing pair.
        /// </summary>
        public static LevelBlueprint GetZone_EvergrindFields_West()
        {
            afCurrentHeightLayers = null; //reset it in case we're moving from level to level.
            v2CurrentColliderOffset = Vector2.Zero;
            LevelBlueprint lbReturn = new LevelBlueprint();

            List<LevelBlueprint.LevelObjectBlueprint> laLevelStaticObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> laLevelDynamicObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<Collider> laInvisibleWalls = new List<Collider>();
            lxCurrentSC = laInvisibleWalls;

            lbReturn.enZone = Level.ZoneEnum.EvergrindFields_West;
            lbReturn.sDialogueFiles = "EvergrindFields";
            lbReturn.enRegion = Level.WorldRegion.EvergrindWest;
            lbReturn.sMenuBackground = "bg07_evergrindfields";
            lbReturn.sDefaultMusic = "WesternFields";
            lbReturn.sZoneName = "Bkg/Zone012_EvergrindWest/zonetitle";
            lbReturn.sZoneNameTranslationHandle = "zt_egw";

            // The farmhouse sprite file, background, partition and collider file all use the
            // offset (3000,0).
            lbReturn.dsv2ElmevoSpriteFiles["Bkg/Zone012_EvergrindWest/West.gsf"] = Vector2.Zero;
            lbReturn.dsv2ElmevoSpriteFiles["Bkg/Zone012_EvergrindWest/West_Farmhouse.gsf"] = new Vector2(3000, 0);

            lbReturn.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();

            lbReturn.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone012_EvergrindWest/West Evergrind", new Vector2(0, 0)));
            lbReturn.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone012_EvergrindWest/farmhousebkg",new Vector2(3000,0)));

            lbReturn.lxInvisibleWalls = laInvisibleWalls;
            // The bounds are 1694 by 1037. The east, west and north zoning fields below sit on
            // their edges.
            lbReturn.recLevelBounds = new Rectangle(0, 0, 1694, 1037); //The bounds of the entire island.

            lbReturn.lxLevelPartitions.Add(new Level.LevelPartition(lbReturn.recLevelBounds, false, Level.LevelPartition.ReverbSetting.Normal)); //Default partition
            // The farmhouse partition spans x 3000 to 3640 and y 0 to 360. Both farmhouse arrival
            // points and both exit fields fall inside it.
            lbReturn.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(3000, 0, 640, 360), true, Level.LevelPartition.ReverbSetting.Normal));
            int[] aiCiH = { 0, 60, 120 };
            lbReturn.aiLayerDefaultHeight = aiCiH;

            // Spawn order matters because aiSpawnColliderLayer is filled by the same indexes.
            // Spawn 0, (1664,597), sits just left of the city exit field at x 1684.
            lbReturn.av2SpawnPoint = new Vector2[] { new Vector2(1664, 597), //Default
                                                                    new Vector2(1442, 13), //From EvergrindSOUTH
                                                                    new Vector2(18, 842), //From Winterland
                                                                    new Vector2(149, 189), //From Evergrindfields Barn
                                                                    };
            // Spawns 1 and 3 use layer 2, and spawns 0 and 2 use layer 1.
            lbReturn.aiSpawnColliderLayer = new int[lbReturn.av2SpawnPoint.Length];
            lbReturn.aiSpawnColliderLayer[0] = 1;
            lbReturn.aiSpawnColliderLayer[1] = 2;
            lbReturn.aiSpawnColliderLayer[2] = 1;
            lbReturn.aiSpawnColliderLayer[3] = 2;


            // x 1684 to 1694 is the right edge. The second rectangle starts 10 px further left and
            // ends at the same edge.
            lbReturn.lxZoningFields.Add(new Level.ZoningField(new Rectangle(1684, 551, 10, 97), new Rectangle(1674, 551, 20, 97),
                Level.ZoneEnum.EvergrindCity_Main, 5));
            // x 0 to 12 is the left edge. Spawn 2, (18,842), sits just right of it, inside the
            // field's y range of 796 to 886.
            lbReturn.lxZoningFields.Add(new Level.ZoningField(new Rectangle(0, 796, 12, 90), Level.ZoneEnum.WinterLand_Right, 0));
            // Both rectangles are identical, and the field covers x 1341 to 1541 along the top
            // edge. Spawn 1, (1442,13), sits just below it.
            lbReturn.lxZoningFields.Add(new Level.ZoningField(new Rectangle(1341, 0, 200, 6), new Rectangle(1341, 0, 200, 6),
                Level.ZoneEnum.EvergrindFields_Ruins, 0));
            // Spawn 3, (149,189), sits just below this barn field at (136,173,26,7), whose y range
            // is 173 to 180.
            lbReturn.lxZoningFields.Add(new Level.ZoningField(new Rectangle(136, 173, 26, 7), Level.ZoneEnum.EvergrindFields_Barn, 0));


            // The target is (3405,287), 17 px above the first exit field, which starts at y 304.
            lbReturn.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(815, 283, 38, 13), //Farmhouseinput layer1
                new Vector2(3000, 0) + new Vector2(405, 287), 1));
            // Leaving through either farmhouse door passes 2, while entering passes 1. This one
            // lands at (834,298), just below the entry field ending at y 296.
            lbReturn.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(3381, 304, 53, 9), //Farmhouseoutput layer1
                new Vector2(834, 298), 2));
            lbReturn.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(704, 247, 39, 10), //Farmhouseinput layer2
                new Vector2(3000, 0) + new Vector2(206, 238), 1));
            // The target (722,257) is just below the second entry field, whose y range is 247 to
            // 257.
            lbReturn.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(3180, 252, 54, 11), //Farmhouseoutput layer2
                new Vector2(722, 257), 2));

            // The main map is loaded with no offset and the farmhouse at x 3000, both into the
            // same wall list.
            LoadCollidersFromFile("Bkg/Zone012_EvergrindWest/West.col", laInvisibleWalls, Vector2.Zero, 0);
            LoadCollidersFromFile("Bkg/Zone012_EvergrindWest/West_Farmhouse.col", laInvisibleWalls,new Vector2(3000, 0),0);

            // No static or dynamic objects are placed in this zone, so both lists are attached
            // empty.
            lbReturn.lxStaticLevelObjects = laLevelStaticObjects;
            lbReturn.lxDynamicLevelObjects = laLevelDynamicObjects;
            return lbReturn;
        }
        

        #endregion



    }
}
