/*
 * Builds the level blueprints for three connected zones: a town square with a present and a past
 * copy, the cave entrance reached from the square's past side, and a two-copy statue room beyond
 * it. Each static method resets shared static loader state, fills a fresh LevelBlueprint with
 * backgrounds, partitions, zoning and phasing fields, spawn points and collider files, and returns
 * it. Present content sits at y 0 and past content at y 10000. In the square, interior rooms are
 * laid out along x at multiples of 2000, so one coordinate plan ties sprites, partitions,
 * colliders and teleports together. Zoning fields chain the zones: square to entrance, entrance to
 * statue room, and back again.
 */
namespace LevelLoading
{
    using System;
    using System.Collections.Generic;

    using System.Linq;

    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Media;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;

    using SoG;



    public partial class Loader
    {

        #region LUXZONE ZONE 16


        /// <summary>Inner. Town square, marketplace. Time portals are present.</summary>
        public static LevelBlueprint GetZone_TimeTown_Map02()
        {
            // Shared static loader state is cleared first, so height layers or a collider offset
            // left by a previously built zone don't carry into this one. The height layers are set
            // again once this zone's layer table is known.
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;

            LevelBlueprint lb = new LevelBlueprint();
            // Static and dynamic object lists start empty and are only attached at the end; this
            // zone adds nothing to them.
            List<LevelBlueprint.LevelObjectBlueprint> lxROs = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> lxElmos = new List<LevelBlueprint.LevelObjectBlueprint>();
            //--- COLLIDERS
            List<Collider> lxColliders = new List<Collider>();
            // The same list object is published to the shared loader field and later assigned to
            // the blueprint's invisible walls, so colliders added by the file loads further down
            // end up in the blueprint.
            lxCurrentSC = lxColliders;


            lb.enZone = Level.ZoneEnum.TimeTown_Map02;




            lb.sDialogueFiles = "TaiMingPart2";


            lb.enRegion = Level.WorldRegion.TimeTempleInner;
            lb.sZoneName = "Bkg/Zone016_TimeTemple/zonetitle_innercity";
            lb.sZoneNameTranslationHandle = "zt_tmic";
            lb.sMenuBackground = "bg12_taiming_present";
            lb.sDefaultMusic = "";

            lb.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
            // Layout rule for this map: the square is at x 0 and each interior room sits at a
            // multiple of 2000 on x (Govhouse 2000, Granny 4000, InnF1 8000, InnF0 10000, Aplabb
            // 14000). Partitions, collider offsets, sprite-file offsets and phasing destinations
            // below reuse these same origins, so moving a room means changing all of them
            // together.
            lb.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone016_TimeTemple/Zone02_Present", new Vector2(0, 0)));
            lb.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone016_TimeTemple/Govhouse_Present", new Vector2(2 * 1000f, 0)));
            lb.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone016_TimeTemple/Granny_Present", new Vector2(4 * 1000f, 0)));
            lb.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone016_TimeTemple/InnF1_Present", new Vector2(8 * 1000f, 0)));
            lb.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone016_TimeTemple/InnF0_Present", new Vector2(10 * 1000f, 0)));
            lb.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone016_TimeTemple/Aplabb_Present", new Vector2(14 * 1000f, 0)));

            // The past layer sits 10000 units below the present, with the same x origins. When
            // kTimeTown2_TessenSad is set, no past backgrounds are added. The same flag also swaps
            // the present collider and sprite files and skips the past collider files further
            // down, so all four flag checks must stay in step.
            if (!SoG.CAS.Flags.Contains(SoG.FlagCodex.FlagID.kTimeTown2_TessenSad))
            {
                //Time past background.
                lb.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone016_TimeTemple/Zone02_Past", new Vector2(0, 1 * 10000f)));
                lb.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone016_TimeTemple/Govhouse_Past", new Vector2(2 * 1000f, 1 * 10000f)));
                lb.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone016_TimeTemple/Granny_Past", new Vector2(4 * 1000f, 1 * 10000f)));
                lb.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone016_TimeTemple/InnF1_Past", new Vector2(8 * 1000f, 1 * 10000f)));
                lb.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone016_TimeTemple/InnF0_Past", new Vector2(10 * 1000f, 1 * 10000f)));
                lb.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone016_TimeTemple/Aplabb_Past", new Vector2(14 * 1000f, 1 * 10000f)));               

                // Tessen's house (6000) and HQ (12000) exist only in the past layer; the present
                // has no room at those origins.
                lb.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone016_TimeTemple/TessensHouse_Past", new Vector2(6 * 1000f, 10000f)));
                lb.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone016_TimeTemple/HQ_Past", new Vector2(12 * 1000f, 10000f)));
            }



            // This assignment comes before any collider file is loaded. It still works because
            // this is the list referenced by lxCurrentSC, so later loads fill it in place.
            lb.lxInvisibleWalls = lxColliders;

            // These bounds cover only the present square; the first partition reuses this
            // rectangle.
            lb.recLevelBounds = new Rectangle(0, 0, 1546, 1527);

            lb.lxLevelPartitions.Add(new Level.LevelPartition(lb.recLevelBounds, false, Level.LevelPartition.ReverbSetting.Normal));

            // The past square has the same size as the present one, shifted down by 10000.
            lb.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(0, 10000, 1546, 1527), false, Level.LevelPartition.ReverbSetting.Normal)); //Past

