/*
 * Builds the blueprint for the first village: a 1450 by 800 outdoor area and five house interiors
 * placed far to its right on the same map. Zoning fields link it to other zones, and phasing
 * fields link its rooms to each other. The single static method fills a new LevelBlueprint and
 * three local lists. It also works through loader statics shared with other zone loaders: the
 * height-layer table, the collider offset and the current collider list. It resets those statics
 * first, publishes the height table before adding any collider, and changes the offset before each
 * room's colliders. The object lists are attached only at the end.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SoG;

namespace LevelLoading
{
    public partial class Loader
    {
        /// <summary>
        /// Takes no input and builds new lists and a new blueprint on each call. It also writes the
        /// shared statics afCurrentHeightLayers, v2CurrentColliderOffset and lxCurrentSC. Only the
        /// offset is put back to zero before returning, so the height table and lxCurrentSC still
        /// refer to this zone's array and list afterwards.
        /// </summary>
        public static LevelBlueprint GetZone_FirstVillageOutside()
        {
            // These loader statics are shared between zone loaders. Resetting them here keeps
            // height layers or an offset left by a previously built zone from leaking into this
            // one.
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;

            // The blueprint's lxLevelPartitions, lxZoningFields, lxPhasingFields and
            // lxDescriptionSquares are added to below without being created in this method, so the
            // LevelBlueprint constructor has to supply them or those Add calls throw.
            // lxBackgroundSprites, lxInvisibleWalls and the two object lists are instead assigned
            // here.
            LevelBlueprint lbpLevel = new LevelBlueprint();
            // Collects static objects for all six rooms in one list. Each entry is an object type,
            // an absolute map position and a flag, and most entries add two more integers. Outdoor
            // objects use coordinates inside 0..1450 by 0..800, and house objects use x values
            // from 10000 up.
            List<LevelBlueprint.LevelObjectBlueprint> lxStaticLevelObjects =
                new List<LevelBlueprint.LevelObjectBlueprint>();
            // Dynamic objects are kept apart from static ones. The bush grid below adds one entry
            // to this list and one to the static list at each of the same nine positions.
            List<LevelBlueprint.LevelObjectBlueprint> lxDynamicLevelObjects =
                new List<LevelBlueprint.LevelObjectBlueprint>();
            // One list holds the invisible walls of all six rooms. The rooms are told apart by
            // coordinates, not by separate lists. The two collider files loaded below are passed
            // this list directly, while the AddAdvancedCollider calls take no list argument.
            List<Collider> lxInvisibleWalls = new List<Collider>();

            // Colliders added later in this method go into this same list object, and line 61
            // hands that object to the blueprint, so walls added after that line still end up in
            // the level.
            lxCurrentSC = lxInvisibleWalls;
            
            // Zone metadata. These strings are resource keys and handles used as written, so a
            // misspelt one still compiles. The dialogue file name and the region both name
            // PillarMountains.
            lbpLevel.sDialogueFiles = "PillarMountains";
            lbpLevel.sZoneName = "Bkg/StartVillage/zonetitle_startington";
            lbpLevel.sZoneNameTranslationHandle = "zt_sgt";
            lbpLevel.enRegion = Level.WorldRegion.PillarMountains;
            lbpLevel.sMenuBackground = "bg01_mountainvillage";
            // Identifies this blueprint as FirstVillage_Outside. The zoning fields below each name
            // a different ZoneEnum value as their destination.
            lbpLevel.enZone = Level.ZoneEnum.FirstVillage_Outside;
            lbpLevel.sDefaultMusic = "Startington";

            // Background sprites get a list created here. Partitions and fields do not. The first
            // four sprites pass a third Vector2 of 0.2, 0.5, 0.8 and 0.8, with Paralaxie the
            // lowest. villagesquare and the house sprites use the two-argument form and get
            // whatever the constructor supplies.
            lbpLevel.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
            lbpLevel.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/StartVillage/Paralaxie", new Vector2(0, 0), new Vector2(0.2f, 0.2f)));
            lbpLevel.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/StartVillage/Paral05", new Vector2(33, 159), new Vector2(0.5f, 0.5f)));
            lbpLevel.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/StartVillage/Paral08", new Vector2(1100, 305), new Vector2(0.8f, 0.8f)));
            lbpLevel.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/StartVillage/paralparal-oxy", new Vector2(621, 63), new Vector2(0.8f, 0.8f)));
            // The village square sprite is placed at (314, 194), inside the 1450 by 800 outdoor
            // bounds set below.
            lbpLevel.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/StartVillage/villagesquare", new Vector2(314, 194)));

            // The five house interiors sit far to the right of the 1450-wide village, 1280 apart,
            // starting at x 10000. Their sprites, partitions, phasing targets and collider offsets
            // all use these same origins (10000, 11280, 12560, 13840, 15120). Moving one house
            // means changing every one of them.
            lbpLevel.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/StartVillage/Hus01/base_fresh", new Vector2(10000, 0)));
            lbpLevel.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/StartVillage/Hus02/Hus02", new Vector2(11280, 0)));
            lbpLevel.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/StartVillage/Hus03/Hus03", new Vector2(12560, 0)));
            // House 4 and House 5 both take their sprites from the Hus03 folder, as House 3 does.
            // House 1 and House 2 each have a folder of their own.
            lbpLevel.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/StartVillage/Hus03/base01_fresh", new Vector2(13840, 0)));
            lbpLevel.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/StartVillage/Hus03/base02_fresh", new Vector2(15120, 0)));

            // Outdoor bounds. The south exit field at y 788 with height 12 ends exactly on the 800
            // bottom edge.
            lbpLevel.recLevelBounds = new Rectangle(0, 0, 1450, 800);
            // The outdoor partition reads recLevelBounds instead of repeating the numbers.
            // Rectangle is a struct, so the partition receives the value as it is at this moment,
            // and a later change to recLevelBounds would not reach it.
            lbpLevel.lxLevelPartitions.Add(new Level.LevelPartition(lbpLevel.recLevelBounds, false, Level.LevelPartition.ReverbSetting.Normal));
            // Each house gets its own 640x360 partition at its origin. The 1280 spacing leaves a
            // 640-wide empty gap between neighbouring houses. The flag is true here and false for
            // the outdoor area.
            lbpLevel.lxLevelPartitions.Add(new Level.LevelPartition(
                new Rectangle(10000 + 0, 0 + 0, 640, 360), true, Level.LevelPartition.ReverbSetting.Normal));
            // House 2's partition spans x 11280..11920. Its exit door trigger at 11546..11596 lies
            // inside it.
            lbpLevel.lxLevelPartitions.Add(new Level.LevelPartition(
                new Rectangle(11280 + 0, 0 + 0, 640, 360), true, Level.LevelPartition.ReverbSetting.Normal));
            // House 3's partition spans x 12560..13200 and y 0..360, which contains its exit
            // trigger at 12702..12712, y 151..188.
            lbpLevel.lxLevelPartitions.Add(new Level.LevelPartition(
                new Rectangle(12560 + 0, 0 + 0, 640, 360), true, Level.LevelPartition.ReverbSetting.Normal));
            // House 4's partition spans x 13840..14480. Both of its outgoing door triggers, at
            // 14145 and 14164, fall inside it.
            lbpLevel.lxLevelPartitions.Add(new Level.LevelPartition(
                new Rectangle(13840 + 0, 0 + 0, 640, 360), true, Level.LevelPartition.ReverbSetting.Normal));
            // House 5's partition spans x 15120..15760 and y 0..360. The first spawn point,
            // (15425, 195), lies inside it.
            lbpLevel.lxLevelPartitions.Add(new Level.LevelPartition(
                new Rectangle(15120 + 0, 0 + 0, 640, 360), true, Level.LevelPartition.ReverbSetting.Normal));
            
            // The walls list is attached here, before any collider exists, while the object lists
            // are attached only at the very end. Both orders give the same result because each
            // assignment shares the list instance rather than copying it.
            lbpLevel.lxInvisibleWalls = lxInvisibleWalls;
            // The first rectangle is the trigger and the second is a larger surrounding area, both
            // in outdoor coordinates.
            lbpLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(730, 788, 63, 12),
                new Rectangle(717, 771, 86, 29), Level.ZoneEnum.FirstPillarMountainTop, 0));
            // Cave entrance. The second rectangle has the same x, y and width as the trigger and
            // is only 6 taller (26 against 20), so it reaches y 358 instead of 352. Both zoning
            // fields pass 0 as their last argument.
            lbpLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(1062, 332, 30, 20),
                new Rectangle(1062, 332, 30, 26), Level.ZoneEnum.FirstVillage_Cave, 0));

            // Door pairs follow. Each pair is a trigger rectangle on one side and an arrival point
            // on the other, all in absolute coordinates. For example, the outdoor door at (544,
            // 553) sends the player to 10000 + 353 = 10353, 269 inside House 1. House 1's exit at
            // 10332..10380 returns them to (556, 566), just below that door. The last argument is
            // 1 for every pair except one at line 84.
            lbpLevel.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(544, 553, 23, 8),
                new Vector2(10000, 0) + new Vector2(353, 269), 1));
            // Return door from House 1. Its rectangle is written as an absolute x (10332), not as
            // offset plus local value like the arrival points.
            lbpLevel.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(10332, 289, 48, 13),
                new Vector2(556, 566), 1));

            // House 2 entrance. The outdoor trigger spans x 413..436, y 354..364 and sends the
            // player to 11280 + 289 = 11569, 295. That point is inside the x span of House 2's
            // exit trigger (11546..11596) and 8 above its top edge at 303, so it lands beside the
            // exit, not on it.
            lbpLevel.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(413, 354, 23, 10),
                new Vector2(11280, 0) + new Vector2(289, 295), 1));
            // Return from House 2 to (423, 368). That point is inside the outdoor trigger's x span
            // 413..436 and 4 below its bottom edge at 364.
            lbpLevel.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(11546, 303, 50, 8),
                new Vector2(423, 368), 1));

            // House 3 uses a tall, narrow trigger (10 by 37). It leads back to (883, 559), beside
            // the outdoor trigger at 896..911 on line 79.
            lbpLevel.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(12702, 151, 10, 37),
                new Vector2(883, 559), 1));
            // Outdoor entrance to House 3. The trigger spans x 896..911, y 541..579 and leads to
            // 12560 + 157 = 12717, 168. That point is 5 to the right of House 3's exit trigger at
            // 12702..12712, so the arrival sits just beside that exit.
            lbpLevel.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(896, 541, 15, 38),
                new Vector2(12560, 0) + new Vector2(157, 168), 1));

            // This trigger is inside House 4 (14164 = 13840 + 324), yet it leads into House 5 at
            // 15120 + 280 = 15400, 266. The two interiors connect directly without passing through
            // the village.
            lbpLevel.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(14164, 69, 28, 8),
                new Vector2(15120, 0) + new Vector2(280, 266), 1));
            // The only door in this list whose last argument is 2. It leads from House 4 out to
            // (725, 305), near the outdoor trigger at line 89, which is in the raised area around
            // y 290.
            lbpLevel.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(14145, 302, 46, 9),
                new Vector2(725, 305), 2));

            // Goes from House 5 back into House 4 at 13840 + 338 = 14178, 86, the top of that
            // interior.
            lbpLevel.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(15376, 276, 47, 9),
                new Vector2(13840, 0) + new Vector2(338, 86), 1));
            // Outdoor entrance to House 4, arriving at 13840 + 329 = 14169, 293.
            lbpLevel.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(712, 290, 28, 11),
                new Vector2(13840, 0) + new Vector2(329, 293), 1));


            /* SPAWN PON
             * Ridge top: 15425, 195
             * Screen center dirt road: 759, 773
             * Contra behind bench: 1075, 373
             */
            lbpLevel.av2SpawnPoint = new Vector2[] {
                new Vector2(15425, 195), new Vector2(759, 773), new Vector2(1075, 373) };
            // Parallel to av2SpawnPoint by index. Both arrays must keep the same length and order:
            // entry 1 pairs the dirt road spawn (759, 773) with layer 1.
            lbpLevel.aiSpawnColliderLayer = new int[] { 1, 1, 1 };

            // Default: 0.
            lbpLevel.aiLayerDefaultHeight = new int[] { 0, 0 + 40 };
            // Copies the integer default heights into floats. Index i is the layer number, so
            // layer 0 sits at height 0 and layer 1 at height 40. Adding a layer means adding an
            // entry to aiLayerDefaultHeight; the loop picks it up by length.
            float[] afHeightLayers = new float[lbpLevel.aiLayerDefaultHeight.Length];
            // With the current table {0, 40} the loop runs twice and produces {0f, 40f}.
            for (int i = 0; i < lbpLevel.aiLayerDefaultHeight.Length; i++)
            {
                // The int to float conversion is implicit and exact for values of this size.
                afHeightLayers[i] = lbpLevel.aiLayerDefaultHeight[i];
            }
            // The shared height table must be in place before any collider is added below, because
            // those calls run after it and read the current loader state.
            Loader.afCurrentHeightLayers = afHeightLayers;

            
            /*******************************/
            /**** GHOST SHIP BOUNDARIES ****/
            /*******************************/
            // Left: 11280
            // Right: 12560
            LoadCollidersFromFile("Bkg/Zone018_GhostShip/FloorX_TopLeft.col", lxInvisibleWalls,
                new Vector2(11280, 0), 0);
            // Each collider file is given its own origin, 11280 and 12560, as an explicit offset
            // argument.
            LoadCollidersFromFile("Bkg/Zone018_GhostShip/FloorX_BotRight.col", lxInvisibleWalls,
                new Vector2(12560, 0), 0);

            // From here on the square's colliders use raw outdoor coordinates. Each later house
            // section changes this offset before adding its own colliders.
            v2CurrentColliderOffset = Vector2.Zero;


            /* Invisible collision changes*/
            AddAdvancedCollider(new BoxCollider(new Rectangle(658, 344, 52, 38)), Utility.CreateIntMask(2), true, true);
            // Every collider from here to line 142 uses mask 2, and the spawn layer table uses
            // index 1, so these boxes only matter for whatever is on layer 2, the raised ground.
            // The angles are degrees converted to radians, so for example -40 turns that box 40
            // degrees.
            AddAdvancedCollider(new BoxCollider(new Rectangle(703, 377, 138, 58)), Utility.CreateIntMask(2), true, true);
            // This box spans 609..709 by 348..406 and overlaps the first mask 2 box at 658..710 by
            // 344..382. Together they cover one continuous area instead of two separate blocks.
            AddAdvancedCollider(new BoxCollider(new Rectangle(609, 348, 100, 58)), Utility.CreateIntMask(2), true, true);
            // A narrow upright box, 24 wide and 88 tall, covering x 606..630 and y 232..320.
            AddAdvancedCollider(new BoxCollider(new Rectangle(606, 232, 24, 88)), Utility.CreateIntMask(2), true, true);
            // ToRadians(60) gives about 1.047 radians. Before rotation, this 52 by 25 box covers x
            // 609..661 and y 326..351.
            AddAdvancedCollider(new BoxCollider(new Rectangle(609, 326, 52, 25), MathHelper.ToRadians(60)), Utility.CreateIntMask(2), true, true);
            // The only mask 2 box this far west, at x 305..315 and y 117..163. Every other mask 2
            // box here starts at x 606 or beyond.
            AddAdvancedCollider(new BoxCollider(new Rectangle(305, 117, 10, 46)), Utility.CreateIntMask(2), true, true);
            // First of three tilted boxes that chain eastward around y 180..215. They cover
            // 611..814 at -6 degrees, 811..912 at -12 and 899..1095 at 13. Each overlaps the next
            // by a few pixels (814 against 811, 912 against 899), so the run has no gaps.
            AddAdvancedCollider(new BoxCollider(new Rectangle(611, 184, 203, 42), MathHelper.ToRadians(-6)), Utility.CreateIntMask(2), true, true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(811, 180, 101, 27), MathHelper.ToRadians(-12)), Utility.CreateIntMask(2), true, true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(899, 187, 196, 28), MathHelper.ToRadians(13)), Utility.CreateIntMask(2), true, true);
            // The steepest box in the chain, turned -40 degrees. It is 28 wide and 115 tall and
            // reaches from y 207 to 322.
            AddAdvancedCollider(new BoxCollider(new Rectangle(1101, 207, 28, 115), MathHelper.ToRadians(-40)), Utility.CreateIntMask(2), true, true);
            // A ring-shaped sphere shell with radius 15 centred at (1112, 264). The next shells,
            // at line 168 (radius 11) and line 179 (radius 10), are on mask 1 instead.
            AddAdvancedCollider(SphereCollider.CreateShell(new Vector2(1112, 264), 15.0f), Utility.CreateIntMask(2), true, true);
            // Spans x 1018..1137 and y 309..329. Its bottom edge ends 3 above the top of the cave
            // zoning trigger at y 332.
            AddAdvancedCollider(new BoxCollider(new Rectangle(1018, 309, 119, 20)), Utility.CreateIntMask(2), true, true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(906, 377, 73, 47)), Utility.CreateIntMask(2), true, true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(997, 315, 28, 17), MathHelper.ToRadians(-37)), Utility.CreateIntMask(2), true, true);
            // A 74 by 26 box turned -72 degrees. Its neighbours at -37 and 0 degrees fill the
            // space around x 906..1032.
            AddAdvancedCollider(new BoxCollider(new Rectangle(958, 351, 74, 26), MathHelper.ToRadians(-72)), Utility.CreateIntMask(2), true, true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(860, 244, 101, 80)), Utility.CreateIntMask(2), true, true);
            // The largest mask 2 box, 91 by 112, covering x 1126..1217 and y 239..351.
            AddAdvancedCollider(new BoxCollider(new Rectangle(1126, 239, 91, 112)), Utility.CreateIntMask(2), true, true);
            
            // These use mask 1 but pass false for the third flag, unlike the lower-level boundary
            // walls from line 159 onward, which pass true.
            AddAdvancedCollider(new BoxCollider(new Rectangle(839, 378, 71, 10)), Utility.CreateIntMask(1), false, true);
            // Several boxes in this group sit almost exactly where mask 2 boxes do. For example,
            // 656..710 by 346..395 here overlaps 658..710 by 344..382 on mask 2, so each mask has
            // a box at that spot.
            AddAdvancedCollider(new BoxCollider(new Rectangle(623, 244, 25, 68)), Utility.CreateIntMask(1), false, true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(656, 346, 54, 49)), Utility.CreateIntMask(1), false, true);

            // Tilted by 69 and then 78 degrees. Across this false-flag group the angles run from
            // -72 to 78 degrees.
            AddAdvancedCollider(new BoxCollider(new Rectangle(607, 336, 81, 20), MathHelper.ToRadians(69)), Utility.CreateIntMask(1), false, true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(684, 382, 62, 20), MathHelper.ToRadians(78)), Utility.CreateIntMask(1), false, true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(716, 410, 57, 23), MathHelper.ToRadians(4)), Utility.CreateIntMask(1), false, true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(762, 413, 82, 20)), Utility.CreateIntMask(1), false, true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(907, 406, 51, 21)), Utility.CreateIntMask(1), false, true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(950, 402, 26, 20), MathHelper.ToRadians(-16)), Utility.CreateIntMask(1), false, true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(934, 368, 82, 21), MathHelper.ToRadians(-72)), Utility.CreateIntMask(1), false, true);
            // This box and the next two sit side by side from x 988 to 1142, between y 305 and
            // 361, close to the cave entrance.
            AddAdvancedCollider(new BoxCollider(new Rectangle(988, 305, 74, 56)), Utility.CreateIntMask(1), false, true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(1060, 314, 36, 32)), Utility.CreateIntMask(1), false, true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(1090, 329, 52, 31)), Utility.CreateIntMask(1), false, true);
            
            // This box starts at y 800, the bottom of the level bounds, and extends 100 below it.
            // It sits directly under the south exit trigger at 730..793.
            AddAdvancedCollider(new BoxCollider(new Rectangle(700, 800, 117, 100)), Utility.CreateIntMask(1), true, true);

            // From here on, the boxes trace the outer edge of the lower village path down to the
            // south exit.
            AddAdvancedCollider(new BoxCollider(new Rectangle(486, 239, 138, 29), MathHelper.ToRadians(-3)), Utility.CreateIntMask(1), true, true);
            // The only box in this boundary run that passes false as the third flag, like the
            // earlier mask 1 group. Every neighbour in the run passes true.
            AddAdvancedCollider(new BoxCollider(new Rectangle(371, 246, 131, 71)), Utility.CreateIntMask(1), false, true);
            // This box and the next three form a stepped outline. A strip along y 285..296 leads
            // to x 314, which runs down to y 412. From there a strip along y 405..414 runs to x
            // 405, and then one runs down x 363..379 to y 507.
            AddAdvancedCollider(new BoxCollider(new Rectangle(314, 285, 103, 11)), Utility.CreateIntMask(1), true, true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(314, 281, 14, 131)), Utility.CreateIntMask(1), true, true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(310, 405, 95, 9)), Utility.CreateIntMask(1), true, true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(363, 411, 16, 96)), Utility.CreateIntMask(1), true, true);
            // An 18 by 167 strip turned -16 degrees. From here to the south exit most walls are
            // rotated boxes.
            AddAdvancedCollider(new BoxCollider(new Rectangle(386, 492, 18, 167), MathHelper.ToRadians(-16)), Utility.CreateIntMask(1), true, true);
            // A shell of radius 11 at (413, 616). It sits between the strip above, which ends near
            // y 659, and the -53 degree strip that starts at x 451.
            AddAdvancedCollider(SphereCollider.CreateShell(new Vector2(413, 616), 11.0f), Utility.CreateIntMask(1), true, true);
            // A 35 by 154 box turned -53 degrees. It continues the outline from the shell toward
            // the boxes near y 700.
            AddAdvancedCollider(new BoxCollider(new Rectangle(451, 607, 35, 154), MathHelper.ToRadians(-53)), Utility.CreateIntMask(1), true, true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(550, 709, 121, 28), MathHelper.ToRadians(12)), Utility.CreateIntMask(1), true, true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(511, 697, 46, 41)), Utility.CreateIntMask(1), true, true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(660, 711, 72, 16), MathHelper.ToRadians(-15)), Utility.CreateIntMask(1), true, true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(725, 699, 14, 40)), Utility.CreateIntMask(1), true, true);
            // This box (x 708..733) and the box at 783..809 both end at the bottom edge, y 800.
            // The 50-wide gap between them contains the dirt road spawn point (759, 773) and most
            // of the south exit trigger at 730..793.
            AddAdvancedCollider(new BoxCollider(new Rectangle(708, 730, 25, 70)), Utility.CreateIntMask(1), true, true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(783, 773, 26, 27)), Utility.CreateIntMask(1), true, true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(785, 764, 36, 19), MathHelper.ToRadians(-33)), Utility.CreateIntMask(1), true, true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(798, 714, 26, 49), MathHelper.ToRadians(-7)), Utility.CreateIntMask(1), true, true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(805, 694, 106, 28)), Utility.CreateIntMask(1), true, true);
            // A radius 10 shell at (807, 713), next to the upright box at 798..824, y 714..763.
            AddAdvancedCollider(SphereCollider.CreateShell(new Vector2(807, 713), 10.0f), Utility.CreateIntMask(1), true, true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(847, 687, 106, 26), MathHelper.ToRadians(-30)), Utility.CreateIntMask(1), true, true);
            // From here the outline climbs north-east. The angles run from -38 to -39 degrees and
            // then to nearly upright strips on the east side.
            AddAdvancedCollider(new BoxCollider(new Rectangle(937, 661, 94, 24)), Utility.CreateIntMask(1), true, true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(961, 629, 127, 25), MathHelper.ToRadians(-38)), Utility.CreateIntMask(1), true, true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(1040, 570, 80, 27), MathHelper.ToRadians(-39)), Utility.CreateIntMask(1), true, true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(1040, 570, 80, 27), MathHelper.ToRadians(-39)), Utility.CreateIntMask(1), true, true);
            // Two nearly upright strips turned 5 and 11 degrees. They cover y 437..562 and
            // 357..456 along x 1097..1148.
            AddAdvancedCollider(new BoxCollider(new Rectangle(1097, 437, 23, 125), MathHelper.ToRadians(5)), Utility.CreateIntMask(1), true, true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(1114, 357, 34, 99), MathHelper.ToRadians(11)), Utility.CreateIntMask(1), true, true);
            // The last outdoor box, 545..606 by 298..378, with no rotation. Its right edge at 606
            // is where the mass of mask 2 boxes begins.
            AddAdvancedCollider(new BoxCollider(new Rectangle(545, 298, 61, 80)), Utility.CreateIntMask(1), true, true);
            
            /**** 1st AREA: 10000, 0 ****/
            /* Tree in corner */
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Forest_TreeBirch01, new Vector2(435, 485), true, 0, 1));
            /* Trees in top part */
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Forest_TreeBirch02, new Vector2(570, 675), true, 0, 1));
            // Every tree passes true, then 0, then a layer number. The layer is 1 for the lower
            // trees and 2 for the four trees placed later on the raised ground.
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Forest_TreeBirch03, new Vector2(603, 656), true, 0, 1));
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Forest_TreeBirch02, new Vector2(652, 680), true, 0, 1));
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Forest_TreeBirch01, new Vector2(872, 648), true, 0, 1));
            /* Right side trees */
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Forest_TreeBirch01, new Vector2(1070, 486), true, 0, 1));
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Forest_TreeBirch02, new Vector2(1045, 440), true, 0, 1));
            // These trees stand on the raised northeast ground, hence layer 2.
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Forest_TreeBirch03, new Vector2(1086, 287), true, 0, 2));
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Forest_TreeBirch02, new Vector2(946, 215), true, 0, 2));
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Forest_TreeBirch01, new Vector2(893, 208), true, 0, 2));
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Forest_TreeBirch01, new Vector2(854, 222), true, 0, 2));
            
            /* Stones in backwards area */
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Forest_Stone02, new Vector2(602, 696), true));
            // Stones and stumps use the three-argument constructor. Their last two values are
            // therefore whatever defaults it supplies, unlike the trees and village objects that
            // pass 0 and a layer.
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Forest_Stone03, new Vector2(998, 366), true));
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Forest_Stone04, new Vector2(814, 239), true));
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Forest_Stone05, new Vector2(646, 274), true));
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Forest_Stone01, new Vector2(778, 442), true));
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Forest_Stone02, new Vector2(698, 410), true));
            /* Tree stumps */
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Forest_TreeStumpBirch01, new Vector2(690, 591), true));
            // Second stump, 251 to the right of the first and 34 higher (625 against 591).
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Forest_TreeStumpBirch01, new Vector2(941, 625), true));

            /* Village objects: Cave entrance hideout */
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Village_Flowerbed_Horizontal01, new Vector2(466, 364), true, 0, 1));
            // Village objects pass true, 0 and layer 1. None of them in this group is on layer 2.
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Village_Flowerpot01, new Vector2(533, 564), true, 0, 1));
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Village_Flowerpot01, new Vector2(576, 563), true, 0, 1));
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Village_Flowerpot01, new Vector2(882, 573), true, 0, 1));
            // Adding 0 leaves x at 882, as does 806 + 0 below. The two pots at x 882, with y 538
            // and 573, flank the House 3 entrance trigger at x 896..911, y 541..579.
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Village_Flowerpot01, new Vector2(882 + 0, 538), true, 0, 1));
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Village_Logs_FiveStapleBranch, new Vector2(806 + 0, 592), true, 0, 1));
            // The well at (721, 507). The water bucket added a few entries later at (697, 523)
            // sits 24 to its left and 16 lower.
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Village_Well01, new Vector2(721, 507), true, 0, 1));

            // Three fences of two lengths and two colours: four pieces at (699, 677), and eight
            // pieces at (560, 272) and (368, 409).
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Village_FenceHorizontal4PieceLightBrown, new Vector2(699, 677), true, 0, 1));
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Village_FenceHorizontal8PieceLightBrown, new Vector2(560, 272), true, 0, 1));
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Village_FenceHorizontal8PieceDarkBrown, new Vector2(368, 409), true, 0, 1));
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Village_Bucket_Water, new Vector2(697, 523), true, 0, 1));

            /**** BUSH PATCHES ****/
            for (int v = 0; v < 3; ++v)
            {
                // The grid is 3 by 3 with 20 between cells, covering x 452..492 and y 588..628.
                // For example, v = 2 and y = 1 give (452 + 40, 588 + 20) = (492, 608). It adds 9
                // static and 9 dynamic entries, 18 in total.
                for (int y = 0; y < 3; ++y)
                {
                    // The static bush pieces pass only the type, position and true, with no height
                    // or layer argument.
                    lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                        LevelBlueprint.StaticObject._Forest_BushWhacked,
                        new Vector2(452 + 20 * v, 588 + 20 * y), true));

                    // A dynamic bush at exactly the same position as the static piece just added.
                    // Removing either Add leaves the two lists out of step.
                    lxDynamicLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                        LevelBlueprint.StaticObject._Dynamic_Bush,
                        new Vector2(452 + 20 * v, 588 + 20 * y), true));
                }
            }

            // Outside the bush grid, every dynamic object in this outdoor group passes true, 0 and
            // layer 1, except the barrel at (955, 356), which is on layer 2.
            lxDynamicLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Dynamic_Crate, new Vector2(739, 440), true, 0, 1));
            lxDynamicLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Dynamic_Barrel, new Vector2(842, 522), true, 0, 1));
            lxDynamicLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Dynamic_Crate, new Vector2(934, 441), true, 0, 1));
            lxDynamicLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Dynamic_Jar, new Vector2(432, 524), true, 0, 1));
            lxDynamicLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Dynamic_Jar, new Vector2(418, 508), true, 0, 1));
            lxDynamicLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Dynamic_Jar, new Vector2(797, 516), true, 0, 1));
            /* Top right corner */
            lxDynamicLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Dynamic_Barrel, new Vector2(955, 356), true, 0, 2));
            // A barrel at (447, 510), close to the two jars at (432, 524) and (418, 508).
            lxDynamicLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Dynamic_Barrel, new Vector2(447, 510), true, 0, 1));

            /* Fronts of buildings in main area */
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Buildings_VillageBuildingFrontGrass03, new Vector2(727, 286), true, 0, 2));
            // Building fronts line up with the door triggers. (555, 548) is 5 above the House 1
            // trigger at 544..567, y 553..561. The layer 2 front at (727, 286) sits just above the
            // House 4 trigger at 712..740, y 290..301, whose return door is the one passing 2.
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Buildings_VillageBuildingFrontGrass04, new Vector2(555, 548), true, 0, 1));
            // (424, 354) lies on the top edge of the House 2 entrance trigger at x 413..436, y
            // 354..364.
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Buildings_VillageBuildingFront01, new Vector2(424, 354), true, 0, 1));
            // A side building at (962, 584), east of the House 3 entrance trigger at x 896..911.
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Buildings_VillageBuildingSideGrass01, new Vector2(962, 584), true, 0, 1));
            /* Cave wall after the house */
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Buildings_VillageBuildingSideThingy01_Right, new Vector2(487, 342), true, 0, 1));



            /**** 2nd AREA: House 1 ****/
            v2CurrentColliderOffset = new Vector2(10000, 0);
            // Rectangles from here are local to House 1. With the offset at 10000, local x
            // 167..316 corresponds to 10167..10316 on the map. Every House 1 box uses mask 1 and
            // false for the third flag.
            AddAdvancedCollider(new BoxCollider(new Rectangle(167, 59, 149, 79)), Utility.CreateIntMask(1), false, true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(299, 51, 54, 81)), Utility.CreateIntMask(1), false, true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(340, 49, 67, 88)), Utility.CreateIntMask(1), false, true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(422, 54, 56, 88)), Utility.CreateIntMask(1), false, true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(456, 111, 37, 52)), Utility.CreateIntMask(1), false, true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(184, 75, 58, 93)), Utility.CreateIntMask(1), false, true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(194, 154, 39, 25)), Utility.CreateIntMask(1), false, true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(392, 59, 47, 69)), Utility.CreateIntMask(1), false, true);
            // The tall west wall, 61 by 259, at local x 111..172 and y 50..309.
            AddAdvancedCollider(new BoxCollider(new Rectangle(111, 50, 61, 259)), Utility.CreateIntMask(1), false, true);
            // Turned +50 degrees at the south-west corner, where the west wall meets the bottom
            // strip at local 159..289.
            AddAdvancedCollider(new BoxCollider(new Rectangle(122, 259, 85, 38), MathHelper.ToRadians(50)), Utility.CreateIntMask(1), false, true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(159, 271, 130, 34)), Utility.CreateIntMask(1), false, true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(272, 185, 35, 139)), Utility.CreateIntMask(1), false, true);
            // The -54 and +51 degree boxes lean toward each other around local x 248..328, y
            // 260..282.
            AddAdvancedCollider(new BoxCollider(new Rectangle(248, 260, 54, 21), MathHelper.ToRadians(-54)), Utility.CreateIntMask(1), false, true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(283, 261, 45, 21), MathHelper.ToRadians(51)), Utility.CreateIntMask(1), false, true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(290, 271, 44, 50)), Utility.CreateIntMask(1), false, true);
            // The arrival point from the village, local (353, 269), lies above these bottom boxes
            // and above the exit trigger at local y 289..302.
            AddAdvancedCollider(new BoxCollider(new Rectangle(305, 293, 98, 38)), Utility.CreateIntMask(1), false, true);
            // The east wall, 55 by 238, at local x 474..529 and y 60..298. Between it and the west
            // wall the room spans local x 172..474.
            AddAdvancedCollider(new BoxCollider(new Rectangle(474, 60, 55, 238)), Utility.CreateIntMask(1), false, true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(379, 271, 100, 38)), Utility.CreateIntMask(1), false, true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(448, 261, 61, 25), MathHelper.ToRadians(-45)), Utility.CreateIntMask(1), false, true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(418, 195, 32, 58)), Utility.CreateIntMask(1), false, true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(297, 188, 32, 46)), Utility.CreateIntMask(1), false, true);
            // The last House 1 collider. Its furniture follows, written in absolute coordinates.
            AddAdvancedCollider(new BoxCollider(new Rectangle(155, 203, 81, 28)), Utility.CreateIntMask(1), false, true);


            /* Analog clock */
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Effects_Clock01, new Vector2(10320, 126), true, 0, 1));
            /* Old bench */
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Indoors_SitStuff_Bench01, new Vector2(10171, 240), true, 0, 1));
            // Object positions are not shifted by v2CurrentColliderOffset, so they are written
            // with 10000 already added. This jar is at local x 245.
            lxDynamicLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Dynamic_Jar, new Vector2(10245, 263), true, 0, 1));
            lxDynamicLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Dynamic_Jar, new Vector2(10260, 248), true, 0, 1));
            lxDynamicLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Dynamic_Jar, new Vector2(10319, 260), true, 0, 1));
            // A barrel at local (463, 171), inside the east wall, which starts at local x 474.
            lxDynamicLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Dynamic_Barrel, new Vector2(10463, 171), true, 0, 1));
            /* Old table chairs */
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Indoors_SitStuff_WoodenChairRight, new Vector2(10412, 230), true, 0, 1));
            // Two right-facing chairs 23 apart vertically (230 and 207), with a down-facing chair
            // and the Pall nearby around local x 412..457.
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Indoors_SitStuff_WoodenChairRight, new Vector2(10415, 207), true, 0, 1));
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Indoors_SitStuff_WoodenChairDown, new Vector2(10431, 191), true, 0, 1));
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Indoors_SitStuff_Pall, new Vector2(10457, 216), true, 0, 1));
            /* House decoration pieces */
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._UniqueShit_FirstVillage_House01_Innerwall01, new Vector2(10272, 200), true, 0, 1));
            
            /* Dinner table setting */
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Indoors_Bordsdeko_Duk01, new Vector2(10435, 201), true, 10, 1));
            // All three table-setting pieces pass 10 as the fourth argument. The chairs and Pall
            // around the same spot, local x 412..457, pass 0.
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Indoors_Bordsdeko_Dukning01_Left, new Vector2(10444, 202), true, 10, 1));
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Indoors_Bordsdeko_Dukning01_Right, new Vector2(10426, 204), true, 10, 1));
            
           
            /**** 3rd AREA: House 2 ****/
            v2CurrentColliderOffset = new Vector2(11280, 0);

            /* Boxes in the upper right */
            lxDynamicLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Dynamic_Crate, new Vector2(11616, 274), true, 0, 1));
            // House 2 gets no AddAdvancedCollider calls, so no call uses the offset set above. Its
            // collision comes from the file loaded at 11280 earlier. Positions here are absolute,
            // so local x runs 336..460.
            lxDynamicLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Dynamic_Crate, new Vector2(11739, 211), true, 0, 1));
            lxDynamicLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Dynamic_Barrel, new Vector2(11674, 113), true, 0, 1));
            lxDynamicLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Dynamic_Barrel, new Vector2(11625, 100), true, 0, 1));
            lxDynamicLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Dynamic_Jar, new Vector2(11621, 223), true, 0, 1));
            // Two jars at the same x, 11740, stacked 15 apart (236 and 251).
            lxDynamicLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Dynamic_Jar, new Vector2(11740, 236), true, 0, 1));
            lxDynamicLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Dynamic_Jar, new Vector2(11740, 251), true, 0, 1));




            /**** 4th AREA: House 3 ****/
            v2CurrentColliderOffset = new Vector2(12560, 0);

            /* Boxes in the upper left */
            lxDynamicLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Dynamic_Crate, new Vector2(12939, 198), true, 0, 1));
            // House 3 follows the same pattern as House 2: the offset is set, only objects are
            // added, and its colliders come from the file loaded at 12560.
            lxDynamicLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Dynamic_Crate, new Vector2(12953, 213), true, 0, 1));
            lxDynamicLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Dynamic_Crate, new Vector2(12999, 189), true, 0, 1));
            // The one barrel away from the cluster, at (12771, 231). The other crates, barrels and
            // jars stay within x 12939..13025 and y 189..236.
            lxDynamicLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Dynamic_Barrel, new Vector2(12771, 231), true, 0, 1));
            lxDynamicLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Dynamic_Barrel, new Vector2(12977, 206), true, 0, 1));
            lxDynamicLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Dynamic_Barrel, new Vector2(13009, 229), true, 0, 1));
            lxDynamicLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Dynamic_Jar, new Vector2(12998, 215), true, 0, 1));
            lxDynamicLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Dynamic_Jar, new Vector2(12987, 236), true, 0, 1));
            lxDynamicLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Dynamic_Jar, new Vector2(13025, 218), true, 0, 1));
            lxDynamicLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Dynamic_Jar, new Vector2(13019, 201), true, 0, 1));
            // The last House 3 object. The offset is changed next, before House 4 adds its
            // colliders.
            lxDynamicLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Dynamic_Jar, new Vector2(13024, 189), true, 0, 1));




            /**** 5th AREA: House 4 ****/
            v2CurrentColliderOffset = new Vector2(13840, 0);

            /* __COLLIDERS__ */
            AddAdvancedCollider(new BoxCollider(new Rectangle(191, 289, 115, 35)), Utility.CreateIntMask(1), false, true);
            // A 67 by 19 box at local x 295..362, y 311..330. The House 4 exit trigger (local x
            // 305..351, y 302..311) sits directly on its top edge, between the two 35-high strips
            // on either side.
            AddAdvancedCollider(new BoxCollider(new Rectangle(295, 311, 67, 19)), Utility.CreateIntMask(1), false, true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(350, 289, 134, 35)), Utility.CreateIntMask(1), false, true);
            // The side walls are each 33 wide and 311 tall: local 160..193 here and 473..506 next.
            // The room between them spans local x 193..473.
            AddAdvancedCollider(new BoxCollider(new Rectangle(160, 17, 33, 311)), Utility.CreateIntMask(1), false, true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(473, 12, 33, 311)), Utility.CreateIntMask(1), false, true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(187, 137, 62, 61)), Utility.CreateIntMask(1), false, true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(245, 139, 31, 28)), Utility.CreateIntMask(1), false, true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(201, 197, 52, 12)), Utility.CreateIntMask(1), false, true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(315, 143, 29, 16)), Utility.CreateIntMask(1), false, true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(340, 144, 148, 28)), Utility.CreateIntMask(1), false, true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(454, 163, 29, 30)), Utility.CreateIntMask(1), false, true);
            // Two identical 13 by 66 posts at local x 271 and 307, both covering y 119..185 and 36
            // apart.
            AddAdvancedCollider(new BoxCollider(new Rectangle(271, 119, 13, 66)), Utility.CreateIntMask(1), false, true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(307, 119, 13, 66)), Utility.CreateIntMask(1), false, true);
            // The top of the room is built from overlapping blocks: local 183..326 and 351..477,
            // with 319..361 filling the seam between them.
            AddAdvancedCollider(new BoxCollider(new Rectangle(183, 9, 143, 76)), Utility.CreateIntMask(1), false, true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(227, 78, 82, 17)), Utility.CreateIntMask(1), false, true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(351, 21, 126, 64)), Utility.CreateIntMask(1), false, true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(372, 80, 43, 15)), Utility.CreateIntMask(1), false, true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(427, 81, 51, 16)), Utility.CreateIntMask(1), false, true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(452, 91, 30, 29)), Utility.CreateIntMask(1), false, true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(319, 18, 42, 52)), Utility.CreateIntMask(1), false, true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(184, 116, 98, 17)), Utility.CreateIntMask(1), false, true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(307, 115, 170, 19)), Utility.CreateIntMask(1), false, true);
            // A 32 by 57 box at local 410..442, y 213..270. It covers the same spot as the table
            // setting and chairs added below at absolute 14243..14283 (local 403..443).
            AddAdvancedCollider(new BoxCollider(new Rectangle(410, 213, 32, 57)), Utility.CreateIntMask(1), false, true);
            // Opposite tilts, +27 and -34 degrees, on two 52 by 19 boxes at the bottom corners
            // beside the side walls.
            AddAdvancedCollider(new BoxCollider(new Rectangle(169, 280, 52, 19), MathHelper.ToRadians(27)), Utility.CreateIntMask(1), false, true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(437, 285, 52, 19), MathHelper.ToRadians(-34)), Utility.CreateIntMask(1), false, true);


            /* Analog clock */
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Effects_Clock01, new Vector2(14241, 163), true, 0, 1));
            /* Round new table */
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Indoors_TDD_Table_Round02, new Vector2(14091, 243), true, 0, 1));
            // The map sits 2 left of the round table at (14091, 243) and 1 below it, with a fourth
            // argument of 5 where the table passes 0.
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Indoors_Bordsdeko_Map01, new Vector2(14089, 244), true, 5, 1));
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Indoors_Misc_ScrollPile01, new Vector2(14097, 266), true, 0, 1));
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Indoors_SitStuff_Pall, new Vector2(14068, 256), true, 0, 1));
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Indoors_SitStuff_Pall, new Vector2(14111, 249), true, 0, 1));
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Indoors_Bordsdeko_Dukning01_Right, new Vector2(14257, 245), true, 10, 1));
            // The cloth pieces pair up by row. Those at y 220..221 pass 15, those at y 243..245
            // pass 10, the centre cloth at (14266, 230) passes 5, and the flower one pixel above
            // it passes 30.
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Indoors_Bordsdeko_Dukning01_Right, new Vector2(14256, 221), true, 15, 1));
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Indoors_Bordsdeko_Dukning01_Left, new Vector2(14275, 220), true, 15, 1));
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Indoors_Bordsdeko_Dukning01_Left, new Vector2(14276, 243), true, 10, 1));
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Indoors_Bordsdeko_Duk01, new Vector2(14266, 230), true, 5, 1));
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Indoors_Bordsdeko_Flower02, new Vector2(14266, 229), true, 30, 1));
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Indoors_SitStuff_WoodenChairRight, new Vector2(14243, 251), true, 0, 1));
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Indoors_SitStuff_WoodenChairDown, new Vector2(14265, 206), true, 0, 1));
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Indoors_SitStuff_Bench01, new Vector2(14283, 232), true, 0, 1));
            // Placed at local (190, 123), just inside the west wall, which ends at local x 193.
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._UniqueShit_FirstVillage_House03_Skituppe, new Vector2(14030, 123), true, 0, 1));
            // 093 is an ordinary decimal integer literal in C#, equal to 93.
            lxDynamicLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Dynamic_Crate, new Vector2(14049, 093), true, 0, 1));

            // Two jars at the same x, 14042, 19 apart (245 and 264).
            lxDynamicLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Dynamic_Jar, new Vector2(14042, 245), true, 0, 1));
            lxDynamicLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(
                LevelBlueprint.StaticObject._Dynamic_Jar, new Vector2(14042, 264), true, 0, 1));


            


            /**** 6th AREA: House 5 ****/
            v2CurrentColliderOffset = new Vector2(15120, 0);

            /* __COLLIDERS__ */
            AddAdvancedCollider(new BoxCollider(new Rectangle(186, 262, 73, 30)), Utility.CreateIntMask(1), false, true);
            // Bottom edge of House 5. Boxes at local 186..259 and 301..412 cover y 262..292, and a
            // lower 75 by 20 box at 248..323, y 284..304, lies between them. The exit trigger at
            // local 256..303, y 276..285 falls in that middle section.
            AddAdvancedCollider(new BoxCollider(new Rectangle(301, 262, 111, 30)), Utility.CreateIntMask(1), false, true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(248, 284, 75, 20)), Utility.CreateIntMask(1), false, true);
            // Mirrored side walls, each 31 by 187 from local y 103 to 290: x 162..193 here and
            // 384..415 next.
            AddAdvancedCollider(new BoxCollider(new Rectangle(162, 103, 31, 187)), Utility.CreateIntMask(1), false, true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(384, 103, 31, 187)), Utility.CreateIntMask(1), false, true);
            // The widest House 5 box, 261 by 89, covering local 142..403 and y 84..173. It extends
            // past both side walls.
            AddAdvancedCollider(new BoxCollider(new Rectangle(142, 84, 261, 89)), Utility.CreateIntMask(1), false, true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(332, 162, 59, 25)), Utility.CreateIntMask(1), false, true);
            // Covers local 369..391, y 222..240. The carpet box added at the end (local 345..370,
            // y 224..235) touches it at x 369..370.
            AddAdvancedCollider(new BoxCollider(new Rectangle(369, 222, 22, 18)), Utility.CreateIntMask(1), false, true);
            // Covers local 198..248, y 230..251, which lies within the toy inspect square (local
            // 190..254, y 222..260) added below.
            AddAdvancedCollider(new BoxCollider(new Rectangle(198, 230, 50, 21)), Utility.CreateIntMask(1), false, true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(190, 167, 53, 26)), Utility.CreateIntMask(1), false, true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(209, 188, 19, 18)), Utility.CreateIntMask(1), false, true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(242, 170, 74, 18)), Utility.CreateIntMask(1), false, true);
            // The last collider before the inspect square. The bed and carpet colliders after it
            // still use the House 5 offset, because nothing changes the offset in between.
            AddAdvancedCollider(new BoxCollider(new Rectangle(261, 185, 38, 32)), Utility.CreateIntMask(1), false, true);


            // The inspect square does not go through the collider offset, so its rectangle is
            // absolute: 15310 is 15120 + 190, inside House 5.
            lbpLevel.lxDescriptionSquares.Add(new SoG.DescriptionSquare("Inspect_ToysInBoyroom",
                new SoG.BoxCollider(new Rectangle(15310, 222, 64, 38))));

            /* Advanced collider - left bed*/
            AddAdvancedCollider(new BoxCollider(new Rectangle(168, 252, 50, 20), MathHelper.ToRadians(32)), Utility.CreateIntMask(1), false, true);
            /* Advanced collider - right bed*/
            AddAdvancedCollider(new BoxCollider(new Rectangle(357, 254, 50, 20), MathHelper.ToRadians(-32)), Utility.CreateIntMask(1), false, true);
            /* Advanced collider - Carpet */
            AddAdvancedCollider(new BoxCollider(new Rectangle(345, 224, 25, 11)), Utility.CreateIntMask(1), false, true);



            // The object lists are attached only at the end, so every Add above must happen before
            // this point or it would be missing from the blueprint.
            lbpLevel.lxStaticLevelObjects = lxStaticLevelObjects;
            lbpLevel.lxDynamicLevelObjects = lxDynamicLevelObjects;
            // Puts the shared offset back to zero so the next zone loader starts in plain world
            // coordinates. Line 16 does the same on entry.
            v2CurrentColliderOffset = Vector2.Zero;
            // Returns the filled blueprint. afCurrentHeightLayers and lxCurrentSC still refer to
            // this zone's array and wall list after the return.
            return lbpLevel;
        }
    }
}
