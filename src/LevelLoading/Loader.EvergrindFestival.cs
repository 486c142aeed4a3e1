/*
 * Builds and returns the blueprint for the Evergrind City festival zone. The zone holds two
 * separate play areas: the city square at the origin and an outside-HQ area shifted 19000 units
 * right, so their coordinates never overlap. The single method first resets the Loader's shared
 * static helpers. It then fills zone metadata, background art, partitions, zoning and phasing
 * links, spawn points and height layers. Colliders come from three .col files plus a long run of
 * AddAdvancedCollider calls, which take no list argument, so lxCurrentSC must point at the
 * blueprint's collider list before those calls run. Level objects are appended to two lists the
 * blueprint already references, so every later Add still reaches the caller.
 */
using System.Collections.Generic;
using SoG;
using Microsoft.Xna.Framework;

namespace LevelLoading
{
    public partial class Loader
    {

        /// <summary>
        /// Takes no parameters and builds a fresh LevelBlueprint on every call. Outside the result
        /// it touches only the Loader statics afCurrentHeightLayers, v2CurrentColliderOffset and
        /// lxCurrentSC. Clearing the first two at the top means height or offset values left by an
        /// earlier level build cannot affect the colliders created here. All three still hold this
        /// level's values when the method returns.
        /// </summary>
        public static LevelBlueprint GetZone_EvergrindCity_Festival()
        {
            //Reset Loader Helpers
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;

            // results is the only object handed back. Every list and array built below is stored
            // into it, either before or after it is filled.
            LevelBlueprint results = new LevelBlueprint();
            // Static and dynamic objects are kept apart from the start. Both lists are attached to
            // results by reference before any object is added, so appending to them later still
            // changes the returned blueprint.
            System.Collections.Generic.List<SoG.LevelBlueprint.LevelObjectBlueprint> StaticLObj = new System.Collections.Generic.List<SoG.LevelBlueprint.LevelObjectBlueprint>(); 
            System.Collections.Generic.List<SoG.LevelBlueprint.LevelObjectBlueprint> DynamicLObj = new System.Collections.Generic.List<SoG.LevelBlueprint.LevelObjectBlueprint>(); 
            // One list serves three roles: lxCurrentSC points to it, LoadCollidersFromFile
            // receives it explicitly, and it becomes results.lxInvisibleWalls. Replacing it with a
            // new list partway through would split colliders between two objects.
            System.Collections.Generic.List<Collider> colliders = new System.Collections.Generic.List<Collider>();

            //Sets the static, so the method can add
            lxCurrentSC = colliders;

            /*###__LEVEL_BLUEPRINT__###*/
            results.enZone = Level.ZoneEnum.EvergrindCity_Festival;
            // Zone metadata is plain strings and enum values, so a typo in a resource name is not
            // caught here.
            results.sDialogueFiles = "EvergrindCity_Festival";
            results.enRegion = Level.WorldRegion.EvergrindFestival;
            results.sMenuBackground = "bg04_evergrind";
            results.sDefaultMusic = "DalbedexTheme";
            results.lxBackgroundSprites = new System.Collections.Generic.List<LevelBlueprint.BackgroundSpriteBP>();
            results.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone005_City/evergrind_festival", Vector2.Zero));
            // The second background is placed at (19000, 0); adding Vector2.Zero leaves that
            // unchanged. The same 19000 shift reappears for the HQ sprite file, the second
            // partition, the zoning field, both phasing fields, spawn point 1, the outsidehq
            // collider file and v2Offset, so moving the HQ area means changing all of them
            // together.
            results.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone005_City/outsidehq", new Vector2(19000,0) + Vector2.Zero));
            results.dsv2ElmevoWaypointFiles["Bkg/Zone005_City/evergrind.wpt"] = Vector2.Zero;
            results.dsv2ElmevoSpriteFiles["Bkg/Zone005_City/festival.gsf"] = Vector2.Zero;
            // Waypoint and sprite files are keyed by resource path with a placement offset.
            // festival.gsf sits at the origin, while outsidehq.gsf uses the same (19000, 0) offset
            // as its background sprite so art and data line up.
            results.dsv2ElmevoSpriteFiles["Bkg/Zone005_City/outsidehq.gsf"] = new Vector2(19000, 0);

            //Add collider files for every Collider added
            LoadCollidersFromFile("Bkg/Zone005_City/festivalstuff.col", colliders, Vector2.Zero, 0);
            // The assignment shares the list rather than copying it. Colliders already loaded from
            // festivalstuff.col are included, and so is everything added later by
            // AddAdvancedCollider and the two further LoadCollidersFromFile calls.
            results.lxInvisibleWalls = colliders;

            //Level Partitions
            results.recLevelBounds = new Rectangle(0, 0, 1668, 1037);
            // Multiplying an XNA Color by a float scales all four channels, alpha included. (29,
            // 55, 237, 255) × 0.55 comes to roughly (16, 30, 130, 140), a darker and partly
            // transparent blue rather than only a darker one.
            Color v4 = new Color(29, 55, 237) * 0.55f;
            // The first partition reuses recLevelBounds, a struct value, so it covers exactly x
            // 0–1668 and y 0–1037, the same area as the level bounds.
            results.lxLevelPartitions.Add(new Level.LevelPartition(results.recLevelBounds, false, Level.LevelPartition.ReverbSetting.Normal, v4));
            // The HQ partition spans x 19000–19825 and y 0–633. That leaves a gap of 17332 units
            // after the city's right edge at 1668, so no rectangle from one area can reach into
            // the other.
            results.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(19000, 0, 825, 633), false, Level.LevelPartition.ReverbSetting.Normal, v4));

