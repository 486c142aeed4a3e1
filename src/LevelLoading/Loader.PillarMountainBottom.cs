/*
 * Builds the blueprint for the bottom zone of the Pillar Mountains path and returns it without
 * loading anything else itself, apart from the collider file. The method first resets the class's
 * shared static loader state and points lxCurrentSC at this zone's own collider list. It then
 * fills in the zone metadata, background, bounds, two exits, two spawn points and the colliders.
 * Last, it places static scenery and dynamic objects, all on one layer, and hands both lists to
 * the blueprint before returning it.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace LevelLoading
{
    public partial class Loader
    {
        /// <summary>
        /// Returns a new LevelBlueprint on each call. Along the way it overwrites three static
        /// fields of Loader (afCurrentHeightLayers, v2CurrentColliderOffset and lxCurrentSC), so
        /// anything that reads them later sees this zone's values until another loader changes
        /// them.
        /// </summary>
        public static SoG.LevelBlueprint GetZone_PillarMountainZone03()
        {
            // Clears whatever height layer array an earlier loader left in this shared static
            // field. This zone never assigns a new one, so the field stays null after this method
            // returns.
            afCurrentHeightLayers = null;
            // A zero offset means colliders added through the shared state are not shifted. This
            // matches the Vector2.Zero passed explicitly to LoadCollidersFromFile below.
            v2CurrentColliderOffset = Vector2.Zero;

            // The blueprint is filled in field by field and returned at the end. lxZoningFields is
            // used with Add below without being created here, so the LevelBlueprint constructor
            // must already supply that list.
            SoG.LevelBlueprint lbp = new SoG.LevelBlueprint();

            // Static and dynamic objects are gathered in separate local lists and only attached to
            // the blueprint at the end. Both lists receive the same kind of LevelObjectBlueprint
            // entries; which list an entry goes into is the only thing that separates them.
            List<SoG.LevelBlueprint.LevelObjectBlueprint> StaticObjects = new List<SoG.LevelBlueprint.LevelObjectBlueprint>();
            List<SoG.LevelBlueprint.LevelObjectBlueprint> DynamicObjects = new List<SoG.LevelBlueprint.LevelObjectBlueprint>();
            // This one list object ends up with three owners: lxCurrentSC (next line),
            // lbp.lxInvisibleWalls, and the target of LoadCollidersFromFile. A List is a reference
            // type, so colliders added through any of them are visible through all of them.
            List<SoG.Collider> lxSC = new List<SoG.Collider>();
            // Points the shared static collider list at this zone's list. Any helper in Loader
            // that adds through lxCurrentSC while this zone is being built therefore writes into
            // this zone's walls.
            lxCurrentSC = lxSC;

            // Identifies this blueprint as the FirstPillarMountainBot zone. The exit below leads
            // to FirstPillarMountainMid, the zone above it on the same path.
            lbp.enZone               = SoG.Level.ZoneEnum.FirstPillarMountainBot;
            // These strings are content and lookup keys passed through as they are. Changing one
            // only changes which dialogue file, music, menu background or zone title asset the
            // rest of the game looks up.
            lbp.sDialogueFiles       = "PillarMountains" ;
            lbp.enRegion             = SoG.Level.WorldRegion.PillarMountains;
            lbp.sMenuBackground      = "bg01_mountainvillage";
            lbp.sDefaultMusic        = "PillarMountains";
            lbp.sZoneName            = "Bkg/PathDown/Zonetitle_PillarMountains" ;
            // The title has both a sprite path (sZoneName) and a translation handle. Both are kept
            // so each lookup can find its own entry.
            lbp.sZoneNameTranslationHandle = "zt_pm";
            
            // The background is drawn from two sprites. The left one sits at the origin and the
            // right one at x = 512, so the right half starts 512 units across.
            lbp.lxBackgroundSprites  =
                new List<SoG.LevelBlueprint.BackgroundSpriteBP>()
                {
                    new SoG.LevelBlueprint.BackgroundSpriteBP(
                        "Bkg/PathDown/Bottom/Left",
                        Vector2.Zero), 
                    new SoG.LevelBlueprint.BackgroundSpriteBP(
                        "Bkg/PathDown/Bottom/Right",
                        new Vector2(512, 0))
                  };
            // The assigned list is still empty at this point. It is filled by the
            // LoadCollidersFromFile call further down, which works only because this is the same
            // list object.
            lbp.lxInvisibleWalls     = lxSC;
            // The level area is 2161 wide and 615 tall, starting at (0,0). The bottom exit below
            // is placed so that it reaches exactly y = 615.
            lbp.recLevelBounds  = new Rectangle(0, 0, 2161, 615);

            // Top exit to FirstPillarMountainMid. Both rectangles start at (616,0) and are 57
            // wide, so they cover x 616 to 673. The first covers y 0 to 7 and the second y 0 to
            // 14, twice as deep. The trailing 1 is passed through as is.
            lbp.lxZoningFields.Add(
                new SoG.Level.ZoningField(
                    new Rectangle(616, 0, 57, 7),
                    new Rectangle(616, 0, 57, 14),
                    SoG.Level.ZoneEnum.FirstPillarMountainMid,
                    1
                  ));
            // Bottom exit to EvergrindFields_East. Both rectangles span x 1546 to 1766. The first
            // covers y 605 to 615 and the second y 595 to 615, and both end flush with the 615
            // height of recLevelBounds. The trailing argument here is 0.
            lbp.lxZoningFields.Add(
                new SoG.Level.ZoningField(
                    new Rectangle(1546, 605, 220, 10),
                    new Rectangle(1546, 595, 220, 20),
                    SoG.Level.ZoneEnum.EvergrindFields_East,
                    0
                )) ;

            // Two spawn points, indexed 0 and 1. Each sits just inside one of the two exits: index
            // 0 next to the top exit and index 1 next to the bottom one.
            lbp.av2SpawnPoint     = new Vector2[2];
            // x = 644 lies inside the top exit's span of 616 to 673, and y = 30 lies below both of
            // its rectangles, which end at y 7 and y 14.
            lbp.av2SpawnPoint[0]  = new Vector2(644,30);       //from top
            // x = 1651 lies inside the bottom exit's span of 1546 to 1766, and y = 589 lies just
            // above 595, where the deeper of its two rectangles begins.
            lbp.av2SpawnPoint[1]  = new Vector2(1651,589);     //from right

            // Reads this zone's walls from the collider file straight into lxSC, with no offset.
            // Because lxSC is also lbp.lxInvisibleWalls and lxCurrentSC, the loaded colliders
            // become the blueprint's invisible walls without any further assignment.
            LoadCollidersFromFile("Bkg/PathDown/Bottom/PMB.col", lxSC, Vector2.Zero, 0);

            // Has one entry per spawn point, matching the length of av2SpawnPoint. Both entries
            // are 1, the same value as CLAYER below, so both spawn points use the layer that every
            // object in this zone is placed on.
            lbp.aiSpawnColliderLayer = new int[2] { 1, 1 };
            // Two entries, 0 and 40. Index 0 gets 0 and index 1 gets 40.
            lbp.aiLayerDefaultHeight = new int[2] { 0, 40 };

            // The single layer number passed as the last argument to every object below, including
            // the ones created in the bush loops. Changing it moves the whole scene to another
            // layer, but the spawn collider layers above would still say 1.
            const int CLAYER = 1;

            //whitch lvlobject, offset, bool avalible, float angle, int asigned ullayer

            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._UniqueShit_PillarMountain_Bot_Trees01, new Vector2(0.0f, 123.0f), true, 0.0f, CLAYER));

            // The left and right water pieces are placed 163 apart in x (1156 to 1319), with their
            // y values 53 and 55 nearly matching.
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._UniqueShit_PillarMountain_Bot_WaterLeft, new Vector2(1156.0f, 53.0f), true, 0.0f, CLAYER));

            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._UniqueShit_PillarMountain_Bot_WaterRight, new Vector2(1319.0f, 55.0f), true, 0.0f, CLAYER));

            // The bridge is placed at (1255,506), in the lower band of water details. The two
            // under-bridge pieces that follow sit at x 1104 and 1330, on either side of the
            // bridge's x.
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._UniqueShit_PillarMountain_Bot_WaterBridge, new Vector2(1255.0f, 506.0f), true, 0.0f, CLAYER));

            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._UniqueShit_PillarMountain_Bot_WaterBridgeUnder, new Vector2(1104.0f, 476.0f), true, 0.0f, CLAYER));

            // The same WaterBridgeUnder object is added a second time at its own position. Each
            // Add creates a separate object, so both copies are placed.
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._UniqueShit_PillarMountain_Bot_WaterBridgeUnder, new Vector2(1330.0f, 480.0f), true, 0.0f, CLAYER));

            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._UniqueShit_PillarMountain_Bot_WaterEdge01, new Vector2(1508.0f, 483.0f), true, 0.0f, CLAYER));

            // The water detail effects below fall roughly into two bands over x 1104 to 1484. An
            // upper band runs about y 89 to 281 and a lower band about y 476 to 595, near the
            // water pieces and the bridge.
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetail01, new Vector2(1186.0f, 225.0f), true, 0.0f, CLAYER));

            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetail01_Variant, new Vector2(1236.0f, 259.0f), true, 0.0f, CLAYER));

            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetail01, new Vector2(1277.0f, 213.0f), true, 0.0f, CLAYER));

            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetail01_Variant, new Vector2(1294.0f, 218.0f), true, 0.0f, CLAYER));
          
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetail01, new Vector2(1323.0f, 254.0f), true, 0.0f, CLAYER));
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetail01_Variant, new Vector2(1353.0f, 188.0f), true, 0.0f, CLAYER));
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetail01, new Vector2(1378.0f, 244.0f), true, 0.0f, CLAYER));
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetail01_Variant, new Vector2(1391.0f, 252.0f), true, 0.0f, CLAYER));
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetail01, new Vector2(1411.0f, 241.0f), true, 0.0f, CLAYER));
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetail01, new Vector2(1203.0f, 164.0f), true, 0.0f, CLAYER));
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetail01_Variant, new Vector2(1223.0f, 149.0f), true, 0.0f, CLAYER));
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetail01, new Vector2(1272.0f, 158.0f), true, 0.0f, CLAYER));
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetail01, new Vector2(1292.0f, 128.0f), true, 0.0f, CLAYER));
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetail01_Variant, new Vector2(1321.0f, 153.0f), true, 0.0f, CLAYER));
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetail01, new Vector2(1352.0f, 158.0f), true, 0.0f, CLAYER));
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetail01_Variant, new Vector2(1360.0f, 150.0f), true, 0.0f, CLAYER));
            // From here the y values jump to above 500. These entries belong to the lower band
            // around the bridge, up to (1392,595), which lies inside the bottom exit's span of
            // 1546 to 1766 only in y, not in x.
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetail01_Variant, new Vector2(1145.0f, 522.0f), true, 0.0f, CLAYER));
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetail01, new Vector2(1227.0f, 516.0f), true, 0.0f, CLAYER));
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetail01_Variant, new Vector2(1387.0f, 521.0f), true, 0.0f, CLAYER));
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetail01, new Vector2(1411.0f, 513.0f), true, 0.0f, CLAYER));
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetail01, new Vector2(1195.0f, 110.0f), true, 0.0f, CLAYER));
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetail01, new Vector2(1234.0f, 89.0f), true, 0.0f, CLAYER));
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetail01_Variant, new Vector2(1278.0f, 104.0f), true, 0.0f, CLAYER));
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetail01_Variant, new Vector2(1341.0f, 94.0f), true, 0.0f, CLAYER));
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetail01, new Vector2(1175.0f, 547.0f), true, 0.0f, CLAYER));
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetail01, new Vector2(1224.0f, 570.0f), true, 0.0f, CLAYER));
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetail01_Variant, new Vector2(1281.0f, 557.0f), true, 0.0f, CLAYER));
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetail01, new Vector2(1436.0f, 562.0f), true, 0.0f, CLAYER));
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetail01_Variant, new Vector2(1392.0f, 595.0f), true, 0.0f, CLAYER));
            // Detail02 entries use the same pattern of a base object and a _Variant object at
            // positions a few units apart, such as (1400,246) and (1406,236).
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetail02, new Vector2(1249.0f, 254.0f), true, 0.0f, CLAYER));
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetail02_Variant, new Vector2(1219.0f, 207.0f), true, 0.0f, CLAYER));
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetail02, new Vector2(1179.0f, 250.0f), true, 0.0f, CLAYER));
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetail02_Variant, new Vector2(1272.0f, 205.0f), true, 0.0f, CLAYER));
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetail02, new Vector2(1290.0f, 208.0f), true, 0.0f, CLAYER));
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetail02_Variant, new Vector2(1335.0f, 249.0f), true, 0.0f, CLAYER));
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetail02, new Vector2(1399.0f, 272.0f), true, 0.0f, CLAYER));
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetail02_Variant, new Vector2(1400.0f, 246.0f), true, 0.0f, CLAYER));
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetail02, new Vector2(1406.0f, 236.0f), true, 0.0f, CLAYER));
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetail02_Variant, new Vector2(1424.0f, 247.0f), true, 0.0f, CLAYER));
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetail02, new Vector2(1137.0f, 515.0f), true, 0.0f, CLAYER));
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetail02_Variant, new Vector2(1147.0f, 511.0f), true, 0.0f, CLAYER));
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetail02, new Vector2(1219.0f, 508.0f), true, 0.0f, CLAYER));
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetail02_Variant, new Vector2(1403.0f, 518.0f), true, 0.0f, CLAYER));
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetail02, new Vector2(1425.0f, 522.0f), true, 0.0f, CLAYER));
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetail02_Variant, new Vector2(1430.0f, 510.0f), true, 0.0f, CLAYER));
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetail02, new Vector2(1484.0f, 528.0f), true, 0.0f, CLAYER));
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetail02, new Vector2(1203.0f, 145.0f), true, 0.0f, CLAYER));
          
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetail02, new Vector2(1239.0f, 163.0f), true, 0.0f, CLAYER));
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetail02_Variant, new Vector2(1272.0f, 131.0f), true, 0.0f, CLAYER));
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetail02, new Vector2(1299.0f, 150.0f), true, 0.0f, CLAYER));
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetail02_Variant, new Vector2(1364.0f, 137.0f), true, 0.0f, CLAYER));
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetail02, new Vector2(1395.0f, 163.0f), true, 0.0f, CLAYER));
            // Detail03 entries follow the same split between the upper band and the band near y
            // 511.
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetail03, new Vector2(1234.0f, 237.0f), true, 0.0f, CLAYER));
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetail03_Variant, new Vector2(1204.0f, 218.0f), true, 0.0f, CLAYER));
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetail03, new Vector2(1185.0f, 189.0f), true, 0.0f, CLAYER));
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetail03, new Vector2(1289.0f, 186.0f), true, 0.0f, CLAYER));
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetail03_Variant, new Vector2(1336.0f, 201.0f), true, 0.0f, CLAYER));
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetail03, new Vector2(1377.0f, 198.0f), true, 0.0f, CLAYER));
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetail03_Variant, new Vector2(1379.0f, 264.0f), true, 0.0f, CLAYER));
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetail03_Variant, new Vector2(1429.0f, 281.0f), true, 0.0f, CLAYER));
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetail03, new Vector2(1444.0f, 511.0f), true, 0.0f, CLAYER));
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetail03, new Vector2(1400.0f, 508.0f), true, 0.0f, CLAYER));
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetail03_Variant, new Vector2(1374.0f, 512.0f), true, 0.0f, CLAYER));
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetail03, new Vector2(1320.0f, 528.0f), true, 0.0f, CLAYER));
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetail03_Variant, new Vector2(1240.0f, 511.0f), true, 0.0f, CLAYER));
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetail03, new Vector2(1211.0f, 516.0f), true, 0.0f, CLAYER));
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetail03_Variant, new Vector2(1192.0f, 511.0f), true, 0.0f, CLAYER));
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetail03_Variant, new Vector2(1129.0f, 511.0f), true, 0.0f, CLAYER));
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetail03, new Vector2(1377.0f, 157.0f), true, 0.0f, CLAYER));
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetail03, new Vector2(1331.0f, 167.0f), true, 0.0f, CLAYER));
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetail03, new Vector2(1251.0f, 141.0f), true, 0.0f, CLAYER));
            // Rock details are placed in both bands, at (1463,511) low and (1314,130) high. The
            // two rocks at (1314,130) and (1339,127) sit 25 apart.
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetailRock, new Vector2(1197.0f, 265.0f), true, 0.0f, CLAYER));
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetailRock, new Vector2(1398.0f, 213.0f), true, 0.0f, CLAYER));
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetailRock, new Vector2(1463.0f, 511.0f), true, 0.0f, CLAYER));
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetailRock, new Vector2(1314.0f, 130.0f), true, 0.0f, CLAYER));
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetailRock, new Vector2(1339.0f, 127.0f), true, 0.0f, CLAYER));

            // Small rocks are spread over both bands, from (1109,518) low to (1176,145) high.
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetailRockSmall, new Vector2(1440.0f, 521.0f), true, 0.0f, CLAYER));
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetailRockSmall, new Vector2(1109.0f, 518.0f), true, 0.0f, CLAYER));
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetailRockSmall, new Vector2(1418.0f, 222.0f), true, 0.0f, CLAYER));
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetailRockSmall, new Vector2(1387.0f, 231.0f), true, 0.0f, CLAYER));
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetailRockSmall, new Vector2(1231.0f, 196.0f), true, 0.0f, CLAYER));
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetailRockSmall, new Vector2(1332.0f, 137.0f), true, 0.0f, CLAYER));
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetailRockSmall, new Vector2(1310.0f, 171.0f), true, 0.0f, CLAYER));
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetailRockSmall, new Vector2(1176.0f, 145.0f), true, 0.0f, CLAYER));
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetailRockSmall, new Vector2(1146.0f, 556.0f), true, 0.0f, CLAYER));
            // A full-size rock is placed 7 units right and 5 down from the small rock at
            // (1146,556), forming a pair.
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetailRock, new Vector2(1153.0f, 561.0f), true, 0.0f, CLAYER));

      
            // Trees, stumps and a log pile placed in the area left of the water, from x 391 to
            // 991, plus two stumps further right.
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Forest_Tree04, new Vector2(820.0f, 189.0f), true, 0.0f, CLAYER));
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Forest_Tree05, new Vector2(875.0f, 222.0f), true, 0.0f, CLAYER));
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Forest_Tree01, new Vector2(991.0f, 303.0f), true, 0.0f, CLAYER));
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Forest_TreeStump01, new Vector2(391.0f, 236.0f), true, 0.0f, CLAYER));
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Forest_TreeStump01, new Vector2(733.0f, 209.0f), true, 0.0f, CLAYER));
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Forest_TreeStump01, new Vector2(974.0f, 212.0f), true, 0.0f, CLAYER));
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Forest_TreeStump01, new Vector2(975.0f, 212.0f), true, 0.0f, CLAYER));
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Forest_TreeStump01, new Vector2(1690.0f, 316.0f), true, 0.0f, CLAYER));
            // This stump sits at (1769,537), directly under the jar at (1769,527): same x, 10
            // units lower.
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Forest_TreeStump01, new Vector2(1769.0f, 537.0f), true, 0.0f, CLAYER));
            // A log pile at (541,229), between the stumps at x 391 and x 733.
            StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Village_Logs_FiveStapleBranch, new Vector2(541.0f, 229.0f), true, 0.0f, CLAYER));

            // Objects placed here go into DynamicObjects even though they use the same
            // StaticObject enum. The jars, crates and barrels are grouped in a patch from x 1758
            // to 1816 and y 451 to 527.
            DynamicObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Dynamic_Jar, new Vector2(1769.0f, 527.0f), true, 0.0f, CLAYER));
            DynamicObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Dynamic_Jar, new Vector2(1758.0f, 495.0f), true, 0.0f, CLAYER));
            DynamicObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Dynamic_Jar, new Vector2(1782.0f, 451.0f), true, 0.0f, CLAYER));
            DynamicObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Dynamic_Crate, new Vector2(1775.0f, 470.0f), true, 0.0f, CLAYER));
            DynamicObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Dynamic_Crate, new Vector2(1786.0f, 493.0f), true, 0.0f, CLAYER));
            // The two barrels at (1816,482) and (1801,461) are the rightmost objects of the patch.
            DynamicObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Dynamic_Barrel, new Vector2(1816.0f, 482.0f), true, 0.0f, CLAYER));
            DynamicObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Dynamic_Barrel, new Vector2(1801.0f, 461.0f), true, 0.0f, CLAYER));

            // Each pass places a whacked bush in StaticObjects and a dynamic bush in
            // DynamicObjects at the same point. The grid is 25 apart in x and 20 apart in y. For
            // this 2 by 2 block that gives (888,291), (888,311), (913,291) and (913,311), so 4
            // pairs.
            for (int x = 0; x < 2; x++) for (int y = 0; y < 2; y++)
            {
                // The ints are cast to float before multiplying, so the offset is computed in
                // float and added to the float base. For x = 1 and y = 1 this gives (913,311).
                StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Forest_BushWhacked, new Vector2(888.0f + 25 * (float)x, 291.0f + 20 * (float)y), true, 0.0f, CLAYER));
                DynamicObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Dynamic_Bush, new Vector2(888.0f + 25 * (float)x, 291.0f + 20 * (float)y), true, 0.0f, CLAYER));
            }
            // A 3 by 2 block: x values 1610, 1635 and 1660, y values 359 and 379, so 6 static and
            // dynamic pairs.
            for (int x = 0; x < 3; x++) for (int y = 0; y < 2; y++)
            {
                StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Forest_BushWhacked, new Vector2(1610.0f + 25 * (float)x, 359.0f + 20 * (float)y), true, 0.0f, CLAYER));
                DynamicObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Dynamic_Bush, new Vector2(1610.0f + 25 * (float)x, 359.0f + 20 * (float)y), true, 0.0f, CLAYER));
            }
            // A 2 by 4 block: x values 1603 and 1628, y values 492, 512, 532 and 552, so 8 pairs.
            // Together with the other two blocks the loops add 18 bush pairs, and DynamicObjects
            // ends with 25 entries.
            for (int x = 0; x < 2; x++) for (int y = 0; y < 4; y++)
            {
                StaticObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Forest_BushWhacked, new Vector2(1603.0f + 25 * (float)x, 492.0f + 20 * (float)y), true, 0.0f, CLAYER));
                DynamicObjects.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Dynamic_Bush, new Vector2(1603.0f + 25 * (float)x, 492.0f + 20 * (float)y), true, 0.0f, CLAYER));
            }

            // The local lists are handed over as they are, not copied. Any later change made
            // through these locals would also show up in the blueprint.
            lbp.lxStaticLevelObjects = StaticObjects;
            lbp.lxDynamicLevelObjects = DynamicObjects;

            // The returned blueprint holds the same collider list that lxCurrentSC still points to
            // after this method ends.
            return lbp;
        }
    }
    
}