            // Each interior room gets its own partition at its origin, 640x360 except the HQ at
            // 1285x498. The second argument is true for every room here and false for both
            // squares.
            lb.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(2000, 10000, 640, 360), true, Level.LevelPartition.ReverbSetting.Normal)); //Govhouse past
            lb.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(2000, 0, 640, 360), true, Level.LevelPartition.ReverbSetting.Normal)); //Govhouse present
            lb.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(4000, 10000, 640, 360), true, Level.LevelPartition.ReverbSetting.Normal)); //Granny Past
            lb.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(4000, 0, 640, 360), true, Level.LevelPartition.ReverbSetting.Normal)); //Granny Present

            lb.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(6000, 10000, 640, 360), true, Level.LevelPartition.ReverbSetting.Normal)); //Tessen

            lb.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(8000, 10000, 640, 360), true, Level.LevelPartition.ReverbSetting.Normal)); //Fg Past
            lb.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(8000, 0, 640, 360), true, Level.LevelPartition.ReverbSetting.Normal)); //Fg Present

            lb.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(10000, 10000, 640, 360), true, Level.LevelPartition.ReverbSetting.Normal)); //Inn Past
            lb.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(10000, 0, 640, 360), true, Level.LevelPartition.ReverbSetting.Normal)); //Inn Present

            lb.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(12000, 10000, 1285, 498), true, Level.LevelPartition.ReverbSetting.Normal)); //HQ

            lb.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(14000, 10000, 640, 360), true, Level.LevelPartition.ReverbSetting.Normal)); //Lab Past
            lb.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(14000, 0, 640, 360), true, Level.LevelPartition.ReverbSetting.Normal)); //Lab Present

            lb.lxZoningFields.Add(new Level.ZoningField(new Rectangle(655, 1517, 64, 10), Level.ZoneEnum.TimeTown_Map01, 3));
            // The last argument matches a spawn index in the target zone. This field sends to
            // PuzzleCave_Entrance with 0, and that zone's spawn 0 at (319, 318) sits just above
            // its own exit back here. That exit passes 1, which is this zone's spawn at (418,
            // 10168), just below this trigger.
            lb.lxZoningFields.Add(new Level.ZoningField(new Rectangle(402, 10154, 33, 6), Level.ZoneEnum.TimeTown_PuzzleCave_Entrance, 0));

            //Z1
            lb.lxZoningFields.Add(new Level.ZoningField(new Rectangle(579, 447, 55, 8), Level.ZoneEnum.TimeTown_Map03, 0));


            //Phasing
            lb.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(462, 597, 6, 22), new Vector2(2000f, 0) + new Vector2(524, 207), 1));
            // Fields are adjusted by indexing Count - 1, so this line must come directly after the
            // Add it applies to.
            lb.lxPhasingFields[lb.lxPhasingFields.Count - 1].byEnforceDirection = 3; //enforce past only
            // This is the return field from the government house. Its destination (472, 608) lies
            // just right of the square's trigger, which spans x 462-468 and y 597-619, so the
            // player lands beside the doorway rather than inside it. Likewise the entry
            // destination (2000, 0) + (524, 207) = (2524, 207) lies left of this trigger at x
            // 2531-2537.
            lb.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(2531, 188, 6, 38), new Vector2(472f, 608f), 2));

            // This is the same pair for the past layer: every coordinate is the present one plus
            // 10000 on y.
            lb.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(462, 10597, 6, 22), new Vector2(2000f, 10000f) + new Vector2(524, 207), 1));
            lb.lxPhasingFields[lb.lxPhasingFields.Count - 1].byEnforceDirection = 3; //enforce past only
            lb.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(2531, 10188, 6, 38), new Vector2(472f, 10608f), 2));

            lb.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(279, 495, 25, 9), new Vector2(2000f, 0) + new Vector2(217, 147), 1, 2));
            // The mask is built from layer number 3 and applies only to the field just added.
            lb.lxPhasingFields[lb.lxPhasingFields.Count - 1].ibitEnforceColliderLayer = Utility.CreateIntMask(new int[] { 3 });
            // This pair passes a fourth argument of 2 on both sides, unlike the pairs above it.
            lb.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(2193, 124, 47, 8), new Vector2(291f, 514f), 3, 2));


            //LEVEL TEMP
            lb.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(962, 11183, 22, 6), new Vector2(4000f, 10000f) + new Vector2(320, 259), 1));
            lb.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(4294, 10268, 52, 7), new Vector2(972f, 11195f), 2));

            lb.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(962, 1183, 22, 6), new Vector2(4000f, 0f) + new Vector2(320, 259), 1));
            lb.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(4294, 268, 52, 7), new Vector2(972f, 1195f), 2));


            //HOUS2
            lb.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(227, 11086, 7, 24), new Vector2(6000f, 10000f) + new Vector2(431, 207), 1));
            lb.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(6438, 10189, 7, 38), new Vector2(239f, 11096f), 2));

            //FG
            lb.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(297, 10925, 30, 6), new Vector2(8000f, 10000f) + new Vector2(320, 265), 1));
            lb.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(8294, 10277, 52, 6), new Vector2(312f, 10937f), 2));

            lb.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(297, 925, 30, 6), new Vector2(8000f, 0f) + new Vector2(320, 265), 1));
            lb.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(8294, 277, 52, 6), new Vector2(312f, 937f), 2));


            //INN
            lb.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(8186, 10128, 37, 6), new Vector2(10000f, 10000f) + new Vector2(217, 142), 1, 2));
            lb.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(10198, 10129, 40, 6), new Vector2(8000f, 10000f) + new Vector2(205, 142), 1, 2));

            lb.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(8186, 128, 37, 6), new Vector2(10000f, 0f) + new Vector2(217, 142), 1, 2));
            lb.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(10198, 129, 40, 6), new Vector2(8000f, 0f) + new Vector2(205, 142), 1, 2));


            //HQ
            lb.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(929, 10489, 84, 7), new Vector2(12000, 10000) + new Vector2(642f, 483f), 1));
            lb.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(12593, 10490, 98, 8), new Vector2(0, 10000) + new Vector2(971f, 502f), 2));



            //BLACK
            lb.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(942, 10979, 6, 28), new Vector2(14000, 10000) + new Vector2(114f, 208f), 1));
            lb.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(14105, 10188, 6, 39), new Vector2(0, 10000) + new Vector2(935f, 990f), 2));
            lb.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(942, 979, 6, 28), new Vector2(14000, 0) + new Vector2(114f, 208f), 1));
            lb.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(14105, 188, 6, 39), new Vector2(0, 0) + new Vector2(935f, 990f), 2));

            //WHITE
            lb.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(1104, 878, 26, 7), new Vector2(14000, 0) + new Vector2(457f, 141f), 1));
            lb.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(14444, 129, 27, 7), new Vector2(0, 0) + new Vector2(1117f, 872f), 2));


            //Spawn points
            lb.av2SpawnPoint = new Vector2[10];
            lb.av2SpawnPoint[0] = new Vector2(686, 1508);
            //Z2
            lb.av2SpawnPoint[1] = new Vector2(418, 10218 - 50);
            lb.av2SpawnPoint[2] = new Vector2(606, 458);
            // Spawns 3 and 7 are inside the 10000 inn room, present and past. They are the only
            // ones given collider layer 1 below.
            lb.av2SpawnPoint[3] = new Vector2(10218, 149);
            lb.av2SpawnPoint[4] = new Vector2(230, 252);

            //Z3
            lb.av2SpawnPoint[5] = new Vector2(1063, 10561);
            lb.av2SpawnPoint[6] = new Vector2(469, 910);
            lb.av2SpawnPoint[7] = new Vector2(10218, 10149);


            //--- SPAWNLAYERS
            lb.aiLayerDefaultHeight = new int[] { 0, 0, 300 };
            // Converted to floats, {0, 0, 300} becomes {0f, 0f, 300f}. In this method it is
            // published to the shared field before any collider file is loaded.
            afCurrentHeightLayers = lb.aiLayerDefaultHeight.Select(iHeight => (float)iHeight).ToArray();
            // Indices 3 and 7 use layer 1, indices 8 and 9 use layer 0, and all others use layer
            // 2.
            lb.aiSpawnColliderLayer = new int[] { 2, 2, 2, 1, 2, 2, 2, 1, 0, 0 };


            // Offset (0, 10000) places the past square's sprite file on the past layer, matching
            // its background.
            lb.dsv2ElmevoSpriteFiles["Bkg/Zone016_TimeTemple/Zone02_Past.gsf"] = new Vector2(0f, 10000f);



            // With the flag set, the present square loads its Cleared collider and sprite files
            // instead. Both swaps use the same flag test, so walls and sprites describe the same
            // state of the square.
            if (!SoG.CAS.Flags.Contains(SoG.FlagCodex.FlagID.kTimeTown2_TessenSad))
            {
                LoadCollidersFromFile("Bkg/Zone016_TimeTemple/Zone02_Present.col", lxColliders, new Vector2(0, 0), 0);
            }
            else
            {
                LoadCollidersFromFile("Bkg/Zone016_TimeTemple/Zone02_PresentCleared.col", lxColliders, new Vector2(0, 0), 0);
            }


            if (!SoG.CAS.Flags.Contains(SoG.FlagCodex.FlagID.kTimeTown2_TessenSad))
            {
                lb.dsv2ElmevoSpriteFiles["Bkg/Zone016_TimeTemple/Zone02_Present.gsf"] = new Vector2(0f, 0f);
            }
            else
            {
                lb.dsv2ElmevoSpriteFiles["Bkg/Zone016_TimeTemple/Zone02_PresentCleared.gsf"] = new Vector2(0f, 0f);
            }


            // Present interiors load regardless of the flag, each at its room origin. The last
            // argument is 0 for every collider file in this document.
            LoadCollidersFromFile("Bkg/Zone016_TimeTemple/Zone02_Govhouse_Present.col", lxColliders, new Vector2(2000f, 0), 0);
            LoadCollidersFromFile("Bkg/Zone016_TimeTemple/Zone02_Granny_Present.col", lxColliders, new Vector2(4000f, 0), 0);
            lb.dsv2ElmevoSpriteFiles["Bkg/Zone016_TimeTemple/Zone02_Granny_Present.gsf"] = new Vector2(4000f, 0f);
            LoadCollidersFromFile("Bkg/Zone016_TimeTemple/Zone02_InnF1_Present.col", lxColliders, new Vector2(8000f, 0), 0);
            LoadCollidersFromFile("Bkg/Zone016_TimeTemple/Zone02_InnF0_Present.col", lxColliders, new Vector2(10000f, 0), 0);
            lb.dsv2ElmevoSpriteFiles["Bkg/Zone016_TimeTemple/Zone02_InnF0Present.gsf"] = new Vector2(10000f, 0f);
            LoadCollidersFromFile("Bkg/Zone016_TimeTemple/Zone02_Lab_Present.col", lxColliders, new Vector2(14000f, 0), 0);



            // Past colliders and the past-only room sprite files load only while the flag is
            // unset, matching the past backgrounds added earlier.
            if (!SoG.CAS.Flags.Contains(SoG.FlagCodex.FlagID.kTimeTown2_TessenSad))
            {
                LoadCollidersFromFile("Bkg/Zone016_TimeTemple/Zone02_Past.col", lxColliders, new Vector2(0, 1 * 10000f), 0);

                lb.dsv2ElmevoSpriteFiles["Bkg/Zone016_TimeTemple/Zone02_HQ_Past.gsf"] = new Vector2(12000, 10000f);
                lb.dsv2ElmevoSpriteFiles["Bkg/Zone016_TimeTemple/Zone02_InnF0Past.gsf"] = new Vector2(10000f, 10000f);
                lb.dsv2ElmevoSpriteFiles["Bkg/Zone016_TimeTemple/Zone02_Tessen.gsf"] = new Vector2(6000, 10000f);
                lb.dsv2ElmevoSpriteFiles["Bkg/Zone016_TimeTemple/Zone02_Granny_Past.gsf"] = new Vector2(4000, 10000f);

                LoadCollidersFromFile("Bkg/Zone016_TimeTemple/Zone02_HQ_Past.col", lxColliders, new Vector2(12000, 10000f), 0);
                LoadCollidersFromFile("Bkg/Zone016_TimeTemple/Zone02_Lab_Past.col", lxColliders, new Vector2(14000, 10000), 0);
                LoadCollidersFromFile("Bkg/Zone016_TimeTemple/Zone02_InnF0_Past.col", lxColliders, new Vector2(10000, 10000f), 0);
                LoadCollidersFromFile("Bkg/Zone016_TimeTemple/Zone02_InnF1_Past.col", lxColliders, new Vector2(8000, 10000f), 0);
                LoadCollidersFromFile("Bkg/Zone016_TimeTemple/Zone02_Tessen_Past.col", lxColliders, new Vector2(6000, 10000f), 0);
                LoadCollidersFromFile("Bkg/Zone016_TimeTemple/Zone02_Granny_Past.col", lxColliders, new Vector2(4000, 10000f), 0);
                LoadCollidersFromFile("Bkg/Zone016_TimeTemple/Zone02_Govhouse_Present.col", lxColliders, new Vector2(2000, 10000f), 0);
            }


            //Objects
            lb.lxStaticLevelObjects = lxROs;
            lb.lxDynamicLevelObjects = lxElmos;
            return lb;
        }


        /// <summary>Inner. Outside of the cave (with the green guy)</summary>
        public static LevelBlueprint GetZone_TimeTown_PuzzleCave_Entrance()
        {
            // This uses the same reset and shared-collider setup as the square, for a single
            // 640x360 room with no past copy.
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;
            LevelBlueprint lb = new LevelBlueprint();
            List<LevelBlueprint.LevelObjectBlueprint> lxROs = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> lxElmos = new List<LevelBlueprint.LevelObjectBlueprint>();
            //--- COLLIDERS
            List<Collider> lxColliders = new List<Collider>();
            lxCurrentSC = lxColliders;


            //--- PROPERTIES
            lb.enZone = Level.ZoneEnum.TimeTown_PuzzleCave_Entrance;

            lb.sDialogueFiles = "TaiMingPart2";

            lb.sZoneName = "Bkg/Zone016_TimeTemple/zonetitle_innercity";
            lb.sZoneNameTranslationHandle = "zt_tmic";
            lb.enRegion = Level.WorldRegion.TimeTempleInner;
            lb.sMenuBackground = "bg12_taiming_past";
            lb.sDefaultMusic = "PuzzleWorld";


            //--- LEVELSPRITES
            lb.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
            lb.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone016_TimeTemple/PuzzleCave_IntroRoomPast", new Vector2(0f, 0f)));
            lb.lxInvisibleWalls = lxColliders;

            //--- LEVELSIZE
            lb.recLevelBounds = new Rectangle(0, 0, 640, 360);

            lb.lxLevelPartitions.Add(new Level.LevelPartition(lb.recLevelBounds, false, Level.LevelPartition.ReverbSetting.Normal));


            //--- ZONING FIELDS
            lb.lxZoningFields.Add(new Level.ZoningField(new Rectangle(0 + 274, 325, 92, 6), Level.ZoneEnum.TimeTown_Map02, 1));
            lb.lxZoningFields.Add(new Level.ZoningField(new Rectangle(0 + 301, 130, 35, 6), Level.ZoneEnum.TimeTown_PuzzleCave_StatueRoom, 0));


            //--- SPAWNPOINTS
            lb.av2SpawnPoint = new Vector2[5];

            // Spawn 0 stands just above the lower exit (y 325-331), and spawn 1 just below the
            // upper field (y 130-136), so both arrival points are outside the zoning fields.
            lb.av2SpawnPoint[0] = new Vector2(319f, 318f);
            lb.av2SpawnPoint[1] = new Vector2(319, 142f);

            LoadCollidersFromFile("Bkg/Zone016_TimeTemple/PuzzleCave_IntroPast.col", lxColliders, new Vector2(0f, 0f), 0);


            //--- SPAWNLAYERS
            lb.aiLayerDefaultHeight = new int[] { 0, 400 };
            afCurrentHeightLayers = lb.aiLayerDefaultHeight.Select(iHeight => (float)iHeight).ToArray();
            lb.aiSpawnColliderLayer = new int[] { 1, 1, 1, 1, 1, 1 };


            lb.lxStaticLevelObjects = lxROs;
            lb.lxDynamicLevelObjects = lxElmos;
            return lb;
        }


        /// <summary>Inner. The statue puzzle (two universes).</summary>
        public static LevelBlueprint GetZone_TimeTown_PuzzleCave_StatueRoom()
        {
            // The statue room stacks a present copy at y 0 and a past copy at y 10000, both
            // 640x360.
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;
            LevelBlueprint lb = new LevelBlueprint();
            List<LevelBlueprint.LevelObjectBlueprint> lxROs = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> lxElmos = new List<LevelBlueprint.LevelObjectBlueprint>();
            //--- COLLIDERS
            List<Collider> lxColliders = new List<Collider>();
            lxCurrentSC = lxColliders;


            //--- PROPERTIES
            lb.enZone = Level.ZoneEnum.TimeTown_PuzzleCave_StatueRoom;

            lb.sDialogueFiles = "TaiMingPart2";

            lb.enRegion = Level.WorldRegion.TimeTempleInner;
            lb.sMenuBackground = "bg12_taiming_present";
            lb.sDefaultMusic = "PuzzleWorld";

            //--- LEVELSPRITES
            lb.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
            lb.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone016_TimeTemple/PuzzleCave_StatuePuzzlePresent", new Vector2(0 * 1000f + 0f, 0f)));
            lb.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone016_TimeTemple/PuzzleCave_StatuePuzzlePast", new Vector2(0 * 1000f + 0f, 10000f)));
            lb.lxInvisibleWalls = lxColliders;


            //--- LEVELSIZE
            lb.recLevelBounds = new Rectangle(0, 0, 640, 360);

            // Here the present partition passes true and the past one false, unlike the square,
            // where both outer partitions pass false.
            lb.lxLevelPartitions.Add(new Level.LevelPartition(lb.recLevelBounds, true, Level.LevelPartition.ReverbSetting.Normal));
            lb.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(0, 10000, 640, 360), false, Level.LevelPartition.ReverbSetting.Normal)); //past new rectangle




            //--- ZONING FIELDS
            lb.lxZoningFields.Add(new Level.ZoningField(new Rectangle(0 + 294, 10297, 52, 6), Level.ZoneEnum.TimeTown_PuzzleCave_Entrance, 1));
            lb.lxZoningFields.Add(new Level.ZoningField(new Rectangle(0 + 302, 130, 35, 6), Level.ZoneEnum.TimeTown_PuzzleCave_BattleRoom, 0));


            //--- SPAWNPOINTS
            lb.av2SpawnPoint = new Vector2[5];

            lb.av2SpawnPoint[0] = new Vector2(320f, 10292f);
            lb.av2SpawnPoint[1] = new Vector2(320, 144f);

            // Each copy has its own collider file, offset to its layer's origin.
            LoadCollidersFromFile("Bkg/Zone016_TimeTemple/PuzzleCave_StatuePuzzlePresent.col", lxColliders, new Vector2(0f, 0f), 0);
            LoadCollidersFromFile("Bkg/Zone016_TimeTemple/PuzzleCave_StatuePuzzlePast.col", lxColliders, new Vector2(0, 1 * 10000f), 0);


            //--- SPAWNLAYERS
            lb.aiLayerDefaultHeight = new int[] { 0, 400 };
            // This uses the same two-layer table as the entrance, {0f, 400f} once converted.
            afCurrentHeightLayers = lb.aiLayerDefaultHeight.Select(iHeight => (float)iHeight).ToArray();
            lb.aiSpawnColliderLayer = new int[] { 1, 1, 1, 1, 1, 1 };

            //Objects
            lb.lxStaticLevelObjects = lxROs;
            lb.lxDynamicLevelObjects = lxElmos;
            return lb;
        }

        
        #endregion

    }

}