            //Zone Fields
            results.lxZoningFields.Add(new Level.ZoningField(new Rectangle(19379, 200, 69, 10), new Rectangle(19379, 200, 69, 15), Level.ZoneEnum.CollectorsHQ_MainHall, 0));            

            //Phasing Fields
            results.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(752,88,61,13), new Vector2(19000, 0) + new Vector2(412,572), 1));
            // This is the reverse link. The HQ field covers x 19390–19437, y 624–633, and its
            // target (783, 108) falls inside the city field's x range but 7 units below its bottom
            // edge at 101, so the arrival point is outside it. The last arguments differ (1 and 2)
            // between the pair.
            results.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(19390, 624, 47, 9), new Vector2(783,108), 2));

            //Spawn Points
            results.av2SpawnPoint = new Vector2[6];
            // The array has six slots, matching the six entries of aiSpawnColliderLayer. Only
            // indices 0 and 1 are assigned; slots 2–5 keep the C# default Vector2.Zero. Point 0
            // lies inside the city partition.
            results.av2SpawnPoint[0] = new Vector2(784, 471);  //OUTSIDE HQ
            // Resolves to (19415, 225), inside the HQ partition's 19000–19825 by 0–633 area.
            results.av2SpawnPoint[1] = new Vector2(19000, 0) + new Vector2(415, 225);  //INSIDE HQ

            //Level Objects
            results.lxStaticLevelObjects = StaticLObj;
            results.lxDynamicLevelObjects = DynamicLObj;

            //Height stuff
            results.aiLayerDefaultHeight = new int[] { 0, 45, 205 };
            // A separate float array is allocated instead of reusing the int array, so later edits
            // to afCurrentHeightLayers cannot change results.aiLayerDefaultHeight.
            afCurrentHeightLayers = new float[results.aiLayerDefaultHeight.Length];
            for (int i = 0; i < results.aiLayerDefaultHeight.Length; i++)
            {
                // Each int widens implicitly to float, so the static holds 0f, 45f and 205f, one
                // per layer.
                afCurrentHeightLayers[i] = results.aiLayerDefaultHeight[i];
            }

            // All six spawn slots map to layer 1, including the four slots that were left at the
            // default position.
            results.aiSpawnColliderLayer = new int[] { 1, 1, 1, 1, 1, 1 };

            // Resets the offset again immediately before the AddAdvancedCollider run, with the
            // same Zero value as at the top, so these literal rectangles are not shifted.
            v2CurrentColliderOffset = Vector2.Zero;
            


            /*###__COLLIDERS__###*/
             
        //Border Colliders
            //Terrain Borders Layer 1
            AddAdvancedCollider(new BoxCollider(new Rectangle(16, 383, 86, 37)), Utility.CreateIntMask(2), true, true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(16, 383, 86, 37)), Utility.CreateIntMask(2), true, true);
            // Spans x 165–755, y 374–421. The identical rectangle is registered again under the
            // bottom border colliders with mask 1, creating two separate colliders with different
            // masks. The 812–1030 by 376–421 box below follows the same mask-2 and mask-1 pattern.
            AddAdvancedCollider(new BoxCollider(new Rectangle(165, 374, 590, 47)), Utility.CreateIntMask(2), true, true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(809, 0, 241, 102)), Utility.CreateIntMask(2), true, true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(1016, 98, 53, 301)), Utility.CreateIntMask(2), true, true);

            //Border Colliders Layer 2
            AddAdvancedCollider(new BoxCollider(new Rectangle(0, 0, 25, 399)), Utility.CreateIntMask(2));
            // Together with the 0–25 strip before it, this forms the top-left corner of the mask-2
            // area: a band along the top, 98 units tall and 758 wide.
            AddAdvancedCollider(new BoxCollider(new Rectangle(0, 0, 758, 98)), Utility.CreateIntMask(2));
            AddAdvancedCollider(new BoxCollider(new Rectangle(53, 41, 150, 111)), Utility.CreateIntMask(2));
            AddAdvancedCollider(new BoxCollider(new Rectangle(88, 131, 16, 44)), Utility.CreateIntMask(2));
            AddAdvancedCollider(new BoxCollider(new Rectangle(153, 131, 16, 44)), Utility.CreateIntMask(2));
            AddAdvancedCollider(new BoxCollider(new Rectangle(812, 376, 218, 45)), Utility.CreateIntMask(2));
            AddAdvancedCollider(new BoxCollider(new Rectangle(731, 15, 102, 81)), Utility.CreateIntMask(2));

            // These six thin boxes outline a rectangle from x 195 to 455, y 199 to 303, with
            // openings in two walls. The bottom wall runs 195–304 and 344–455, leaving a 40-unit
            // opening. The top wall runs 195–278 and 377–455, leaving a 99-unit opening. The side
            // walls are 16 units wide.
            AddAdvancedCollider(new BoxCollider(new Rectangle(195, 298, 109, 4)), Utility.CreateIntMask(2));
            AddAdvancedCollider(new BoxCollider(new Rectangle(195, 200, 16, 103)), Utility.CreateIntMask(2));
            AddAdvancedCollider(new BoxCollider(new Rectangle(195, 199, 83, 4)), Utility.CreateIntMask(2));
            AddAdvancedCollider(new BoxCollider(new Rectangle(344, 297, 111, 4)), Utility.CreateIntMask(2));
            AddAdvancedCollider(new BoxCollider(new Rectangle(439, 199, 16, 102)), Utility.CreateIntMask(2));
            AddAdvancedCollider(new BoxCollider(new Rectangle(377, 199, 78, 4)), Utility.CreateIntMask(2));

            //Bottom Border Colliders
            AddAdvancedCollider(new BoxCollider(new Rectangle(16, 383, 85, 38)), Utility.CreateIntMask(1));
            AddAdvancedCollider(new BoxCollider(new Rectangle(165, 374, 590, 47)), Utility.CreateIntMask(1), true, true);  //Slope up to city
            AddAdvancedCollider(new BoxCollider(new Rectangle(1002, 67, 139, 49)), Utility.CreateIntMask(1));
            AddAdvancedCollider(new BoxCollider(new Rectangle(812, 376, 218, 45)), Utility.CreateIntMask(1));
            AddAdvancedCollider(new BoxCollider(new Rectangle(988, 97, 42, 300)), Utility.CreateIntMask(1));
            AddAdvancedCollider(new BoxCollider(new Rectangle(997, 2, 171, 101)), Utility.CreateIntMask(1));

            //Whole level Borders
            AddAdvancedCollider(new BoxCollider(new Rectangle(0, 242, 25, 190)), Utility.CreateIntMask(1));
            // The left wall is split at x 0–25: one box covers y 242–432 and the next starts at
            // 506, leaving a 74-unit opening. A box further down at x −40 to 0, y 422–516, sits
            // just outside the level across that opening. The right wall mirrors this with boxes
            // ending at 432 and starting at 507.
            AddAdvancedCollider(new BoxCollider(new Rectangle(0, 506, 25, 531)), Utility.CreateIntMask(1));
            // Starts exactly at the bounds' bottom edge, y 1037, and extends 40 units below it
            // across the full 1668 width, so it lies entirely outside recLevelBounds.
            AddAdvancedCollider(new BoxCollider(new Rectangle(0, 1037, 1668, 40)), Utility.CreateIntMask(1));
            AddAdvancedCollider(new BoxCollider(new Rectangle(1642, 507, 26, 540)), Utility.CreateIntMask(1));
            AddAdvancedCollider(new BoxCollider(new Rectangle(1641, 244, 26, 188)), Utility.CreateIntMask(1));
            AddAdvancedCollider(new BoxCollider(new Rectangle(1651, 0, 17, 220)), Utility.CreateIntMask(1));
            // Covers x 1382–1668, y 0–95, closing the top-right corner that the 17-wide strip at x
            // 1651 only partly covers.
            AddAdvancedCollider(new BoxCollider(new Rectangle(1382, 0, 286, 95)), Utility.CreateIntMask(1));

        //Evergrind Wall and Structures
            //Dojo
            AddAdvancedCollider(new BoxCollider(new Rectangle(1124, 126, 60, 54)), Utility.CreateIntMask(1), true, true);  //Globe
            AddAdvancedCollider(new BoxCollider(new Rectangle(1093, 194, 327, 23)), Utility.CreateIntMask(1), true, true);  //Main Edge
            AddAdvancedCollider(new BoxCollider(new Rectangle(1418, 211, 67, 217)), Utility.CreateIntMask(1), true, true);  //Right Edge
            AddAdvancedCollider(new BoxCollider(new Rectangle(1442, 92, 28, 109)), Utility.CreateIntMask(1), true, true);  //Tree

            //Cafe
            AddAdvancedCollider(new BoxCollider(new Rectangle(1404, 517, 96, 19)), Utility.CreateIntMask(1), true, true);

            //Alchemist
            AddAdvancedCollider(new BoxCollider(new Rectangle(1426, 895, 62, 112)), Utility.CreateIntMask(1), true, true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(1374, 1005, 60, 32)), Utility.CreateIntMask(1), true, true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(1483, 1007, 40, 30)), Utility.CreateIntMask(1), true, true);
            
            //Right edge in bottom border
            AddAdvancedCollider(new BoxCollider(new Rectangle(1668, 420, 80, 200)), Utility.CreateIntMask(1), true, true);

            //Left edge of bottom borer
            AddAdvancedCollider(new BoxCollider(new Rectangle(-40, 422, 40, 94)), Utility.CreateIntMask(1), true, true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(178, 714, 69, 43)), Utility.CreateIntMask(1), true, true);

            //Park on South-West Entrance
            AddAdvancedCollider(new BoxCollider(new Rectangle(50, 544, 139, 7)), Utility.CreateIntMask(1), false);
            // These six false-flagged boxes outline the south-west park: x 50–389, y 544–968. The
            // top edge is broken between 189 and 249, a 60-unit opening. The right wall is broken
            // between 731 and 782, a 51-unit opening. The left and bottom walls are continuous.
            AddAdvancedCollider(new BoxCollider(new Rectangle(50, 544, 20, 424)), Utility.CreateIntMask(1), false);
            AddAdvancedCollider(new BoxCollider(new Rectangle(50, 961, 339, 7)), Utility.CreateIntMask(1), false);
            AddAdvancedCollider(new BoxCollider(new Rectangle(369, 782, 20, 186)), Utility.CreateIntMask(1), false);
            AddAdvancedCollider(new BoxCollider(new Rectangle(369, 544, 20, 187)), Utility.CreateIntMask(1), false);
            AddAdvancedCollider(new BoxCollider(new Rectangle(249, 544, 140, 7)), Utility.CreateIntMask(1), false);

            //Park
            AddAdvancedCollider(new BoxCollider(new Rectangle(275, 614, 102, 76)), Utility.CreateIntMask(1), false);
            //Inner Fountain
            AddAdvancedCollider(SphereCollider.CreateShell(new Vector2(322, 684), 20f), Utility.CreateIntMask(1), true, true);
            // SphereCollider.CreateShell puts a radius-20 circle at (322, 684), spanning x 302–342
            // and y 664–704. The box after it starts at that circle's centre x.
            // MathHelper.ToRadians(−17) gives about −0.297 radians of rotation.
            AddAdvancedCollider(new BoxCollider(new Rectangle(322, 674, 45, 22),MathHelper.ToRadians(-17)), Utility.CreateIntMask(1), true, true);

            //Top left structure (Barricades, granate, etc.)
            AddAdvancedCollider(new BoxCollider(new Rectangle(63, 611, 93, 67)), Utility.CreateIntMask(1), false);
            // ToRadians(−45) is about −0.785 radians, the same tilt used for one of the sewer
            // ramps further down.
            AddAdvancedCollider(new BoxCollider(new Rectangle(82, 679, 75, 28), MathHelper.ToRadians(-45)), Utility.CreateIntMask(1), true, true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(89, 691, 39, 84)), Utility.CreateIntMask(1), false);
            AddAdvancedCollider(new BoxCollider(new Rectangle(47, 671, 72, 133)), Utility.CreateIntMask(1), false);

            //One tree left over
            AddAdvancedCollider(SphereCollider.CreateShell(new Vector2(122, 786), 18f), Utility.CreateIntMask(1), true, true);

            //Bottom structure (Tables)
            AddAdvancedCollider(new BoxCollider(new Rectangle(63, 930, 313, 24)),Utility.CreateIntMask(1), false);
            AddAdvancedCollider(new BoxCollider(new Rectangle(411, 828, 113, 102)), Utility.CreateIntMask(1), false);  //Bottom shelf
            // Rotated by ToRadians(−52), about −0.908 radians. Its rectangle starts at (1094, 51),
            // in the top-right part of the level.
            AddAdvancedCollider(new BoxCollider(new Rectangle(1094, 51, 59, 104), MathHelper.ToRadians(-52)), Utility.CreateIntMask(1), true, true);  //Bottom-right tree

            //Top right structure (Sword, shield, signpost)
            AddAdvancedCollider(new BoxCollider(new Rectangle(1095, 171, 54, 26), MathHelper.ToRadians(-48)), Utility.CreateIntMask(1), true, true);
            
            //Sewer entrance
            AddAdvancedCollider(new BoxCollider(new Rectangle(1422, 529, 35, 370), MathHelper.ToRadians(-2)), Utility.CreateIntMask(1), true, true);  //Ramp down
            // The two long ramp boxes are tilted only slightly, −2° and 1°. For a box about 370
            // long, a 2° turn moves its far end sideways by roughly 370 × sin 2° ≈ 13 units, which
            // is enough to matter against the narrow 35- and 41-wide shapes.
            AddAdvancedCollider(new BoxCollider(new Rectangle(1448, 529, 41, 371), MathHelper.ToRadians(1)), Utility.CreateIntMask(1), true, true);  //Ramp left
            AddAdvancedCollider(new BoxCollider(new Rectangle(1375, 964, 99, 46), MathHelper.ToRadians(-45)), Utility.CreateIntMask(1), true, true);  //Ramp down
            AddAdvancedCollider(new BoxCollider(new Rectangle(1453, 927, 51, 97), MathHelper.ToRadians(-25)), Utility.CreateIntMask(1), true, true);  //Ramp left, caves

            /*###__COLLIDER_DATA__###*/
            LoadCollidersFromFile("Bkg/Zone005_City/evergrind.col", colliders, Vector2.Zero, 0);
            // Uses the same (19000, 0) offset as the HQ sprite and partition, so the file's
            // coordinates are relative to the HQ area's origin.
            LoadCollidersFromFile("Bkg/Zone005_City/outsidehq.col", colliders, new Vector2(19000,0), 0);

            /*###__STATIC_LEVEL_OBJECTS__###*/
            //Bottom-right entrance
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles01, new Vector2(1420, 995), true, 0f, 1));
            // Every object entry has the same shape: object kind, position, a bool, 0f, and a
            // final int. Across this method that final int takes only the values 1, 2 or 3.
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles01, new Vector2(1439, 881), true, 0f, 1));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles01, new Vector2(1438, 728), true, 0f, 1));

            //Middle-right entrance
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles01, new Vector2(1296, 86), true, 0f, 1));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles01, new Vector2(1330, 8), true, 0f, 1));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles01, new Vector2(1188, 61), true, 0f, 1));

            //Top-left entrance
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles01, new Vector2(1280, 167), true, 0f, 1));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles01, new Vector2(1401, 141), true, 0f, 1));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles01, new Vector2(1434, 292), true, 0f, 1));

            //Second layer circles
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles02, new Vector2(1433, 372), true, 0f, 1));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles02, new Vector2(1463, 978), true, 0f, 1));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles02, new Vector2(1434, 797), true, 0f, 1));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles02, new Vector2(1434, 550), true, 0f, 1));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles02, new Vector2(1599, 205), true, 0f, 1));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles02, new Vector2(1463, 229), true, 0f, 1));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles02, new Vector2(1246, 60), true, 0f, 1));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles02, new Vector2(1214, 124), true, 0f, 1));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles02, new Vector2(1329, 140), true, 0f, 1));

            //Third layer small circles
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles03, new Vector2(1434, 951), true, 0f, 1));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles02, new Vector2(1434, 642), true, 0f, 1));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles03, new Vector2(1526, 214), true, 0f, 1));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles03, new Vector2(1355, 183), true, 0f, 1));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles03, new Vector2(1210, 161), true, 0f, 1));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles03, new Vector2(1357, 74), true, 0f, 1));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles03, new Vector2(1204, 14), true, 0f, 1));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles03, new Vector2(1142, 180), true, 0f, 1));

            //Wave animations
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetail01, new Vector2(1453, 850), true, 0f, 1));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetail01, new Vector2(1457, 693), true, 0f, 1));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetail01, new Vector2(1440, 628), true, 0f, 1));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetail01, new Vector2(1460, 590), true, 0f, 1));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetail01, new Vector2(1456, 416), true, 0f, 1));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetail01, new Vector2(1439, 408), true, 0f, 1));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetail01, new Vector2(1440, 348), true, 0f, 1));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetail01, new Vector2(1452, 272), true, 0f, 1));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetail01, new Vector2(1586, 235), true, 0f, 1));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetail01, new Vector2(1459, 210), true, 0f, 1));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetail01, new Vector2(1434, 224), true, 0f, 1));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetail01, new Vector2(1459, 210), true, 0f, 1));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetail01, new Vector2(1423, 198), true, 0f, 1));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetail01, new Vector2(1334, 186), true, 0f, 1));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetail01, new Vector2(1347, 179), true, 0f, 1));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetail01, new Vector2(1365, 114), true, 0f, 1));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetail01, new Vector2(1283, 137), true, 0f, 1));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetail01, new Vector2(1237, 198), true, 0f, 1));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetail01, new Vector2(1175, 154), true, 0f, 1));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetail01, new Vector2(1254, 105), true, 0f, 1));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetail01, new Vector2(1330, 64), true, 0f, 1));
    
            //OutsideQuestHQ
            Vector2 v2Offset = new Vector2(19000,0);
            // v2Offset + (217, 575) resolves to (19217, 575), inside the HQ partition. This is the
            // only level object placed in the HQ area.
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Unique_EvergrindCity_OutsideHQMurbit, v2Offset + new Vector2(217, 575), true, 0f, 1));

            //Buildings
            AddBushRows(new Vector2(1290, 914), 4, 3, 1, StaticLObj, DynamicLObj); //big guy behind Anyas shop
            // Each AddBushRows call receives both object lists, the same ones the blueprint
            // already holds. The middle integers vary per call (4,3 / 5,1 / 3,2 / 2,2) while the
            // last is always 1. AddLotsOfBushes just after gets 20 explicit positions, 4 east and
            // 16 south west; the trailing comma in that array initializer is legal C#.
            AddBushRows(new Vector2(900, 950), 5, 1, 1, StaticLObj, DynamicLObj);
            AddBushRows(new Vector2(1494, 358), 3, 2, 1, StaticLObj, DynamicLObj);
            AddBushRows(new Vector2(1514, 272), 2, 2, 1, StaticLObj, DynamicLObj);
            
            //Place some level objects manually
            AddLotsOfBushes(1, StaticLObj, DynamicLObj, new Vector2[] { 
                //East
                new Vector2(565, 941), new Vector2(638, 941), new Vector2(587, 954), new Vector2(618, 954), 
                //South west
                new Vector2(166, 691), new Vector2(148, 711), new Vector2(141, 736), new Vector2(146, 758), new Vector2(159, 780), new Vector2(179, 795),
                new Vector2(260, 691), new Vector2(276, 712), new Vector2(303, 721), new Vector2(330, 721), new Vector2(357, 721), new Vector2(251, 795), 
                new Vector2(275, 785), new Vector2(303, 781), new Vector2(330, 781), new Vector2(358, 781),
            });

            // The Dojo and School use 2 as the final argument. The objects given 2 in this method
            // all sit at y 366 or less, in the upper part where the mask-2 colliders are.
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Buildings_EvergrindCity_Dojo, new Vector2(260, 206), true, 0f, 2));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Buildings_EvergrindCity_School, new Vector2(488, 277), true, 0f, 2));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Buildings_EvergrindCity_Hatstore, new Vector2(478, 692), true, 0f, 1));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Buildings_EvergrindCity_Alchemist, new Vector2(548, 920), true, 0f, 1));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Buildings_EvergrindCity_Cafe, new Vector2(886, 893), true, 0f, 1));
            // CafeTop shares the final value 3 with all six cafe table and chair entries. No other
            // object uses 3.
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Buildings_EvergrindCity_CafeTop, new Vector2(923, 763), true, 0f, 3));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Buildings_EvergrindCity_Home03, new Vector2(1274, 867), true, 0f, 1));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Buildings_EvergrindCity_Blacksmith, new Vector2(970, 597), true, 0f, 1));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Buildings_EvergrindCity_Library, new Vector2(1062, 334), true, 0f, 1));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Buildings_EvergrindCity_Home02, new Vector2(1279, 614), true, 0f, 1));
            // This is the only object entry in the method whose third argument is false; every
            // other static and dynamic entry passes true.
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Buildings_EvergrindCity_Home05, new Vector2(1514, 142), false, 0f, 1));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Buildings_EvergrindCity_Home04, new Vector2(1514, 701), true, 0f, 1));
            
            //Lampposts
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._City_Lamppost, new Vector2(73, 366), true, 0f, 2));
            // The two left lampposts at y 366 take 2, while the six further down take 1, following
            // the same split as the buildings.
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._City_Lamppost, new Vector2(177, 366), true, 0f, 2));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._City_Lamppost, new Vector2(702, 548), true, 0f, 1));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._City_Lamppost, new Vector2(863, 548), true, 0f, 1));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._City_Lamppost, new Vector2(1508, 544), true, 0f, 1));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._City_Lamppost, new Vector2(1508, 419), true, 0f, 1));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._City_Lamppost, new Vector2(710, 841), true, 0f, 1));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._City_Lamppost, new Vector2(854, 841), true, 0f, 1));

            //Signposts
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._City_Bush_Sword, new Vector2(56, 170), true, 0f, 2));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._City_Bush_Shield, new Vector2(183, 170), true, 0f, 2));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._City_Bigprops_Librarysign, new Vector2(1324, 412), true, 0f, 1));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._City_Bigprops_Lina, new Vector2(1269, 710), true, 0f, 1));

            //Cafe
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._City_Cafe_Table03, new Vector2(1029, 737), true, 0f, 3));
            // All cafe furniture uses 3, matching CafeTop. The three 02 chairs sit within 33 units
            // of Table02 at (938, 813), and Chair01Down sits 10 units above Table03.
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._City_Cafe_Table02, new Vector2(938, 813), true, 0f, 3));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._City_Cafe_Chair02Down, new Vector2(946, 805), true, 0f, 3));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._City_Cafe_Chair02Left, new Vector2(971, 820), true, 0f, 3));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._City_Cafe_Chair02Right, new Vector2(926, 820), true, 0f, 3));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._City_Cafe_Chair01Down, new Vector2(1037, 727), true, 0f, 3));

            //Park
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._City_Misc_Practicetarget, new Vector2(257, 230), true, 0f, 2));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Forest_Tree01, new Vector2(457, 125), true, 0f, 2));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Forest_Tree02, new Vector2(511, 159), true, 0f, 2));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Forest_Tree03, new Vector2(905, 627), true, 0f, 1));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Forest_Tree04, new Vector2(1083, 162), true, 0f, 1));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Forest_Tree05, new Vector2(1520, 819), true, 0f, 1));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Forest_Tree04, new Vector2(1613, 837), true, 0f, 1));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Forest_Tree03, new Vector2(1544, 875), true, 0f, 1));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Forest_Tree01, new Vector2(1609, 956), true, 0f, 1));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Forest_Tree01, new Vector2(124, 853), true, 0f, 1));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Forest_Tree02, new Vector2(321, 853), true, 0f, 1));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._City_Misc_Weaponbucket, new Vector2(1053, 625), true, 0f, 1));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._City_Misc_Watertank, new Vector2(943, 591), true, 0f, 1));
            // The crate, barrel and three jars are the only entries written straight into
            // DynamicLObj; everything else added directly goes to StaticLObj. The crate and barrel
            // are 27 units apart vertically beside the water tank.
            DynamicLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Dynamic_Crate, new Vector2(927, 570), true, 0f, 1));
            DynamicLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Dynamic_Barrel, new Vector2(926, 543), true, 0f, 1));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Forest_TreeStump01, new Vector2(899, 322), true, 0f, 2));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Forest_TreeStump01, new Vector2(1526, 322), true, 0f, 1));
            // Two jars share y 624, 23 units apart; the third stands alone at (1393, 658).
            DynamicLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Dynamic_Jar, new Vector2(1292, 624), true, 0f, 1));
            DynamicLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Dynamic_Jar, new Vector2(1315, 624), true, 0f, 1));
            DynamicLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Dynamic_Jar, new Vector2(1393, 658), true, 0f, 1));

            //Evergrind Unique shit
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._UniqueShit_Evergrind_Dojofence, new Vector2(199, 199), true, 0f, 2));
            // The park fence object starts at (65, 546), inside the top edge of the fence
            // colliders that begin at (50, 544).
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._UniqueShit_Evergrind_Parkfence, new Vector2(65, 546), true, 0f, 1));  //Fountain-Park fence
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._City_Misc_Parkbench, new Vector2(74, 556), true, 0f, 1));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._City_Misc_Parkbench, new Vector2(139, 556), true, 0f, 1));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._City_Misc_Parkbench, new Vector2(266, 556), true, 0f, 1));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._City_Misc_Parkbench, new Vector2(333, 556), true, 0f, 1));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._City_Misc_Parkbench, new Vector2(106, 881), true, 0f, 1));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._City_Misc_Parkbench, new Vector2(303, 881), true, 0f, 1));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._City_Misc_Parkbush, new Vector2(166, 619), true, 0f, 1));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._City_Misc_Parkbush, new Vector2(252, 619), true, 0f, 1));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._City_Misc_Parkbush, new Vector2(252, 661), true, 0f, 1));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._City_Misc_Parkbush, new Vector2(166, 661), true, 0f, 1));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._City_Misc_Parkbush, new Vector2(170, 837), true, 0f, 1));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._City_Misc_Parkbush, new Vector2(246, 837), true, 0f, 1));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._City_Misc_Parkbush, new Vector2(246, 880), true, 0f, 1));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._City_Misc_Parkbush, new Vector2(170, 880), true, 0f, 1));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._UniqueShit_Evergrind_Alchemygarden, new Vector2(417, 827), true, 0f, 1));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._UniqueShit_Evergrind_Fountain, new Vector2(184, 715), true, 0f, 1));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._UniqueShit_Evergrind_ParkFlowers_TopRight, new Vector2(284, 616), true, 0f, 1));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._UniqueShit_Evergrind_ParkFlowers_TopLeft, new Vector2(89, 612), true, 0f, 1));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._UniqueShit_Evergrind_ParkFlowers_Bottom, new Vector2(79, 927), true, 0f, 1));
           
            //Garbage Collectors
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Unique_EvergrindCity_MurbitA, new Vector2(1652, 507), true, 0f, 1));
            // Both MurbitA entries sit at y 507, the lower end of the openings in the left and
            // right walls. One is at x 0 and the other at x 1652, within the right wall strip.
            // MurbitB sits at (0, 998) on the left wall.
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Unique_EvergrindCity_MurbitA, new Vector2(0, 507), true, 0f, 1));
            StaticLObj.Add(new LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Unique_EvergrindCity_MurbitB, new Vector2(0, 998), true, 0f, 1));

            // The blueprint returns with its collider list and object lists fully populated.
            // lxCurrentSC still references the same collider list after return.
            return results;
        }
    }
}
