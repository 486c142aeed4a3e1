/*
 * Builds and returns the blueprint for the eastern field zone. The single static method starts by
 * clearing or replacing the loader's shared static state: the height layers, the collider offset
 * and the current collider list. It then fills a new LevelBlueprint with zone metadata, bounds,
 * partitions, phasing and zoning fields, spawn points, collider files and two object lists, one
 * static and one dynamic, and returns it. A second area, drawn at x 3000 outside the main
 * 1766-wide bounds, holds the guard house, and a pair of phasing fields links it to the main
 * field. Static fields are set before the helpers run, so collider loading and bush placement
 * happen while Loader.lxCurrentSC points at this zone's list.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SoG;

namespace LevelLoading
{
    public partial class Loader
    {
        #region Eastern Region

        #region ZONE --- Eastern Field

        /// <summary>
        /// Each call builds a new blueprint and new lists, and no caching is shown here. The static
        /// fields it overwrites mean it should not be interleaved with another zone's loader.
        /// </summary>
        public static SoG.LevelBlueprint GetZone_EvergrindFields_East()
        {
            // Clearing the height layers first means nothing left over from a previous zone is
            // visible until the new array is published further down. The collider offset is zeroed
            // because the collider files below pass their own offsets.
            Loader.afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;
            SoG.LevelBlueprint leveltBP = new SoG.LevelBlueprint();
            List<SoG.LevelBlueprint.LevelObjectBlueprint> lxCurrentLevelObjectsBP = new List<SoG.LevelBlueprint.LevelObjectBlueprint>();
            List<SoG.LevelBlueprint.LevelObjectBlueprint> lxCurrentDynamicLevelObjectsBP = new List<SoG.LevelBlueprint.LevelObjectBlueprint>();
            // This list is published through Loader.lxCurrentSC and later assigned to
            // lxInvisibleWalls. All three refer to the same object, so colliders added to it later
            // also appear in the blueprint without any copy.
            List<SoG.Collider> lxCurrentSC = new List<Collider>();
            Loader.lxCurrentSC = lxCurrentSC;
            //ZONE INFO START---------------------------------------------------------------------------------
            leveltBP.enZone = SoG.Level.ZoneEnum.EvergrindFields_East;
            leveltBP.sDialogueFiles = "EvergrindFields";
            leveltBP.enRegion = SoG.Level.WorldRegion.EverelmeVost;
            leveltBP.sMenuBackground = "bg01_mountainvillage";

            leveltBP.sDefaultMusic = "EvergrindFields";

            leveltBP.sZoneName = "Bkg/Zone007_EasternFields/zonetitle_evergrindfieldseast";
            leveltBP.sZoneNameTranslationHandle = "zt_egfe";

            // Sprites are placed at absolute positions. The second one sits at x 3000, far beyond
            // the main bounds, and the guard house partition, phasing target and collider file
            // below all use that same 3000 offset.
            leveltBP.lxBackgroundSprites = new List<SoG.LevelBlueprint.BackgroundSpriteBP>();
            leveltBP.lxBackgroundSprites.Add(new SoG.LevelBlueprint.BackgroundSpriteBP("Bkg/Zone007_EasternFields/Evergrind_east01", new Vector2(0f, 0f)));
            leveltBP.lxBackgroundSprites.Add(new SoG.LevelBlueprint.BackgroundSpriteBP("Bkg/Zone007_EasternFields/GuardHouse", new Vector2(3000f, 0f)));

            // The list is assigned while still empty. This works only because later calls add to
            // this same reference instead of replacing it.
            leveltBP.lxInvisibleWalls = lxCurrentSC;
            // The width is kept in a variable because the east zoning field and the east spawn
            // point are derived from it. With 1766, the east trigger starts at 1766 - 7 = 1759 and
            // the spawn sits at 1766 - 16 = 1750, so changing the width moves both.
            int iEverelmeVost__Width = 1766;
            leveltBP.recLevelBounds = new Rectangle(0, 0, iEverelmeVost__Width, 781);

            // The first partition reuses the main bounds (0, 0, 1766, 781). The second covers the
            // guard house area, 640 by 360 starting at (3000, 0). Both pass false and Normal
            // reverb.
            leveltBP.lxLevelPartitions.Add(new SoG.Level.LevelPartition(leveltBP.recLevelBounds, false, SoG.Level.LevelPartition.ReverbSetting.Normal));
            leveltBP.lxLevelPartitions.Add(new SoG.Level.LevelPartition(new Rectangle(3000, 0, 640, 360), false, SoG.Level.LevelPartition.ReverbSetting.Normal));

            #region PhasingFields

            // Field to guard house: the trigger rectangle is (1084, 578, 32, 7), since 1116 - 32 =
            // 1084, and the target is (3000 + 321, 218 + 40) = (3321, 258). That target lies just
            // above the return field's rectangle, which spans y 260 to 266, so arrival is outside
            // that trigger.
            leveltBP.lxPhasingFields.Add(new SoG.Level.PhasingField(
                new Rectangle(1116 - 32, 578, 32, 7), new Vector2(3000f, 0f) + new Vector2(321f, 218f + 40), 1));
            // Guard house back to the field: the trigger is (3297, 260, 48, 6) and the target is
            // (1099, 600 - 11) = (1099, 589). That target lies just below the first field's
            // rectangle, which spans y 578 to 585. The last argument is 2 here and 1 on the other
            // field.
            leveltBP.lxPhasingFields.Add(new SoG.Level.PhasingField(
                new Rectangle(3297, 220 + 40, 48, 6), new Vector2(1099f, 600f-11), 2));

            #endregion
            #region ZoningFields
            
            // Each of the first three zoning fields takes a trigger rectangle, a second rectangle,
            // a target zone and an int. This one sits along the top edge: the trigger covers x
            // 1102 to 1322, y 0 to 10, and the second rectangle covers x 1100 to 1320, y 0 to 21.
            leveltBP.lxZoningFields.Add(new SoG.Level.ZoningField(new Rectangle(1102, 0, 220, 10), new Rectangle(1100, 0, 220, 21), SoG.Level.ZoneEnum.FirstPillarMountainBot, 1));
            // East edge: the trigger covers x 1759 to 1766, and the second rectangle starts at
            // 1766 - 14 = 1752 with width 14, so both end exactly at the level's right bound.
            leveltBP.lxZoningFields.Add(new SoG.Level.ZoningField(new Rectangle(iEverelmeVost__Width - 7, 236, 7, 138), new Rectangle(iEverelmeVost__Width - 7 - 7, 236, 14, 138), SoG.Level.ZoneEnum.MountBloom_OutsideLeft, 0));
            // West edge: both rectangles start at x 0 and share y 277 to 381. The second is 15
            // wide against the trigger's 7.
            leveltBP.lxZoningFields.Add(new SoG.Level.ZoningField(new Rectangle(0, 277, 7, 104), new Rectangle(0, 277, 15, 104), SoG.Level.ZoneEnum.EvergrindCity_Main, 0));
            // This one uses the constructor that takes a single rectangle. Its y is 536 + 240 =
            // 776 and it is 9 high, so it spans y 776 to 785 and reaches 4 past the 781 bound.
            leveltBP.lxZoningFields.Add(new Level.ZoningField(new Rectangle(1054, 536 + 240, 91, 9), SoG.Level.ZoneEnum.HalloweenForest_WailingWoods, 1));

#endregion
            #region SpawnPoints

            // There are four spawn points in index order: top (1220, 30), east (1750, 300), west
            // (41, 313) and bottom (1102, 760), since 760 - 240 + 240 = 760. aiSpawnColliderLayer
            // below has one entry per point, so reordering one array without the other changes
            // which entry applies to which point.
            leveltBP.av2SpawnPoint = new Vector2[] { 
                new Vector2(1220f, 30),
                new Vector2(iEverelmeVost__Width -16, 300),
                new Vector2(41, 313f), 
                new Vector2(1102f, 760 - 240+240) };
            // There are three default layer heights. The loop below turns them into a float array
            // of the same length and order, here {0f, 1000f, 205f}.
            leveltBP.aiLayerDefaultHeight = new int[] { 0, 1000, 205 };
            float[] afCurrentHeightLayers = new float[leveltBP.aiLayerDefaultHeight.Length];
            // foreach gives no index, so NewIndex tracks the write position. It ends equal to the
            // array length, and each int converts to float implicitly.
            int NewIndex = 0;
            foreach (int i in leveltBP.aiLayerDefaultHeight)
            {
                afCurrentHeightLayers[NewIndex] = i;
                NewIndex++;
            }
            // The array is published only after it is filled, so the static field goes from null
            // straight to the complete array.
            Loader.afCurrentHeightLayers = afCurrentHeightLayers;
            // The explicit size 4 must equal the initializer count or the code will not compile.
            // Adding a spawn point therefore means editing both this size and the list. Only the
            // fourth, bottom spawn uses 2.
            leveltBP.aiSpawnColliderLayer = new int[4] { 1, 1, 1, 2 };

            #endregion
            #region ColliderFiles
            // Every call's result overwrites this variable, so only the last load's value would
            // remain in it.
            bool bCollidersLoaded;

            // The first two collider files load at a zero offset into the shared list, with 0 as
            // the last argument.
            bCollidersLoaded = LoadCollidersFromFile("Bkg/Zone007_EasternFields/Evergrind_east01.col", lxCurrentSC, Vector2.Zero, 0);
            

            bCollidersLoaded = LoadCollidersFromFile("Bkg/Zone007_EasternFields/eastfields_bot.col", lxCurrentSC, Vector2.Zero, 0);
            // The guard house colliders are shifted by (3000, 0), the same offset as its
            // background sprite and partition. That keeps its walls aligned with the art.
            bCollidersLoaded = LoadCollidersFromFile("Bkg/Zone007_EasternFields/eastfields_guardhouse.col", lxCurrentSC, new Vector2(3000f, 0f), 0);

#endregion
            #region Elmevo Files
            // The sprite file path is the key and its draw offset is the value, here zero.
            leveltBP.dsv2ElmevoSpriteFiles["Bkg/Zone007_EasternFields/eastfields.gsf"] = Vector2.Zero;

            #endregion
            #region LevelObjectBlueprints

            #region ImportantstaticLevelObjects

            // The tree object is placed at the origin and is the only one in this zone given 900f
            // for the fourth argument. All other objects pass 0.
            lxCurrentLevelObjectsBP.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._UniqueShit_Evergrind_Trees, new Vector2(0f, 0f), true, 900f, 1));
            // The top and bottom pieces share x 66. Their y values are 36 + 240 = 276 and 144 +
            // 240 = 384.
            lxCurrentLevelObjectsBP.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._UniqueShit_EverelmeVost_MurTop, new Vector2(66f, 36 + 240f), true, 0, 1));
            lxCurrentLevelObjectsBP.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._UniqueShit_EverelmeVost_MurBot, new Vector2(66, 144 + 240f), true, 0, 1));

            #endregion
            #region decoration

            #region trees big

            // Every decoration below uses the same pattern: object type, position, true, 0 and 1.
            // Only the type and position vary between entries.
            lxCurrentLevelObjectsBP.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Forest_Tree01, new Vector2(257, 171), true, 0, 1));
            lxCurrentLevelObjectsBP.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Forest_Tree05, new Vector2(309, 217), true, 0, 1));

            lxCurrentLevelObjectsBP.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Forest_Tree04, new Vector2(699, 150), true, 0, 1));

            lxCurrentLevelObjectsBP.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Forest_Tree04, new Vector2(998, 167), true, 0, 1));
            lxCurrentLevelObjectsBP.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Forest_Tree05, new Vector2(1037, 198), true, 0, 1));

            lxCurrentLevelObjectsBP.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Forest_Tree03, new Vector2(1063, 154), true, 0, 1));

            lxCurrentLevelObjectsBP.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Forest_Tree02, new Vector2(1298, 226), true, 0, 1));
            lxCurrentLevelObjectsBP.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Forest_Tree04, new Vector2(1339, 249), true, 0, 1));

            lxCurrentLevelObjectsBP.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Forest_Tree01, new Vector2(1466, 250), true, 0, 1));

            
            lxCurrentLevelObjectsBP.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Forest_Tree05, new Vector2(1702, 247), true, 0, 1));

            lxCurrentLevelObjectsBP.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Forest_Tree02, new Vector2(1389, 477), true, 0, 1));
            lxCurrentLevelObjectsBP.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Forest_Tree03, new Vector2(1350, 520), true, 0, 1));

            #endregion
            #region bushes big
            // The bush positions are spread across the field from x 102 on the west side to x 1616
            // near the east edge.
            lxCurrentLevelObjectsBP.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Forest_BigBush03, new Vector2(102, 161), true, 0, 1));

            lxCurrentLevelObjectsBP.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Forest_BigBush01, new Vector2(235, 241), true, 0, 1));

            lxCurrentLevelObjectsBP.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Forest_BigBush02, new Vector2(618, 207), true, 0, 1));


            lxCurrentLevelObjectsBP.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Forest_BigBush03, new Vector2(935, 218), true, 0, 1));

            lxCurrentLevelObjectsBP.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Forest_BigBush01, new Vector2(1616, 260), true, 0, 1));
            lxCurrentLevelObjectsBP.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Forest_BigBush03, new Vector2(1616, 391), true, 0, 1));

            #endregion
            #region bushes medium

            lxCurrentLevelObjectsBP.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Forest_BiggerBush01, new Vector2(640, 197), true, 0, 1));
            lxCurrentLevelObjectsBP.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Forest_BiggerBush02, new Vector2(562, 413), true, 0, 1));

            lxCurrentLevelObjectsBP.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Forest_BiggerBush01, new Vector2(1101, 415), true, 0, 1));
            lxCurrentLevelObjectsBP.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Forest_BiggerBush03, new Vector2(1588, 372), true, 0, 1));
            lxCurrentLevelObjectsBP.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Forest_BiggerBush02, new Vector2(1408, 257), true, 0, 1));
            lxCurrentLevelObjectsBP.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Forest_BiggerBush01, new Vector2(1593, 240), true, 0, 1));
            lxCurrentLevelObjectsBP.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Forest_BiggerBush01, new Vector2(1620, 193), true, 0, 1));
            lxCurrentLevelObjectsBP.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Forest_BigBush03, new Vector2(1605, 171), true, 0, 1));


            #endregion
            #region signs

            lxCurrentLevelObjectsBP.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Forest_DoubleSign, new Vector2(1109, 257), true, 0, 1));

            #endregion
            #region stumps

            // The four stumps appear in the list in a different order than their x positions.
            // Their list order is the order they are added.
            lxCurrentLevelObjectsBP.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Forest_TreeStump01, new Vector2(983, 451), true, 0, 1));
            lxCurrentLevelObjectsBP.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Forest_TreeStump01, new Vector2(1019, 560), true, 0, 1));
            lxCurrentLevelObjectsBP.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Forest_TreeStump01, new Vector2(1408, 561), true, 0, 1));
            lxCurrentLevelObjectsBP.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Forest_TreeStump01, new Vector2(321, 374), true, 0, 1));
            #endregion

            #region WaterSparkles

            // The first sparkle group uses three sprite variants with six, four and four
            // instances, spread over x 563 to 1014 and y 7 to 100.
            lxCurrentLevelObjectsBP.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles01, new Vector2(621, 100), true, 0, 1));
            lxCurrentLevelObjectsBP.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles01, new Vector2(563, 49), true, 0, 1));
            lxCurrentLevelObjectsBP.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles01, new Vector2(1014, 23), true, 0, 1));
            lxCurrentLevelObjectsBP.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles01, new Vector2(957, 88), true, 0, 1));
            lxCurrentLevelObjectsBP.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles01, new Vector2(838, 7), true, 0, 1));
            lxCurrentLevelObjectsBP.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles01, new Vector2(743, 60), true, 0, 1));

            lxCurrentLevelObjectsBP.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles02, new Vector2(974, 57), true, 0, 1));
            lxCurrentLevelObjectsBP.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles02, new Vector2(896, 83), true, 0, 1));
            lxCurrentLevelObjectsBP.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles02, new Vector2(637, 39), true, 0, 1));
            lxCurrentLevelObjectsBP.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles02, new Vector2(790, 40), true, 0, 1));

            lxCurrentLevelObjectsBP.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles03, new Vector2(713, 13), true, 0, 1));
            lxCurrentLevelObjectsBP.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles03, new Vector2(911, 23), true, 0, 1));
            lxCurrentLevelObjectsBP.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles03, new Vector2(654, 73), true, 0, 1));
            lxCurrentLevelObjectsBP.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles03, new Vector2(844, 64), true, 0, 1));

            
            
            


            // This group repeats the previous layout shifted 540 to the left with the same y
            // values. For example, (621, 100) becomes (81, 100) and (1014, 23) becomes (474, 23).
            // Each of the fourteen entries follows the same shift.
            lxCurrentLevelObjectsBP.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles01, new Vector2(81, 100), true, 0, 1));
            lxCurrentLevelObjectsBP.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles01, new Vector2(23, 49), true, 0, 1));
            lxCurrentLevelObjectsBP.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles01, new Vector2(474, 23), true, 0, 1));
            lxCurrentLevelObjectsBP.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles01, new Vector2(417, 88), true, 0, 1));
            lxCurrentLevelObjectsBP.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles01, new Vector2(298, 7), true, 0, 1));
            lxCurrentLevelObjectsBP.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles01, new Vector2(203, 60), true, 0, 1));

            lxCurrentLevelObjectsBP.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles02, new Vector2(434, 57), true, 0, 1));
            lxCurrentLevelObjectsBP.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles02, new Vector2(356, 83), true, 0, 1));
            lxCurrentLevelObjectsBP.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles02, new Vector2(97, 39), true, 0, 1));
            lxCurrentLevelObjectsBP.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles02, new Vector2(250, 40), true, 0, 1));

            lxCurrentLevelObjectsBP.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles03, new Vector2(173, 13), true, 0, 1));
            lxCurrentLevelObjectsBP.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles03, new Vector2(371, 23), true, 0, 1));
            lxCurrentLevelObjectsBP.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles03, new Vector2(114, 73), true, 0, 1));
            lxCurrentLevelObjectsBP.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles03, new Vector2(304, 64), true, 0, 1));





            // This smaller group of six, two of each variant, covers x 1471 to 1571 and y 64 to
            // 130.
            lxCurrentLevelObjectsBP.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles01, new Vector2(1527, 102), true, 0, 1));
            lxCurrentLevelObjectsBP.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles01, new Vector2(1571, 67), true, 0, 1));

            lxCurrentLevelObjectsBP.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles02, new Vector2(1571, 130), true, 0, 1));
            lxCurrentLevelObjectsBP.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles02, new Vector2(1480, 83), true, 0, 1));

            lxCurrentLevelObjectsBP.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles03, new Vector2(1525, 64), true, 0, 1));
            lxCurrentLevelObjectsBP.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles03, new Vector2(1471, 115), true, 0, 1));


            #endregion
            #region water surface details

            // These rock details pass 0f instead of 0, which is the same value. Small and large
            // rocks cluster around x 770 to 1058 and y 100 to 123.
            lxCurrentLevelObjectsBP.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetailRockSmall, new Vector2(770, 123), true, 0f, 1));
            lxCurrentLevelObjectsBP.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetailRockSmall, new Vector2(871, 117), true, 0f, 1));
            lxCurrentLevelObjectsBP.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetailRockSmall, new Vector2(1039, 120), true, 0f, 1));
            lxCurrentLevelObjectsBP.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetailRockSmall, new Vector2(1052, 103), true, 0f, 1));

            lxCurrentLevelObjectsBP.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetailRock, new Vector2(1058, 109), true, 0f, 1));
            lxCurrentLevelObjectsBP.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetailRock, new Vector2(862, 100), true, 0f, 1));
            lxCurrentLevelObjectsBP.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Effects_WaterDetailRock, new Vector2(849, 117), true, 0f, 1));
            
            #endregion

            #region dynamicObjects

            // Crates and barrels go into the dynamic list, not the static one, so the blueprint
            // stores them under lxDynamicLevelObjects.
            lxCurrentDynamicLevelObjectsBP.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Dynamic_Crate, new Vector2(942, 198), true, 0, 1));
            lxCurrentDynamicLevelObjectsBP.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Dynamic_Crate, new Vector2(760, 141), true, 0, 1));
            lxCurrentDynamicLevelObjectsBP.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Dynamic_Barrel, new Vector2(1007, 189), true, 0, 1));
            lxCurrentDynamicLevelObjectsBP.Add(new SoG.LevelBlueprint.LevelObjectBlueprint(SoG.LevelBlueprint.StaticObject._Dynamic_Barrel, new Vector2(911, 149), true, 0, 1));


            
            #endregion

            // Both lists are passed, so this helper can add to either. The first two calls differ
            // only in their start y, 197 and 372, and the third starts at (441, 188) with 4 and 3
            // in place of 2 and 4.
            AddBushRows(new Vector2(156, 197), 22, 2, 4, 1, lxCurrentLevelObjectsBP, lxCurrentDynamicLevelObjectsBP);
            AddBushRows(new Vector2(156, 372), 22, 2, 4, 1, lxCurrentLevelObjectsBP, lxCurrentDynamicLevelObjectsBP);

            AddBushRows(new Vector2(441, 0+188), 22, 4, 3, 1, lxCurrentLevelObjectsBP, lxCurrentDynamicLevelObjectsBP);

            // After the leading 1 and the two lists come sixteen positions. The first ten form a
            // western cluster at x 27 to 128, with y values including 372 + 23 + 9 = 404. The last
            // six ring a spot around (663 to 713, 382 to 432), where 382 + 13 + 13 + 24 = 432.
            AddLotsOfBushes(1, lxCurrentLevelObjectsBP, lxCurrentDynamicLevelObjectsBP,
            new Vector2(128, 372),
            new Vector2(102, 372),
            new Vector2(88, 372 + 23),
            new Vector2(55, 372 + 23 + 9),
            new Vector2(29, 372 + 32),
            new Vector2(128, 263),
            new Vector2(102, 263),
            new Vector2(82, 247),
            new Vector2(56, 241),
            new Vector2(27, 241),

            new Vector2(687, 382),
            new Vector2(663, 382 + 13),
            new Vector2(713, 382 + 13),
            new Vector2(713, 382 + 13 + 24),
            new Vector2(687, 382 + 13 + 13 + 24),
            new Vector2(663, 382 + 13 + 24)
            );

            #endregion
            #endregion

            // The blueprint takes the same list objects filled above. All additions happen before
            // this point, so both lists are complete when assigned.
            leveltBP.lxStaticLevelObjects = lxCurrentLevelObjectsBP;
            leveltBP.lxDynamicLevelObjects = lxCurrentDynamicLevelObjectsBP;


            // The returned blueprint still shares its invisible wall list with Loader.lxCurrentSC
            // until another loader replaces that static field.
            return leveltBP;
        }

        

        #endregion

        #endregion
    }
}
