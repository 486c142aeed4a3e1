/*
 * Builds the blueprint for the central city zone in one static method that fills a new
 * LevelBlueprint with background sprites, partitions, zone exits, door pairs, spawn points, height
 * layers, colliders and props, then returns it. Session flags are read at several points and
 * change the main map art, one door pair, one collider file and one set of cafe props. The method
 * shares state with the other zone loaders through Loader's static fields: lxCurrentSC receives
 * hand-placed colliders, afCurrentHeightLayers holds the layer heights the collider helpers read,
 * and v2CurrentColliderOffset shifts hand-placed colliders. Those statics are reset and reassigned
 * before any collider is added, so the order of the sections matters. The outdoor map sits at the
 * origin and each interior sits at its own X offset in whole thousands, so a room's sprite,
 * partition, collider file, door targets and props must all be built from the same base.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using SoG;

namespace LevelLoading
{
    public partial class Loader
    {
        /// <summary>
        /// Builds the central city zone blueprint. The outdoor map is at the origin, and each
        /// interior room is placed far away on the X axis, one per multiple of 1000 from 10000
        /// upward, so indoor and outdoor geometry never overlap. The colliders, partitions, phasing
        /// targets and props of a room must all use that room's base offset.
        /// </summary>
        public static LevelBlueprint GetZone_EvergrindCity_Main()
        {
            //Reset static variables.
            Loader.afCurrentHeightLayers = null;
            // These statics are shared by every zone loader and are set again further down.
            // Clearing them first keeps values left by the previously loaded zone from leaking
            // into this one.
            Loader.v2CurrentColliderOffset = Vector2.Zero;

            // The blueprint starts empty. The partition, zoning and phasing lists and the two
            // Elmevo dictionaries are filled with Add or an indexer without being assigned here,
            // so they must already exist once the constructor returns; lxBackgroundSprites, by
            // contrast, is replaced with a new list further down.
            LevelBlueprint xLoadedLvlMap = new LevelBlueprint();

            // Props placed once and never moved go here. This includes the props that the bush
            // helpers add, since they receive this list.
            List<LevelBlueprint.LevelObjectBlueprint> xStaticObjectsList = new List<LevelBlueprint.LevelObjectBlueprint>();
            // Barrels, crates and jars go here, both in the rooms and outdoors. The bush helpers
            // also receive this list and may add into it.
            List<LevelBlueprint.LevelObjectBlueprint> xDynamicObjectsList = new List<LevelBlueprint.LevelObjectBlueprint>();

            // This single list holds every collider in the zone. AddAdvancedCollider reaches it
            // through Loader.lxCurrentSC, and LoadCollidersFromFile gets it passed directly, so
            // the hand-placed and file-loaded walls end up side by side in the same list.
            List<Collider> xColliderList = new List<Collider>();
            // The collider helpers add into Loader.lxCurrentSC, so this must point at the list
            // before any AddAdvancedCollider call. The same list becomes the invisible walls, so
            // every collider added later ends up in the blueprint.
            Loader.lxCurrentSC = xColliderList;

            // Exits in other zones name their target by this enum value, just as the ZoningField
            // calls below name their targets, so this value must match what those exits pass.
            xLoadedLvlMap.enZone = Level.ZoneEnum.EvergrindCity_Main;
            xLoadedLvlMap.sDialogueFiles = "EvergrindCity";//Begins simply with the level's name.

            // The region groups zones. The desert loaders pass Level.WorldRegion.Desert for
            // several separate zones, so one region can cover more than one blueprint.
            xLoadedLvlMap.enRegion = Level.WorldRegion.EvergrindCity;
            // This is only a key string. The desert loaders share "bg13_desert" in the same way,
            // so several zones can point at one menu background.
            xLoadedLvlMap.sMenuBackground = "bg04_evergrind";

            // An empty string here sets no default music for the zone.
            xLoadedLvlMap.sDefaultMusic = "";

            // The zone title is given as a sprite path and not as text. The translation handle on
            // the next line is the key that goes with it, in the same "zt_" form the port town
            // uses.
            xLoadedLvlMap.sZoneName = "Bkg/Zone005_City/zonetitle_evergrindcity";
            // The handle is a short key, not the displayed name. It must match an entry that is
            // looked up elsewhere.
            xLoadedLvlMap.sZoneNameTranslationHandle = "zt_egc";

            //Main background map.
            bool bHasPrefestive = Program.game.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._MainStory_PostSeasonChange_FestivalOver);

            // When flag 171 is active, the "_littered" variant of the main map is used instead,
            // for example "Bkg/Zone005_City/evergrind_littered".
            string sMainMap = "Bkg/Zone005_City/evergrind";
            // Only the main map sprite changes with this flag. The interior sprites and
            // evergrind.col are loaded the same way in both states, so the littered map is walked
            // with the same outdoor colliders as the plain one.
            if (bHasPrefestive) { sMainMap += "_littered"; }

            // A fresh list replaces whatever the blueprint held. Sprites are kept in the order
            // they are added, and the main map is added first.
            xLoadedLvlMap.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
            // The main map goes first and sits at the origin. Every interior sprite after it is
            // placed at its room base plus a small inset, for example the smithy at (10000,0) +
            // (109,37) = (10109,37).
            xLoadedLvlMap.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP(sMainMap, Vector2.Zero));

            // The smithy sprite is inset (109,37) into its 640 by 360 room at 10000. Its colliders
            // come from Smedja.col at the same 10000 base, and its props use v2 = (10000,0).
            xLoadedLvlMap.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone005_City/Husis/smithy", new Vector2(10000, 0) + new Vector2(109f, 37f)));
            // The hat store uses base 11000 with an inset of (91,32). Its two door pairs,
            // Hatstore.col and its props all use that same 11000 base.
            xLoadedLvlMap.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone005_City/Husis/hatstore", new Vector2(11000, 0) + new Vector2(91f, 32f)));
            // The alchemist sprite sits at (12163,52). The destroyed alchemist room at 22000
            // reuses this room's door layout, with the indoor trigger moved from x 12453 to 22453.
            xLoadedLvlMap.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone005_City/Husis/alchemist", new Vector2(12000, 0) + new Vector2(163f, 52f)));
            // The cafe and dojo sprites keep a Y base of 0 here. Their colliders, phasing targets
            // and props use a base of (x,200) instead, so moving one of these requires checking
            // the others.
            xLoadedLvlMap.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone005_City/Husis/cafe", new Vector2(13000, 0) + new Vector2(108f, 207f)));
            // Here the dojo inset of (161,200) happens to equal the room's Y base of 200. The
            // sprite therefore lands at (14161,200), in line with the (14000,200) base that
            // Dojo.col and the dojo props use.
            xLoadedLvlMap.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone005_City/Husis/dojo", new Vector2(14000, 0) + new Vector2(161f, 200f)));
            // The three homes at 15000, 16000 and 17000 share the inset (145,44). Each also has
            // its own collider file and prop block built on the matching base.
            xLoadedLvlMap.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone005_City/Husis/bostad01", new Vector2(15000, 0) + new Vector2(145f, 44f)));
            xLoadedLvlMap.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone005_City/Husis/bostad02", new Vector2(16000, 0) + new Vector2(145f, 44f)));
            xLoadedLvlMap.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone005_City/Husis/bostad03", new Vector2(17000, 0) + new Vector2(145f, 44f)));
            // The school sprite is at (18130,45). Its two door pairs arrive at local x 250 and
            // 384, both inside the 640-wide room.
            xLoadedLvlMap.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone005_City/Husis/skola", new Vector2(18000, 0) + new Vector2(130f, 45f)));
            // Adding (0,0) leaves the position at (19000,0). This sprite, outsidehq.gsf,
            // outsidehq.col and the HQ doors all share that corner.
            xLoadedLvlMap.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone005_City/outsidehq", new Vector2(19000, 0) + new Vector2(0f, 0f)));
            // With no inset given, the sprite's top-left corner is the room corner (20000,0). The
            // doors written under the "Dödstraven" heading target this room.
            xLoadedLvlMap.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone005_City/Husis/accessory", new Vector2(20000, 0)));
            // The library room at 21000 is always drawn and its collider file is always loaded.
            // Only the door pair leading into it depends on a flag.
            xLoadedLvlMap.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone005_City/Husis/Library", new Vector2(21000, 0)));
            // This room's partition starts at y -28, so the 28 pixels above the sprite's top edge
            // still belong to the room.
            xLoadedLvlMap.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone005_City/Husis/AlchemistDestroyed", new Vector2(22000, 0)));
            // This room's doors sit under the "Biskopshus" heading and its colliders come from
            // bridgehouse.col. They are tied to this sprite only by the shared 23000 base, not by
            // name.
            xLoadedLvlMap.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone005_City/Husis/bostad04", new Vector2(23000, 0) + new Vector2(0f, 0f)));

            // The waypoint file is keyed by path with a zero offset, so its coordinates are read
            // as outdoor map coordinates.
            xLoadedLvlMap.dsv2ElmevoWaypointFiles["Bkg/Zone005_City/evergrind.wpt"] = Vector2.Zero;
            

            //Invisible walls
            xLoadedLvlMap.lxInvisibleWalls = xColliderList;

            // This is the outdoor area only, 1668 by 1037. The edge colliders at x 1642 to 1668
            // and y 1037 line up with these bounds.
            xLoadedLvlMap.recLevelBounds = new Rectangle(0, 0, 1668, 1037);

            #region Level Partitions
            // The first partition is the outdoor map itself, built from the level bounds so the
            // two stay equal. It passes false where the interiors pass true.
            xLoadedLvlMap.lxLevelPartitions.Add(new Level.LevelPartition(xLoadedLvlMap.recLevelBounds, false, Level.LevelPartition.ReverbSetting.Normal));

            // This is a standard 640 by 360 room. It contains the smithy sprite inset at (109,37)
            // and the door arrival point (10407,288).
            xLoadedLvlMap.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(10000,0,640,360), true, Level.LevelPartition.ReverbSetting.Normal));
            // The hat store room holds both arrival points, (11225,285) and (11517,206). Both fall
            // within x 11000 to 11640 and y 0 to 360.
            xLoadedLvlMap.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(11000, 0, 640, 360), true, Level.LevelPartition.ReverbSetting.Normal));
            // The alchemist room at 12000 holds the arrival point (12444,218) and the indoor
            // trigger at x 12453 to 12463.
            xLoadedLvlMap.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(12000, 0, 640, 360), true, Level.LevelPartition.ReverbSetting.Normal));
            // The cafe and dojo rooms are taller than the standard 640 by 360, at 560 and 608
            // pixels high, to contain their Y+200 content.
            xLoadedLvlMap.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(13000, 0, 640, 560), true, Level.LevelPartition.ReverbSetting.Normal));
            // Worked check for the dojo: the arrival point (14319,562) and the indoor trigger,
            // which spans y 574 to 582, both fall inside y 0 to 608. With the standard height of
            // 360 they would lie outside this partition.
            xLoadedLvlMap.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(14000, 0, 640, 608), true, Level.LevelPartition.ReverbSetting.Normal));
            // This partition covers the 15000 home and its props and Bostad01.col, which are built
            // on the same base.
            xLoadedLvlMap.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(15000, 0, 640, 360), true, Level.LevelPartition.ReverbSetting.Normal));
            // The room at 16000 holds the arrivals from the door pair under the "Bostad 1"
            // heading, at (16209,245).
            xLoadedLvlMap.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(16000, 0, 640, 360), true, Level.LevelPartition.ReverbSetting.Normal));
            // The room at 17000 holds both arrival points of the two door pairs under "Bostad 2",
            // at (17321,151) and (17326,292).
            xLoadedLvlMap.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(17000, 0, 640, 360), true, Level.LevelPartition.ReverbSetting.Normal));
            // The school room holds both school arrivals at y 280, above the indoor triggers that
            // start at y 296.
            xLoadedLvlMap.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(18000, 0, 640, 360), true, Level.LevelPartition.ReverbSetting.Normal));
            // The partition outside HQ is 825 by 633 and passes false like the outdoor map, unlike
            // the interior rooms.
            xLoadedLvlMap.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(19000, 0, 825, 633), false, Level.LevelPartition.ReverbSetting.Normal));
            // This partition contains the arrival point (20320,292) and the return trigger at y
            // 298 to 303.
            xLoadedLvlMap.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(20000, 0, 640, 360), true, Level.LevelPartition.ReverbSetting.Normal));
            // The library room is listed whether or not its door pair is added, so the partition
            // exists even while the room cannot be entered.
            xLoadedLvlMap.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(21000, 0, 640, 360), true, Level.LevelPartition.ReverbSetting.Normal));
            // This partition starts at y -28, while the other rooms start at 0.
            xLoadedLvlMap.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(22000, -28, 640, 360), true, Level.LevelPartition.ReverbSetting.Normal));
            // This partition contains the arrival point (23324,299) and the return trigger at y
            // 308 to 316.
            xLoadedLvlMap.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(23000, 0, 640, 360), true, Level.LevelPartition.ReverbSetting.Normal));

            //New lvl06 partitions
            Color c = Color.White;
            // These four 4000 by 4000 regions sit below the map on the Y axis, at 10000, 15000,
            // 20000 and 25000. Nothing else in this method places content there.
            xLoadedLvlMap.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(0, 10000, 4000, 4000), true, Level.LevelPartition.ReverbSetting.Normal, c));
            // This is the same 4000 by 4000 shape as the one above, moved 5000 further down. The
            // four regions are 1000 apart from each other, so they never overlap.
            xLoadedLvlMap.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(0, 15000, 4000, 4000), true, Level.LevelPartition.ReverbSetting.Normal, c));
            // All four regions pass the same white colour, held in c, as the extra argument.
            xLoadedLvlMap.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(0, 20000, 4000, 4000), true, Level.LevelPartition.ReverbSetting.Normal, c));
            // The last region covers y 25000 to 29000, the lowest area in the zone.
            xLoadedLvlMap.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(0, 25000, 4000, 4000), true, Level.LevelPartition.ReverbSetting.Normal, c));

            #endregion
            #region Zoning Fields
            // Each exit takes a trigger rectangle and a wider rectangle on the same edge, then a
            // target zone and a number. The eastern exit, for example, spans x 1661 to 1668 and
            // then 1654 to 1668.
            xLoadedLvlMap.lxZoningFields.Add(new Level.ZoningField(new Rectangle(1661, 431, 7, 83), new Rectangle(1654, 431, 14, 83), Level.ZoneEnum.EvergrindFields_East, 2));
            // The arena exit lies in the upper area. The posts at x 88 and 153 stand on either
            // side of it. Its trigger ends at y 160, and spawn 1 at (128,177), used when coming
            // back from the arena, lies 17 pixels below that.
            xLoadedLvlMap.lxZoningFields.Add(new Level.ZoningField(new Rectangle(99, 153, 58, 7), new Rectangle(99, 153, 58, 14), Level.ZoneEnum.EvergrindArenaReception, 0));
            // This exit lies inside the area outside HQ, at the 19000 offset, not on the outdoor
            // map.
            xLoadedLvlMap.lxZoningFields.Add(new Level.ZoningField(new Rectangle(19379, 196, 69, 11), new Rectangle(19379, 196, 69, 16), Level.ZoneEnum.CollectorsHQ_MainHall, 0));
            // The trigger runs from y 1030 to 1040 and so crosses the 1037 bound. The wider
            // rectangle covers 1020 to 1038. Spawn 4 at (785,1003) sits 17 above it and lines up
            // with the lampposts around x 782.
            xLoadedLvlMap.lxZoningFields.Add(new Level.ZoningField(new Rectangle(738, 1030, 95, 10), new Rectangle(738, 1020, 95, 18), Level.ZoneEnum.EvergrindFields_South, 0));
            // The western exit spans the same Y range as the eastern one (431 onward), lining up
            // with the openings left in the edge colliders at x 0 to 25.
            xLoadedLvlMap.lxZoningFields.Add(new Level.ZoningField(new Rectangle(0, 431, 7, 79), new Rectangle(0, 431, 16, 79), Level.ZoneEnum.EvergrindFields_West, 0));
            #endregion
            #region PhasingFields
            //Smithy
            xLoadedLvlMap.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(1124,633,38,13), new Vector2(10000,0) + new Vector2(407,288), 1));
            // Each door is a pair: a trigger rectangle on one side that moves the player to a
            // point on the other side. The return target (1143,646) lies just below the outdoor
            // trigger at (1124,633,38,13), so the player does not land back inside it. Keep both
            // halves in step when moving a door.
            xLoadedLvlMap.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(10380, 305, 56, 15), new Vector2(1143,646), 1));

            //Hatstore
            xLoadedLvlMap.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(513, 694, 38, 14), new Vector2(11000,0) + new Vector2(225,285), 1));
            // The inward door lands at (11225,285), which is 15 pixels above this trigger's top at
            // y 300. The way back lands at (533,708), the bottom edge of the outdoor trigger,
            // since 694 + 14 = 708.
            xLoadedLvlMap.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(11192, 300, 73, 22), new Vector2(533, 708), 1));
            // The hat store has a second door pair. Its indoor trigger at 11527 is tall and
            // narrow, so it sits on a side wall, not on the bottom wall.
            xLoadedLvlMap.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(668, 656, 29, 27), new Vector2(11000, 0) + new Vector2(517, 206), 1));
            // Worked check: the inward arrival at x 11517 lies 10 pixels left of this trigger at
            // 11527. The return point x 701 lies 4 pixels right of the outdoor trigger's right
            // edge at 668 + 29 = 697.
            xLoadedLvlMap.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(11527, 186, 15, 39), new Vector2(701, 675), 1));
            
            //Alchemist
            xLoadedLvlMap.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(660,891,8,27), new Vector2(12000,0) + new Vector2(444,218), 1));
            // The arrival at (12444,218) lies 9 pixels left of this trigger. The return point
            // (670,904) lies 2 pixels right of the outdoor trigger, which spans x 660 to 668.
            xLoadedLvlMap.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(12453, 205, 10, 26), new Vector2(670,904), 1));

            //Cafe
            xLoadedLvlMap.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(875,888,22,32), new Vector2(13000,200) + new Vector2(147,297), 1));
            // The first cafe door lands at 13000 + 147 = 13147 and 200 + 297 = 497. That is 11
            // pixels right of this trigger, which spans x 13124 to 13136. The return point x 866
            // lies 9 pixels left of the outdoor trigger at 875.
            xLoadedLvlMap.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(13124, 480, 12, 32), new Vector2(866,906), 1));
            // The second cafe door lands at (13404,465), which is 16 pixels above its indoor
            // trigger at y 481.
            xLoadedLvlMap.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(1050,896,40,11), new Vector2(13000,200) + new Vector2(404,265), 1));
            // The return point (1069,907) lies on the outdoor trigger's bottom edge, since 896 +
            // 11 = 907. The same bottom-edge placement is used for the hat store's main door.
            xLoadedLvlMap.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(13379, 481, 53, 10), new Vector2(1069, 907), 1));
            // This is the door to the cafe roof. It sends the player to (958,775) with the values
            // 3 and 2. Layer 3 matches the CafeTop building and the chairs placed with layer 3
            // outside.
            xLoadedLvlMap.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(13179,289,30,11), new Vector2(958,775), 3, 2));
            // This is the return from the roof. It also passes the extra argument 2.
            xLoadedLvlMap.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(938,761,36,11), new Vector2(13000,200) + new Vector2(192,106), 1, 2));

            //Skola and Dojo
            xLoadedLvlMap.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(532,279,40,10), new Vector2(18000,0) + new Vector2(250,280), 1));
            // Leaving the school uses 2 in this slot, not 1, matching the spawn layer 2 used in
            // the upper area. (551,292) lies in the upper region, above the y 374 ledge colliders.
            xLoadedLvlMap.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(18220, 296, 58, 17), new Vector2(551, 292), 2));
            // The second school pair lies 121 pixels east of the first outdoors, at 653 against
            // 532, and 134 pixels east indoors, at 384 against 250. Both arrive at y 280, above
            // the indoor triggers that start at 296.
            xLoadedLvlMap.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(653,279,40,10), new Vector2(18000,0) + new Vector2(384,280), 1));
            // Like the first school return, this one passes 2 and lands at y 292, just below the
            // outdoor trigger that spans y 279 to 289.
            xLoadedLvlMap.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(18360, 296, 58, 17), new Vector2(670, 292), 2));
            // The dojo entrance is at the top of the outdoor map. Its target uses the (14000,200)
            // base: (14000,200) + (319,362) = (14319,562), just above the indoor trigger at y 574.
            xLoadedLvlMap.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(307,215,32,7), new Vector2(14000, 200) + new Vector2(319,362), 1));
            // The return lands at (322,225), 3 pixels below the dojo entrance trigger (y 215 to
            // 222), with layer 2 as for the school. This matches the dojo building prop, which
            // also passes 2.
            xLoadedLvlMap.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(14293, 574, 52, 8), new Vector2(322,225), 2));
            
            //Bostad 1
            xLoadedLvlMap.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(1263,822,15,28), new Vector2(16000,0) + new Vector2(209,245), 1));
            // The arrival at x 16209 lies 11 pixels right of this trigger, which spans 16187 to
            // 16198. The return point x 1254 lies 9 pixels left of the outdoor trigger at 1263.
            // This pair targets the 16000 room.
            xLoadedLvlMap.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(16187, 226, 11, 36), new Vector2(1254,836), 1));

            //Bostad 2
            xLoadedLvlMap.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(1570,620,37,10), new Vector2(17000,0) + new Vector2(321,151), 1));
            // In this pair the arrival (17321,151) lies below the indoor trigger (y 133 to 144),
            // and the return (1587,606) lies above the outdoor trigger (y 620 to 630). This pair
            // is therefore used from the opposite direction to most doors here.
            xLoadedLvlMap.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(17307, 133, 31, 11), new Vector2(1587, 606), 1));
            // The second pair into the same room arrives at (17326,292), which is 14 pixels above
            // its indoor trigger at y 306.
            xLoadedLvlMap.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(1560,705,32,8), new Vector2(17000,0) + new Vector2(326,292), 1));
            // The return (1574,715) lies 2 pixels below the outdoor trigger, which spans y 705 to
            // 713.
            xLoadedLvlMap.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(17301, 306, 49, 8), new Vector2(1574, 715), 1));

            //Outside HQ
            xLoadedLvlMap.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(752, 88, 61, 13), new Vector2(19000, 0) + new Vector2(412, 572), 1));
            // The HQ exit returns with 2, placing the player on the upper layer at (783,108).
            xLoadedLvlMap.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(19390, 624, 47, 9), new Vector2(783, 108), 2));

            //Dödstraven
            xLoadedLvlMap.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(1327,613,30,5), new Vector2(20000,0) + new Vector2(320,292), 1));
            // The arrival (20320,292) lies 6 pixels above this trigger (y 298 to 303). The return
            // (1341,622) lies 4 pixels below the outdoor trigger (y 613 to 618).
            xLoadedLvlMap.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(20294, 298, 52, 5), new Vector2(1341, 622), 1));
            // This reads CAS.Flags, while the map and prefestival checks read
            // xGameSessionData.henActiveFlags. It is the same flag 171 that picks the littered
            // map. The door to the 21000 room exists only while the flag is set.
            if (CAS.Flags.Contains(FlagCodex.FlagID._MainStory_PostSeasonChange_FestivalOver))
            {
                // The player arrives at 21000 + 322 = 21322, inside the room's partition at 21000.
                xLoadedLvlMap.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(1216, 368, 36, 8), new Vector2(21000, 0) + new Vector2(322, 329), 1));
                // The return (1233,379) lies 3 pixels below the outdoor trigger at y 368 to 376.
                // Both halves sit inside the same if, so the pair is added or left out as one.
                xLoadedLvlMap.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(21298, 336, 48, 6), new Vector2(1233, 379), 1));
            }

            //Destroyed alchemist
            xLoadedLvlMap.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(22453, 205, 10, 26), new Vector2(670, 904), 1));
            
            //Biskopshus
            xLoadedLvlMap.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(1557,137,39,8), new Vector2(23000,0) + new Vector2(324,299), 1));
            // The arrival (23324,299) lies 9 pixels above this trigger (y 308 to 316). The return
            // (1576,151) lies 6 pixels below the outdoor trigger (y 137 to 145).
            xLoadedLvlMap.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(23301, 308, 49, 8), new Vector2(1576, 151), 1));
            #endregion
            #region Spawn Location
            // Zone transitions choose a spawn point by index, and the indices match the number
            // passed by the incoming zoning fields. Entries must stay in this order, and the entry
            // at each index must match aiSpawnColliderLayer at the same index.
            xLoadedLvlMap.av2SpawnPoint = new Vector2[] 
            {
                new Vector2(1638, 467),
                new Vector2(128,177),
                new Vector2(19000,0) + new Vector2(415,225),
                new Vector2(784,475),
                new Vector2(785,1003),
                new Vector2(26,469),
                new Vector2(717,903),
            };
            #endregion

            // The blueprint holds these list references, so objects added after this assignment
            // still end up in the level.
            xLoadedLvlMap.lxStaticLevelObjects = xStaticObjectsList;
            // Like the static list, this reference is attached before the props are added. Props
            // added later still reach the blueprint through it.
            xLoadedLvlMap.lxDynamicLevelObjects = xDynamicObjectsList;

            #region Height Layers and Colliders
            // There is one height per layer, read at index layer - 1: 0 for layer 1, 45 for layer 2
            // and 205 for layer 3, which the roof and props below use.
            int[] aiLayerHeights = new int[] { 0, 45, 205 };
            // The blueprint keeps the int array. The loop below builds a separate float array for
            // the static, so changing one after this point leaves the other as it was.
            xLoadedLvlMap.aiLayerDefaultHeight = aiLayerHeights;
            // The static copy is stored as float because the collider loaders read
            // Loader.afCurrentHeightLayers. It must be set before the AddAdvancedCollider and
            // LoadCollidersFromFile calls below.
            float[] afLayerHeights = new float[aiLayerHeights.Length];
            // Each height is converted from int to float one by one. The two arrays have the same
            // length, which is three here.
            for (int i = 0; i < aiLayerHeights.Length; i++)
            {
                // The conversion is exact for these small whole numbers (0, 45, 205).
                afLayerHeights[i] = aiLayerHeights[i];
            }
            // The desert loaders fill a two-entry array for layers 1 and 2. This zone stores three
            // entries, so layer 3, used by the cafe roof, has a height.
            Loader.afCurrentHeightLayers = afLayerHeights;

            // This array must stay the same length as av2SpawnPoint, which has seven entries.
            // Index 1, the arena return at (128,177), spawns on layer 2.
            xLoadedLvlMap.aiSpawnColliderLayer = new int[] { 1, 2, 1, 1, 1, 1, 1 };
            // This offset stays zero while adding outdoor colliders. The interior colliders get
            // their offset through the LoadCollidersFromFile argument instead.
            Loader.v2CurrentColliderOffset = Vector2.Zero;

            //Upper layer
            AddAdvancedCollider(new BoxCollider(new Rectangle(16, 383, 86, 37)), Utility.CreateIntMask(new int[] { 2 }), true, true, null);
            // This entry is exactly the same as the one above, so the same rectangle is added
            // twice.
            AddAdvancedCollider(new BoxCollider(new Rectangle(16, 383, 86, 37)), Utility.CreateIntMask(new int[] { 2 }), true, true, null);
            // This same rectangle is added again on layer 1 below, so the ledge blocks both
            // layers.
            AddAdvancedCollider(new BoxCollider(new Rectangle(165, 374, 590, 47)), Utility.CreateIntMask(new int[] { 2 }), true, true, null);
            // Layer-2 boxes mark the edges of the raised upper area. This one covers x 809 to 1050
            // and y 0 to 102, the top of the area east of the HQ door.
            AddAdvancedCollider(new BoxCollider(new Rectangle(809, 0, 241, 102)), Utility.CreateIntMask(new int[] { 2 }), true, true, null);
            // This is the east wall of the upper area, from y 98 to 399. The ground-layer wall at
            // x 988 to 1030 covers the same stretch one layer down, and the two overlap between x
            // 1016 and 1030.
            AddAdvancedCollider(new BoxCollider(new Rectangle(1016, 98, 53, 301)), Utility.CreateIntMask(new int[] { 2 }), true, true, null);
            // The upper area's left wall reaches only to y 399. The ground-layer left wall starts
            // at 242 and continues on to the west gap.
            AddAdvancedCollider(new BoxCollider(new Rectangle(0, 0, 25, 399)), Utility.CreateIntMask(new int[] { 2 }), false, true, null);
            // The top strip ends at x 758 and the box above starts at 809, which leaves an opening
            // where the HQ door trigger (x 752 to 813) sits. The box at (731,15) closes that
            // opening down to y 96.
            AddAdvancedCollider(new BoxCollider(new Rectangle(0, 0, 758, 98)), Utility.CreateIntMask(new int[] { 2 }), false, true, null);
            // This block spans y 41 to 152. The arena exit trigger starts at y 153, directly below
            // it.
            AddAdvancedCollider(new BoxCollider(new Rectangle(53, 41, 150, 111)), Utility.CreateIntMask(new int[] { 2 }), false, true, null);
            // This post and the next are 16 by 44 and reach down to y 175. They stand at x 88 to
            // 104 and 153 to 169, on either side of the arena exit at x 99 to 157.
            AddAdvancedCollider(new BoxCollider(new Rectangle(88, 131, 16, 44)), Utility.CreateIntMask(new int[] { 2 }), false, true, null);
            AddAdvancedCollider(new BoxCollider(new Rectangle(153, 131, 16, 44)), Utility.CreateIntMask(new int[] { 2 }), false, true, null);
            // This box is added again on layer 1 further down with the same rectangle, so it
            // blocks both layers.
            AddAdvancedCollider(new BoxCollider(new Rectangle(812, 376, 218, 45)), Utility.CreateIntMask(new int[] { 2 }), false, true, null);
            AddAdvancedCollider(new BoxCollider(new Rectangle(731, 15, 102, 81)), Utility.CreateIntMask(new int[] { 2 }), false, true, null);
            // Together with the next five boxes, this outlines the yard from x 195 to 455 and y
            // 199 to 302, where the Dojofence prop sits at (199,199). The outline leaves the
            // bottom edge open from x 304 to 344 and the top edge open from 278 to 377. The dojo
            // entrance trigger at x 307 to 339 lies between the two openings.
            AddAdvancedCollider(new BoxCollider(new Rectangle(195, 298, 109, 4)), Utility.CreateIntMask(new int[] { 2 }), false, true, null);
            AddAdvancedCollider(new BoxCollider(new Rectangle(195, 200, 16, 103)), Utility.CreateIntMask(new int[] { 2 }), false, true, null);
            AddAdvancedCollider(new BoxCollider(new Rectangle(195, 199, 83, 4)), Utility.CreateIntMask(new int[] { 2 }), false, true, null);
            // This is the right half's bottom edge, from x 344 to 455. The 40-pixel gap to the
            // left half's edge, which ends at 304, is the way into the yard from below.
            AddAdvancedCollider(new BoxCollider(new Rectangle(344, 297, 111, 4)), Utility.CreateIntMask(new int[] { 2 }), false, true, null);
            AddAdvancedCollider(new BoxCollider(new Rectangle(439, 199, 16, 102)), Utility.CreateIntMask(new int[] { 2 }), false, true, null);
            // The top edge of the right half starts at x 377. With the left half's top edge ending
            // at 278, an opening about 99 wide is left over the middle of the yard.
            AddAdvancedCollider(new BoxCollider(new Rectangle(377, 199, 78, 4)), Utility.CreateIntMask(new int[] { 2 }), false, true, null);

            //Ground layer
            AddAdvancedCollider(new BoxCollider(new Rectangle(16, 383, 85, 38)), Utility.CreateIntMask(new int[] { 1 }), false, true, null);
            // Unlike the box just above it, this one passes true as its first flag, the same value
            // the upper-layer copy of this rectangle passes.
            AddAdvancedCollider(new BoxCollider(new Rectangle(165, 374, 590, 47)), Utility.CreateIntMask(new int[] { 1 }), true, true, null);
            // This box covers x 1002 to 1141 and y 67 to 116, close to the pond area marked by the
            // sparkle props around x 1142 to 1401.
            AddAdvancedCollider(new BoxCollider(new Rectangle(1002, 67, 139, 49)), Utility.CreateIntMask(new int[] { 1 }), false, true, null);
            AddAdvancedCollider(new BoxCollider(new Rectangle(812, 376, 218, 45)), Utility.CreateIntMask(new int[] { 1 }), false, true, null);
            // On the ground layer this wall stands 28 pixels further west than the upper-layer
            // wall at 1016. This keeps ground-level walkers clear of the raised area's side.
            AddAdvancedCollider(new BoxCollider(new Rectangle(988, 97, 42, 300)), Utility.CreateIntMask(new int[] { 1 }), false, true, null);
            // This box spans x 997 to 1168 and y 2 to 103 and closes the top edge on the ground
            // layer east of the raised area.
            AddAdvancedCollider(new BoxCollider(new Rectangle(997, 2, 171, 101)), Utility.CreateIntMask(new int[] { 1 }), false, true, null);
            // The left wall is split at y 432 to 506, and the right wall at y 432 to 507. The gaps
            // are the west and east exits. Closing a gap blocks that zoning field.
            AddAdvancedCollider(new BoxCollider(new Rectangle(0, 242, 25, 190)), Utility.CreateIntMask(new int[] { 1 }), false, true, null);
            // The lower left wall runs from y 506 to 506 + 531 = 1037, so it ends exactly on the
            // level bound.
            AddAdvancedCollider(new BoxCollider(new Rectangle(0, 506, 25, 531)), Utility.CreateIntMask(new int[] { 1 }), false, true, null);
            // This strip lies below the 1037 bound and spans the full width, so it closes the
            // bottom edge. The southern exit at x 738 to 833 is still reached because its trigger
            // starts at y 1020 to 1030.
            AddAdvancedCollider(new BoxCollider(new Rectangle(0, 1037, 1668, 40)), Utility.CreateIntMask(new int[] { 1 }), false, true, null);
            // The lower right wall runs from y 507 to 1047, past the 1037 bound, and into the
            // bottom strip, so no gap is left at the corner.
            AddAdvancedCollider(new BoxCollider(new Rectangle(1642, 507, 26, 540)), Utility.CreateIntMask(new int[] { 1 }), false, true, null);
            // The upper right wall ends at y 244 + 188 = 432, where the east exit opening begins.
            AddAdvancedCollider(new BoxCollider(new Rectangle(1641, 244, 26, 188)), Utility.CreateIntMask(new int[] { 1 }), false, true, null);
            AddAdvancedCollider(new BoxCollider(new Rectangle(1651, 0, 17, 220)), Utility.CreateIntMask(new int[] { 1 }), false, true, null);
            // This block covers the top-right corner, x 1382 to 1668 and y 0 to 95, above the
            // pond.
            AddAdvancedCollider(new BoxCollider(new Rectangle(1382, 0, 286, 95)), Utility.CreateIntMask(new int[] { 1 }), false, true, null);
            AddAdvancedCollider(new BoxCollider(new Rectangle(1124, 126, 60, 54)), Utility.CreateIntMask(new int[] { 1 }), true, true, null);
            // This strip spans x 1093 to 1420 at y 194 to 217. Most of the pond sparkle and
            // water-detail props lie above it, between y 8 and 198.
            AddAdvancedCollider(new BoxCollider(new Rectangle(1093, 194, 327, 23)), Utility.CreateIntMask(new int[] { 1 }), true, true, null);
            // This box spans y 211 to 428 and covers the water props at x 1434 between y 224 and
            // 416. The box at y 517 below leaves y 428 to 517 open. The lampposts at (1508,419)
            // and (1508,544) stand at the two ends of that opening.
            AddAdvancedCollider(new BoxCollider(new Rectangle(1418, 211, 67, 217)), Utility.CreateIntMask(new int[] { 1 }), true, true, null);
            AddAdvancedCollider(new BoxCollider(new Rectangle(1442, 92, 28, 109)), Utility.CreateIntMask(new int[] { 1 }), true, true, null);
            // This box crosses the channel at y 517 to 536. The rotated bank boxes below start at
            // y 529, so they overlap it.
            AddAdvancedCollider(new BoxCollider(new Rectangle(1404, 517, 96, 19)), Utility.CreateIntMask(new int[] { 1 }), true, true, null);
            // This box spans y 895 to 1007, below the bank boxes, which end near y 900. It
            // continues the blocked channel toward the bottom edge.
            AddAdvancedCollider(new BoxCollider(new Rectangle(1426, 895, 62, 112)), Utility.CreateIntMask(new int[] { 1 }), true, true, null);
            // This box and the next fill y 1005 to 1037 on either side of the channel mouth and
            // reach the level bound.
            AddAdvancedCollider(new BoxCollider(new Rectangle(1374, 1005, 60, 32)), Utility.CreateIntMask(new int[] { 1 }), true, true, null);
            AddAdvancedCollider(new BoxCollider(new Rectangle(1483, 1007, 40, 30)), Utility.CreateIntMask(new int[] { 1 }), true, true, null);
            // These two boxes lie outside the level bounds, on the far sides of the east and west
            // gaps.
            AddAdvancedCollider(new BoxCollider(new Rectangle(1668, 420, 80, 200)), Utility.CreateIntMask(new int[] { 1 }), true, true, null);
            // This box covers y 422 to 516, which fully holds the west gap from y 432 to 506.
            AddAdvancedCollider(new BoxCollider(new Rectangle(-40, 422, 40, 94)), Utility.CreateIntMask(new int[] { 1 }), true, true, null);
            // The box at (178,714), 69 by 43, matches the Fountain prop placed at (184,715).
            AddAdvancedCollider(new BoxCollider(new Rectangle(178, 714, 69, 43)), Utility.CreateIntMask(new int[] { 1 }), true, true, null);
            // Together with the next five boxes, this outlines the park from x 50 to 389 and y 544
            // to 968, where the Parkfence prop sits at (65,546). The outline leaves the top edge
            // open from x 189 to 249 and the right side open from y 731 to 782.
            AddAdvancedCollider(new BoxCollider(new Rectangle(50, 544, 139, 7)), Utility.CreateIntMask(new int[] { 1 }), false, true, null);
            AddAdvancedCollider(new BoxCollider(new Rectangle(50, 544, 20, 424)), Utility.CreateIntMask(new int[] { 1 }), false, true, null);
            AddAdvancedCollider(new BoxCollider(new Rectangle(50, 961, 339, 7)), Utility.CreateIntMask(new int[] { 1 }), false, true, null);
            AddAdvancedCollider(new BoxCollider(new Rectangle(369, 782, 20, 186)), Utility.CreateIntMask(new int[] { 1 }), false, true, null);
            // This side wall stops at y 731 and the one above it resumes at 782. The 51-pixel gap
            // is the park's east entrance.
            AddAdvancedCollider(new BoxCollider(new Rectangle(369, 544, 20, 187)), Utility.CreateIntMask(new int[] { 1 }), false, true, null);
            // This top edge starts at x 249 and the other top edge ends at 189, which leaves the
            // north entrance 60 pixels wide.
            AddAdvancedCollider(new BoxCollider(new Rectangle(249, 544, 140, 7)), Utility.CreateIntMask(new int[] { 1 }), false, true, null);
            // This box matches the ParkFlowers_TopRight prop at (284,616).
            AddAdvancedCollider(new BoxCollider(new Rectangle(275, 614, 102, 76)), Utility.CreateIntMask(new int[] { 1 }), false, true, null);
            // The shell is placed at (322,684) and the rotated box starts at the same point, so
            // the two overlap to form one rounded shape.
            AddAdvancedCollider(SphereCollider.CreateShell(new Vector2(322, 684), 20f), Utility.CreateIntMask(new int[] { 1 }), true, true, null);
            // Rotation is given in degrees and converted to radians. -17 degrees is about -0.297
            // radians.
            AddAdvancedCollider(new BoxCollider(new Rectangle(322, 674, 45, 22), MathHelper.ToRadians(-17f)), Utility.CreateIntMask(new int[] { 1 }), true, true, null);
            // This box matches the ParkFlowers_TopLeft prop at (89,612).
            AddAdvancedCollider(new BoxCollider(new Rectangle(63, 611, 93, 67)), Utility.CreateIntMask(new int[] { 1 }), false, true, null);
            // Rotated by -45 degrees, this box joins the flower bed above with the boxes below it.
            AddAdvancedCollider(new BoxCollider(new Rectangle(82, 679, 75, 28), MathHelper.ToRadians(-45f)), Utility.CreateIntMask(new int[] { 1 }), true, true, null);
            AddAdvancedCollider(new BoxCollider(new Rectangle(89, 691, 39, 84)), Utility.CreateIntMask(new int[] { 1 }), false, true, null);
            AddAdvancedCollider(new BoxCollider(new Rectangle(47, 671, 72, 133)), Utility.CreateIntMask(new int[] { 1 }), false, true, null);
            // This shell, with radius 18 at (122,786), sits at the lower end of the west bush arc
            // that runs from (166,691) to (179,795).
            AddAdvancedCollider(SphereCollider.CreateShell(new Vector2(122, 786), 18f), Utility.CreateIntMask(new int[] { 1 }), true, true, null);
            // This box matches the ParkFlowers_Bottom prop at (79,927), just inside the park's
            // bottom fence at y 961.
            AddAdvancedCollider(new BoxCollider(new Rectangle(63, 930, 313, 24)), Utility.CreateIntMask(new int[] { 1 }), false, true, null);
            // This box matches the Alchemygarden prop at (417,827) and lies outside the park, east
            // of its right wall at 389.
            AddAdvancedCollider(new BoxCollider(new Rectangle(411, 828, 113, 102)), Utility.CreateIntMask(new int[] { 1 }), false, true, null);
            // This rotated pair, at -52 and -48 degrees, sits on the pond's west edge between x
            // 1094 and 1153.
            AddAdvancedCollider(new BoxCollider(new Rectangle(1094, 51, 59, 104), MathHelper.ToRadians(-52f)), Utility.CreateIntMask(new int[] { 1 }), true, true, null);
            AddAdvancedCollider(new BoxCollider(new Rectangle(1095, 171, 54, 26), MathHelper.ToRadians(-48f)), Utility.CreateIntMask(new int[] { 1 }), true, true, null);
            // These two long, slightly rotated boxes (-2 and +1 degrees) follow the banks of the
            // water channel marked by the sparkle props near x 1434.
            AddAdvancedCollider(new BoxCollider(new Rectangle(1422, 529, 35, 370), MathHelper.ToRadians(-2f)), Utility.CreateIntMask(new int[] { 1 }), true, true, null);
            AddAdvancedCollider(new BoxCollider(new Rectangle(1448, 529, 41, 371), MathHelper.ToRadians(1f)), Utility.CreateIntMask(new int[] { 1 }), true, true, null);
            // These two rotated boxes close the bottom of the channel around y 927 to 1024. They
            // link the bank boxes to the corner pieces at the bound.
            AddAdvancedCollider(new BoxCollider(new Rectangle(1375, 964, 99, 46), MathHelper.ToRadians(-45f)), Utility.CreateIntMask(new int[] { 1 }), true, true, null);
            AddAdvancedCollider(new BoxCollider(new Rectangle(1453, 927, 51, 97), MathHelper.ToRadians(-25f)), Utility.CreateIntMask(new int[] { 1 }), true, true, null);

            // The sprite file for the area outside HQ is keyed by path and offset to (19000,0),
            // like its background and collider file.
            xLoadedLvlMap.dsv2ElmevoSpriteFiles["Bkg/Zone005_City/outsidehq.gsf"] = new Vector2(19000, 0);

            // The collider files are appended to the same list as the hand-placed colliders. Each
            // offset must match the room's sprite base, so Cafe and Dojo use Y 200 here, like
            // their props.
            LoadCollidersFromFile("Bkg/Zone005_City/evergrind.col", xColliderList, new Vector2(0, 0), 0);
            // The roof colliders use a zero offset because the cafe roof is on the outdoor map, at
            // the same place as the layer-3 CafeTop building and roof furniture.
            LoadCollidersFromFile("Bkg/Zone005_City/caferoof.col", xColliderList, new Vector2(0, 0), 0);
            // The file name Smedja.col differs from the "smithy" sprite name. The file is tied to
            // the smithy by the 10000 base, not by name.
            LoadCollidersFromFile("Bkg/Zone005_City/Husis/Smedja.col", xColliderList, new Vector2(10000, 0), 0);
            LoadCollidersFromFile("Bkg/Zone005_City/Husis/Hatstore.col", xColliderList, new Vector2(11000, 0), 0);
            LoadCollidersFromFile("Bkg/Zone005_City/Husis/Alchemist.col", xColliderList, new Vector2(12000, 0), 0);
            LoadCollidersFromFile("Bkg/Zone005_City/Husis/Cafe.col", xColliderList, new Vector2(13000, 200), 0);
            LoadCollidersFromFile("Bkg/Zone005_City/Husis/Dojo.col", xColliderList, new Vector2(14000, 200), 0);
            LoadCollidersFromFile("Bkg/Zone005_City/Husis/Bostad01.col", xColliderList, new Vector2(15000, 0), 0);
            LoadCollidersFromFile("Bkg/Zone005_City/Husis/Bostad02.col", xColliderList, new Vector2(16000, 0), 0);
            LoadCollidersFromFile("Bkg/Zone005_City/Husis/Bostad03.col", xColliderList, new Vector2(17000, 0), 0);
            // The school colliders use base (18000,0) with no Y shift, like the school props.
            LoadCollidersFromFile("Bkg/Zone005_City/Husis/Skola.col", xColliderList, new Vector2(18000, 0), 0);
            // This file and outsidehq.gsf share the 19000 offset, so the walls and the sprite file
            // line up with the outside-HQ background.
            LoadCollidersFromFile("Bkg/Zone005_City/outsidehq.col", xColliderList, new Vector2(19000, 0), 0);
            // This file is named "accessory" like the sprite at 20000. The doors to that room are
            // listed under another heading.
            LoadCollidersFromFile("Bkg/Zone005_City/accessory.col", xColliderList, new Vector2(20000, 0), 0);
            // The library colliders load whether or not the door into the room is added.
            LoadCollidersFromFile("Bkg/Zone005_City/library.col", xColliderList, new Vector2(21000, 0), 0);
            // The destroyed alchemist colliders use the 22000 base, 10000 further than the first
            // alchemist room.
            LoadCollidersFromFile("Bkg/Zone005_City/Husis/alchemist_destroyed.col", xColliderList, new Vector2(22000, 0), 0);
            // The file bridgehouse.col loads at 23000, the same base as the bostad04 sprite and
            // the "Biskopshus" doors.
            LoadCollidersFromFile("Bkg/Zone005_City/Husis/bridgehouse.col", xColliderList, new Vector2(23000, 0), 0);

            // This is true only between flag 168 being set and flag 171 being set. Once 171 is
            // active, the littered map and library door are used instead, and these colliders are
            // not loaded.
            if (Program.game.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._MainStory_PostSeasonChange_ReturnToSantaFae) && !Program.game.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._MainStory_PostSeasonChange_FestivalOver))
            {
                // These walls are appended after evergrind.col and do not replace it, so in this
                // flag state both sets block movement on the outdoor map.
                LoadCollidersFromFile("Bkg/Zone005_City/prefestival.col", xColliderList, new Vector2(0, 0), 0);
            }
            #endregion

            #region StaticObjects

            #region World props and barrel
            // The effect props are placed along the water channel and pond, matching the collider
            // region near x 1420 to 1500.
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles01, new Vector2(1420, 995), true, 0f));
            // Every outdoor effect prop passes true and 0 and gives no layer. Only the variant and
            // the position differ from one entry to the next.
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles01, new Vector2(1439, 881), true, 0f));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles01, new Vector2(1438, 728), true, 0f));
            // This and the next four sparkles cluster around x 1188 to 1401 and y 8 to 167, which
            // is the pond north of the strip at y 194.
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles01, new Vector2(1296, 86), true, 0f));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles01, new Vector2(1330, 8), true, 0f));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles01, new Vector2(1188, 61), true, 0f));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles01, new Vector2(1280, 167), true, 0f));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles01, new Vector2(1401, 141), true, 0f));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles01, new Vector2(1434, 292), true, 0f));
            // The Sparkles02 variant starts here and appears in both the channel (x 1434) and the
            // pond. The three variants are mixed along the water.
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles02, new Vector2(1433, 372), true, 0f));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles02, new Vector2(1463, 978), true, 0f));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles02, new Vector2(1434, 797), true, 0f));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles02, new Vector2(1434, 550), true, 0f));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles02, new Vector2(1599, 205), true, 0f));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles02, new Vector2(1463, 229), true, 0f));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles02, new Vector2(1246, 60), true, 0f));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles02, new Vector2(1214, 124), true, 0f));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles02, new Vector2(1329, 140), true, 0f));
            // Sparkles03 appears here at the bottom of the channel, between Sparkles02 entries.
            // The order of Add calls does not follow the variant.
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles03, new Vector2(1434, 951), true, 0f));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles02, new Vector2(1434, 642), true, 0f));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles03, new Vector2(1526, 214), true, 0f));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles03, new Vector2(1355, 183), true, 0f));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles03, new Vector2(1210, 161), true, 0f));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles03, new Vector2(1357, 74), true, 0f));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles03, new Vector2(1204, 14), true, 0f));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles03, new Vector2(1142, 180), true, 0f));
            // WaterDetail01 props run down the channel from y 850 to 272 and then across the pond.
            // They cover the same water as the sparkles.
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Effects_WaterDetail01, new Vector2(1453, 850), true, 0f));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Effects_WaterDetail01, new Vector2(1457, 693), true, 0f));            
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Effects_WaterDetail01, new Vector2(1440, 628), true, 0f));            
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Effects_WaterDetail01, new Vector2(1460, 590), true, 0f));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Effects_WaterDetail01, new Vector2(1456, 416), true, 0f));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Effects_WaterDetail01, new Vector2(1439, 408), true, 0f));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Effects_WaterDetail01, new Vector2(1440, 348), true, 0f));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Effects_WaterDetail01, new Vector2(1452, 272), true, 0f));
            // The point (1586,235) lies east of the channel, near the Sparkles02 prop at
            // (1599,205).
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Effects_WaterDetail01, new Vector2(1586, 235), true, 0f));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Effects_WaterDetail01, new Vector2(1459, 210), true, 0f));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Effects_WaterDetail01, new Vector2(1434, 224), true, 0f));
            // This entry repeats the position (1459,210) from two lines above, so two props are
            // placed at the same spot.
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Effects_WaterDetail01, new Vector2(1459, 210), true, 0f));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Effects_WaterDetail01, new Vector2(1423, 198), true, 0f));
            // From here the details move west across the pond, from x 1334 to 1175.
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Effects_WaterDetail01, new Vector2(1334, 186), true, 0f));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Effects_WaterDetail01, new Vector2(1347, 179), true, 0f));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Effects_WaterDetail01, new Vector2(1365, 114), true, 0f));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Effects_WaterDetail01, new Vector2(1283, 137), true, 0f));            
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Effects_WaterDetail01, new Vector2(1237, 198), true, 0f));            
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Effects_WaterDetail01, new Vector2(1175, 154), true, 0f));            
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Effects_WaterDetail01, new Vector2(1254, 105), true, 0f));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Effects_WaterDetail01, new Vector2(1330, 64), true, 0f));
            #endregion

            #region Smithy(Husi 1)
            {
                // Each room block scopes v2 to its own offset. Positions are this base plus a
                // local point, for example 10000 + 221 + 29 = 10250.
                Vector2 v2 = new Vector2(10000, 0);
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Smithy_DeskA, v2 + new Vector2(221,193) + new Vector2(29,18), true, 0f));
                // Each of the first five smithy props adds a second small vector to the room base.
                // For example, DeskB ends at 10000 + 326 + 14 = 10340 and 228 + 10 = 238.
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Smithy_DeskB, v2 + new Vector2(326,228) + new Vector2(14,10), true, 0f));
                // The three display parts share x 439 + 6 = 445 and stand at y 130, 168 and 206,
                // 38 apart, so they stack into one display.
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Smithy_DisplayTop, v2 + new Vector2(439,100) + new Vector2(6,30), true, 0f));
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Smithy_DisplayMid, v2 + new Vector2(439,138) + new Vector2(6,30), true, 0f));
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Smithy_DisplayBot, v2 + new Vector2(439,176) + new Vector2(6,30), true, 0f));
                // The five armour stands alternate between y 130 and 144 at x 324, 345, 371, 397
                // and 418, about 21 to 26 apart.
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Smithy_Armorstand01, v2 + new Vector2(324,130), true, 0f));
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Smithy_Armorstand02, v2 + new Vector2(345,144), true, 0f));
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Smithy_Armorstand03, v2 + new Vector2(371,130), true, 0f));
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Smithy_Armorstand04, v2 + new Vector2(397,144), true, 0f));
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Smithy_Armorstand05, v2 + new Vector2(418,130), true, 0f));
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Smithy_Thingamajing, v2 + new Vector2(144,196), true, 0f));
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Smithy_PipesBot, v2 + new Vector2(315,259), true, 0f));
                // The anvil gets a single offset, so it sits at (10250,150).
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Smithy_Anvil, v2 + new Vector2(250, 150), true, 0f));
                // The same Watertank prop type is also placed outdoors at (943,591), next to the
                // blacksmith building.
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Misc_Watertank, v2 + new Vector2(275,139), true, 0f));
                // Barrels, crates and jars go in the dynamic list. Everything else here is static.
                xDynamicObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_Barrel, v2 + new Vector2(462,248), true, 0f));
                // The barrel and three crates form a 2 by 2 block. Its columns are x 462 and 493
                // and its rows are y 248 and 268.
                xDynamicObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_Crate, v2 + new Vector2(462,268), true, 0f));
                xDynamicObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_Crate, v2 + new Vector2(493,268), true, 0f));
                xDynamicObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_Crate, v2 + new Vector2(493,248), true, 0f));
            }
            #endregion

            #region Hatstore (Huse 2)
            {
                // This block uses its own v2. Its scope ends with the braces, so the name can be
                // reused by the next room.
                Vector2 v2 = new Vector2(11000, 0);
                // The right- and left-facing potted palms are placed by hand. The left-facing one
                // is used twice, at (366,285) and (343,124).
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Misc_PottedPalmRight, v2 + new Vector2(173,270), true, 0f));
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Misc_PottedPalmLeft, v2 + new Vector2(366,285), true, 0f));
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Misc_PottedPalmLeft, v2 + new Vector2(343,124), true, 0f));
                // The first two cases share x 135 and are 67 apart in y. The others sit at y 150
                // and 250 further right.
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_HatStore_DisplayCase01, v2 + new Vector2(135, 153), true, 0f));
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_HatStore_DisplayCase02, v2 + new Vector2(135, 220), true, 0f));
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_HatStore_DisplayCase03, v2 + new Vector2(362, 150), true, 0f));
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_HatStore_DisplayCase04, v2 + new Vector2(437, 150), true, 0f));
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_HatStore_DisplayCase05, v2 + new Vector2(268, 250), true, 0f));
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_HatStore_DisplayCase06, v2 + new Vector2(437, 250), true, 0f));
            }
            #endregion

            #region Alkemist(Huse 3)
            {
                // The base (12000,0) matches Alchemist.col and the alchemist doors.
                Vector2 v2 = new Vector2(12000, 0);
                // The four alchemist props lie between local x 206 and 403, inside the room's 640
                // width.
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Alchemist_Pryl, v2 + new Vector2(403, 180), true, 0f));
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Alchemist_Display01, v2 + new Vector2(206, 224), true, 0f));
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Alchemist_Display02, v2 + new Vector2(371, 236), true, 0f));
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Alchemist_Krukor, v2 + new Vector2(315, 277), true, 0f));
            }
            #endregion

            #region Cafeet (Huse 4)
            {
                // The cafe base includes Y 200 to match Cafe.col and its phasing targets.
                Vector2 v2 = new Vector2(13000, 200);
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Cafe_Table01, v2 + new Vector2(171, 176), true, 0f));
                // The cafe sets keep a fixed layout around each table. The Down chair is at table
                // + (8,-8) and the flower decoration at about table + (10,-4). For example, the
                // table at (171,176) gets its chair at (179,168) and its flower at (181,172).
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Cafe_Chair01Down, v2 + new Vector2(179, 168), true, 0f));
                // The Left chair sits about 35 to the right of its table and about 13 below it.
                // For the first table that is (206,189).
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Cafe_Chair01Left, v2 + new Vector2(206,189), true, 0f));
                // The last argument is 15 on table decorations, where other props pass 0. Paired
                // decorations in the houses use 20 and 21.
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Indoors_Bordsdeko_Flower02, v2 + new Vector2(181, 172), true, 15f));

                // The second table set is only placed while flag 658 is not set, so it disappears
                // once that flag is active.
                if (CAS.Flags.Contains(FlagCodex.FlagID._MainStory_GhostShip_DefeatedFirstCaptainBones) == false)
                {
                    // This table is at local (335,203). Its Down chair at (343,195) keeps the same
                    // +8,-8 offset as the others.
                    xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Cafe_Table01, v2 + new Vector2(335, 203), true, 0f));
                    xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Cafe_Chair01Down, v2 + new Vector2(343, 195), true, 0f));
                    xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Cafe_Chair01Left, v2 + new Vector2(370, 218), true, 0f));
                    // The Right chair sits about 18 to 20 to the left of its table, here (317,216)
                    // for the table at (335,203).
                    xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Cafe_Chair01Right, v2 + new Vector2(317, 216), true, 0f));
                    // The flower passes 15 like the other table decorations in this room, but it
                    // is added only when the rest of the set is.
                    xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Indoors_Bordsdeko_Flower01, v2 + new Vector2(346, 199), true, 15f));
                }

                // This second table uses the same x of 171 as the first, 63 lower, with the
                // Chair02 variants.
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Cafe_Table02, v2 + new Vector2(171, 239), true, 0f));
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Cafe_Chair02Down, v2 + new Vector2(179, 231), true, 0f));
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Cafe_Chair02Left, v2 + new Vector2(206, 252), true, 0f));

                // Table03 at (251,304) is the lowest set. Its chairs sit on three sides: Down,
                // Right and Left.
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Cafe_Table03, v2 + new Vector2(251, 304), true, 0f));
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Cafe_Chair01Down, v2 + new Vector2(259, 296), true, 0f));
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Cafe_Chair01Right, v2 + new Vector2(231, 320), true, 0f));
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Cafe_Chair01Left, v2 + new Vector2(286, 317), true, 0f));

                // The top set at (243,112) repeats the same chair offsets: Down at +8,-8, Left at
                // +35,+13 and Right at -19,+10.
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Cafe_Table02, v2 + new Vector2(243, 112), true, 0f));
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Cafe_Chair02Down, v2 + new Vector2(251, 104), true, 0f));
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Cafe_Chair02Left, v2 + new Vector2(278, 125), true, 0f));
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Cafe_Chair02Right, v2 + new Vector2(224, 122), true, 0f));
                // The flower at (253,108) is table + (10,-4), the same offset as the first table's
                // flower.
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Indoors_Bordsdeko_Flower01, v2 + new Vector2(253, 108), true, 15f));
            }
            #endregion

            #region Dojo(Huse 5)
            {
                // The dojo base also includes Y 200, matching Dojo.col.
                Vector2 v2 = new Vector2(14000, 200);
                // The dojo props are mirrored about local x 319. The big braziers sit at 273 and
                // 364, the small ones at 288 and 349, and the dummies at 201 and 437. The dojo
                // door also lands at local x 319.
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Dojo_BrazierBig, v2 + new Vector2(273, 97), true, 0f));
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Dojo_BrazierBig, v2 + new Vector2(364, 97), true, 0f));
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Dojo_BrazierSmall, v2 + new Vector2(288, 114), true, 0f));
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Dojo_BrazierSmall, v2 + new Vector2(349, 114), true, 0f));
                // The right-facing dummies stand along x 201 at y 209, 257 and 307. The
                // left-facing copies at x 437 use the same three rows.
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Dojo_DummyRight, v2 + new Vector2(201, 209), true, 0f));
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Dojo_DummyRight, v2 + new Vector2(201, 257), true, 0f));
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Dojo_DummyRight, v2 + new Vector2(201, 307), true, 0f));
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Dojo_DummyLeft, v2 + new Vector2(437, 209), true, 0f));
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Dojo_DummyLeft, v2 + new Vector2(437, 257), true, 0f));
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Dojo_DummyLeft, v2 + new Vector2(437, 307), true, 0f));
                // This prop shares x 288 with the left small brazier, 13 lower.
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Dojo_FenceThingy, v2 + new Vector2(288, 127), true, 0f));
            }
            #endregion

            #region Skola(Huse 6)
            {
                // The school props use base (18000,0). The benches form two rows, at local y 185
                // and 227.
                Vector2 v2 = new Vector2(18000, 0);
                // The globe and the desk stand in front of the rows, at y 147 and 143.
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_School_Jordglob, v2 + new Vector2(450, 147), true, 0f));
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_School_Kateder, v2 + new Vector2(297, 143), true, 0f));
                // Front-row benches sit at x 202, 238 and 274, then at 351, 387 and 423. This
                // leaves a 77-pixel aisle between 274 and 351. Each stool sits about 17 below its
                // bench.
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_School_Schoolbench, v2 + new Vector2(202, 227), true, 0f));
                // This line adds two objects, a stool and the next bench, so each row still pairs
                // every bench with a stool.
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Indoors_SitStuff_Pall, v2 + new Vector2(199, 244), true, 0f)); xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_School_Schoolbench, v2 + new Vector2(238, 227), true, 0f));
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Indoors_SitStuff_Pall, v2 + new Vector2(239, 244), true, 0f));
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_School_Schoolbench, v2 + new Vector2(274, 227), true, 0f));
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Indoors_SitStuff_Pall, v2 + new Vector2(273, 243), true, 0f));
                
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_School_Schoolbench, v2 + new Vector2(351, 227), true, 0f));
                // As in the first group, this line also adds the next bench, at x 387.
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Indoors_SitStuff_Pall, v2 + new Vector2(349, 244), true, 0f)); xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_School_Schoolbench, v2 + new Vector2(387, 227), true, 0f));
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Indoors_SitStuff_Pall, v2 + new Vector2(386, 244), true, 0f));
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_School_Schoolbench, v2 + new Vector2(423, 227), true, 0f));
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Indoors_SitStuff_Pall, v2 + new Vector2(423, 245), true, 0f));

                // The back row repeats the front row's x positions at y 185. Its stools are at
                // about y 202.
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_School_Schoolbench, v2 + new Vector2(202, 185), true, 0f));
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Indoors_SitStuff_Pall, v2 + new Vector2(200, 202), true, 0f));
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_School_Schoolbench, v2 + new Vector2(238, 185), true, 0f));
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Indoors_SitStuff_Pall, v2 + new Vector2(239, 202), true, 0f));
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_School_Schoolbench, v2 + new Vector2(274, 185), true, 0f));
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Indoors_SitStuff_Pall, v2 + new Vector2(280, 201), true, 0f));
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_School_Schoolbench, v2 + new Vector2(351, 185), true, 0f));
                // This line again adds a stool and the bench after it, at x 387 in the back row.
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Indoors_SitStuff_Pall, v2 + new Vector2(353, 202), true, 0f)); xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_School_Schoolbench, v2 + new Vector2(387, 185), true, 0f));
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Indoors_SitStuff_Pall, v2 + new Vector2(385, 202), true, 0f));
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_School_Schoolbench, v2 + new Vector2(423, 185), true, 0f));
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Indoors_SitStuff_Pall, v2 + new Vector2(428, 202), true, 0f));
            }
            #endregion

            #region Bostead(Huse 7,8,9)
            {
                // This block reuses v2 for three rooms. Each reassignment moves the following
                // props into the next room: 15000, then 16000, then 17000.
                Vector2 v2 = new Vector2(15000, 0);
                // This first home is built on base 15000, the room that Bostad01.col and the first
                // home sprite also use.
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Bostad_Hus01Wall, v2 + new Vector2(350,235), true, 0f));
                // The right-facing chairs sit at x 269 and 270, left of the table at x 277. The
                // left-facing ones sit at x 315 and 314, on the other side.
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Indoors_SitStuff_WoodenChairRight, v2 + new Vector2(269, 225), true, 0f));
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Indoors_SitStuff_WoodenChairRight, v2 + new Vector2(270, 247), true, 0f));
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Indoors_SitStuff_WoodenChairLeft, v2 + new Vector2(315, 224), true, 0f));
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Indoors_SitStuff_WoodenChairLeft, v2 + new Vector2(314, 246), true, 0f));
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Indoors_TDD_Table01, v2 + new Vector2(277, 215), true, 0f));
                // The last argument here is 30, the highest such value in this method, while the
                // cloth and flower on the same table use 20 and 21.
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Indoors_Bordsdeko_Papper02, v2 + new Vector2(298, 235), true, 30f));
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Indoors_Bordsdeko_Duk01, v2 + new Vector2(293, 223), true, 20f));
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Indoors_Bordsdeko_Flower01, v2 + new Vector2(293, 223), true, 21f));
                

                // From here on, v2 points at the 16000 room. Only props added after this
                // reassignment move there.
                v2 = new Vector2(16000, 0);
                // The board and the scroll pile share x of about 313 to 316, one above the other
                // at y 220 and 281.
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Bostad_Joxbord, v2 + new Vector2(313,220), true, 0f));
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Indoors_Misc_ScrollPile01, v2 + new Vector2(316, 281), true, 0f));

                // The desk at (396,236) and the stool at (387,252) repeat the bench-and-stool
                // pairing used in the school.
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Indoors_TDD_DeskA01_Left, v2 + new Vector2(396,236), true, 0f));
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Indoors_SitStuff_Pall, v2 + new Vector2(387,252), true, 0f));

                // The table and its two decorations all pass 15, like the cafe table decorations.
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Bostad_KaninPawBord, v2 + new Vector2(409,234), true, 15f));
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Indoors_Bordsdeko_BookPile02, v2 + new Vector2(407, 256), true, 15f));
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Indoors_Bordsdeko_Papper02, v2 + new Vector2(404,244), true, 15f));

                // The four jars form two pairs, at x 241/264 and 363/386, each pair 23 pixels
                // apart on the same row y 290.
                xDynamicObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_Jar, v2 + new Vector2(241, 290), true, 0f));
                xDynamicObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_Jar, v2 + new Vector2(264, 290), true, 0f));
                xDynamicObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_Jar, v2 + new Vector2(363, 290), true, 0f));
                xDynamicObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_Jar, v2 + new Vector2(386, 290), true, 0f));

                // This reassignment moves the following props into the 17000 room.
                v2 = new Vector2(17000, 0);
                // The two beds share x 396 and are 23 apart, at y 187 and 210.
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Indoors_Bed_small02_left, v2 + new Vector2(396,187), true, 0f));
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Indoors_Bed_small02_left, v2 + new Vector2(396,210), true, 0f));
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Indoors_TDD_Chess, v2 + new Vector2(390,259), true, 0f));
                // The table at (235,207) has its cloth and flower at (251,215), which is table +
                // (16,8). Both decorations pass the paired values 20 and 21.
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Indoors_TDD_Table01, v2 + new Vector2(235,207), true, 0f));
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Indoors_Bordsdeko_Duk02, v2 + new Vector2(251,215), true, 20f));
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Indoors_Bordsdeko_Flower02, v2 + new Vector2(251,215), true, 21f));
                // The four place settings sit in two columns, right-facing at x 242 and
                // left-facing at x 258, with rows about 21 apart.
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Indoors_Bordsdeko_Dukning01_Right, v2 + new Vector2(242, 204), true, 21f));
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Indoors_Bordsdeko_Dukning01_Right, v2 + new Vector2(242, 225), true, 21f));
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Indoors_Bordsdeko_Dukning01_Left, v2 + new Vector2(258, 202), true, 21f));
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Indoors_Bordsdeko_Dukning01_Left, v2 + new Vector2(258, 223), true, 21f));

                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Indoors_SitStuff_Pall, v2 + new Vector2(368, 267), true, 0f));
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Indoors_SitStuff_Pall, v2 + new Vector2(413, 260), true, 0f));
                // The chairs around the table follow the same scheme as in the first home:
                // right-facing on the left side at x 225 to 227 and left-facing on the right at x
                // 271 to 272.
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Indoors_SitStuff_WoodenChairRight, v2 + new Vector2(225, 211), true, 0f));
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Indoors_SitStuff_WoodenChairRight, v2 + new Vector2(227, 235), true, 0f));
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Indoors_SitStuff_WoodenChairLeft, v2 + new Vector2(271, 210), true, 0f));
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Indoors_SitStuff_WoodenChairLeft, v2 + new Vector2(272, 232), true, 0f));

                // This object belongs to the area outside HQ, at 19000 + (217,575) = (19217,575),
                // inside that area's 825 by 633 partition.
                xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Unique_EvergrindCity_OutsideHQMurbit, new Vector2(19000, 0) + new Vector2(217, 575), true, 0f));
            }
            #endregion

            #region Bushes
            // The bush helpers add into both lists, so they need the static and the dynamic list.
            AddBushRows(new Vector2(1290, 914), 4, 3, 1, xStaticObjectsList, xDynamicObjectsList);
            // All four row calls pass 1 as their fourth argument, the same value AddLotsOfBushes
            // receives as its first.
            AddBushRows(new Vector2(900, 950), 5, 1, 1, xStaticObjectsList, xDynamicObjectsList);
            // This call and the next place rows near x 1494 to 1514 and y 272 to 358, east of the
            // channel.
            AddBushRows(new Vector2(1494, 358), 3, 2, 1, xStaticObjectsList, xDynamicObjectsList);
            AddBushRows(new Vector2(1514, 272), 2, 2, 1, xStaticObjectsList, xDynamicObjectsList);

            // Each position here gets one bush, passed as a single array.
            List<Vector2> lsbPropPos = new List<Vector2>();
            // These four positions form a diamond around (601,947): two at y 941 and two at y 954.
            lsbPropPos.Add(new Vector2(565, 941));
            lsbPropPos.Add(new Vector2(638, 941));
            lsbPropPos.Add(new Vector2(587, 954));
            lsbPropPos.Add(new Vector2(618, 954));
            // This run curves from (166,691) down to (179,795) along the west side of the fountain
            // inside the park.
            lsbPropPos.Add(new Vector2(166, 691));
            lsbPropPos.Add(new Vector2(148, 711));
            lsbPropPos.Add(new Vector2(141, 736));
            lsbPropPos.Add(new Vector2(146, 758));
            lsbPropPos.Add(new Vector2(159, 780));
            lsbPropPos.Add(new Vector2(179, 795));
            // These positions form two rows inside the park. The upper row starts at (260,691) and
            // ends at y 721, and the lower row lies at y 781 to 795. The last three of each row
            // are 27 to 28 apart.
            lsbPropPos.Add(new Vector2(260, 691));
            lsbPropPos.Add(new Vector2(276, 712));
            lsbPropPos.Add(new Vector2(303, 721));
            lsbPropPos.Add(new Vector2(330, 721));
            lsbPropPos.Add(new Vector2(357, 721));
            lsbPropPos.Add(new Vector2(251, 795));
            lsbPropPos.Add(new Vector2(275, 785));
            lsbPropPos.Add(new Vector2(303, 781));
            lsbPropPos.Add(new Vector2(330, 781));
            lsbPropPos.Add(new Vector2(358, 781));
            // The list is turned into an array for the call. Each entry gets its own bush.
            AddLotsOfBushes(1, xStaticObjectsList, xDynamicObjectsList, lsbPropPos.ToArray());
            #endregion

            //Main stuff
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Buildings_EvergrindCity_Dojo, new Vector2(260, 206), true, 0f,2));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Buildings_EvergrindCity_School, new Vector2(488, 277), true, 0f,2));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Buildings_EvergrindCity_Hatstore, new Vector2(478, 692), true, 0f));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Buildings_EvergrindCity_Cafe, new Vector2(886, 893), true, 0f));
            // CafeTop passes 3 and sits at (923,763). The roof door lands near it at (958,775),
            // and the roof return trigger is at (938,761).
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Buildings_EvergrindCity_CafeTop, new Vector2(923, 763), true, 0f,3));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Buildings_EvergrindCity_Home03, new Vector2(1274, 867), true, 0f));
            // The blacksmith building stands near the watertank (943,591), the weapon bucket
            // (1053,625) and the crate and barrel at x 926 to 927.
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Buildings_EvergrindCity_Blacksmith, new Vector2(970, 597), true, 0f));
            // The library, Home02 and Home05 pass false where the other buildings pass true.
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Buildings_EvergrindCity_Library, new Vector2(1062, 334), false, 0f));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Buildings_EvergrindCity_Home02, new Vector2(1279, 614), false, 0f));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Buildings_EvergrindCity_Home05, new Vector2(1514, 142), false, 0f));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Buildings_EvergrindCity_Home04, new Vector2(1514, 701), true, 0f));
            // These two lampposts pass 2 and stand at y 366, just above the ledge boxes that start
            // at y 374 and 383.
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Lamppost, new Vector2(73, 366), true, 0f,2));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Lamppost, new Vector2(177, 366), true, 0f,2));
            // The outdoor lampposts come in pairs about x 782: (702,863) at y 548 and (710,854) at
            // y 841. That is the x of spawns 3 and 4.
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Lamppost, new Vector2(702, 548), true, 0f));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Lamppost, new Vector2(863, 548), true, 0f));
            // This pair marks the ends of the channel crossing, at y 419 and 544 around the open
            // stretch from y 428 to 517.
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Lamppost, new Vector2(1508, 544), true, 0f));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Lamppost, new Vector2(1508, 419), true, 0f));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Lamppost, new Vector2(710, 841), true, 0f));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Lamppost, new Vector2(854, 841), true, 0f));
            // Most flowers line y 427 to 430, just below the ledge boxes that end at y 421. The
            // rest sit near the bottom buildings at y 953 and in the park.
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Decorative_Flowers01, new Vector2(182, 427), true, 0f));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Decorative_Flowers01, new Vector2(250, 510), true, 0f));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Decorative_Flowers01, new Vector2(269, 427), true, 0f));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Decorative_Flowers01, new Vector2(631, 428), true, 0f));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Decorative_Flowers01, new Vector2(718, 428), true, 0f));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Decorative_Flowers01, new Vector2(847, 427), true, 0f));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Decorative_Flowers01, new Vector2(954, 427), true, 0f));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Decorative_Flowers01, new Vector2(1259, 429), true, 0f));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Decorative_Flowers01, new Vector2(1522, 430), true, 0f));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Decorative_Flowers01, new Vector2(1190, 953), true, 0f));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Decorative_Flowers01, new Vector2(1064, 953), true, 0f));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Decorative_Flowers01, new Vector2(555, 723), true, 0f));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Decorative_Flowers02, new Vector2(226, 428), true, 0f));
            // This flower at (20,540) lies within the west wall's x range, below the west gap.
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Decorative_Flowers02, new Vector2(20, 540), true, 0f));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Decorative_Flowers02, new Vector2(158, 510), true, 0f));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Decorative_Flowers02, new Vector2(675, 429), true, 0f));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Decorative_Flowers02, new Vector2(1185, 429), true, 0f));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Decorative_Flowers02, new Vector2(1522, 505), true, 0f));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Decorative_Flowers02, new Vector2(1129, 953), true, 0f));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Decorative_Flowers02, new Vector2(476, 722), true, 0f));
            // The sword and shield bushes pass 2 and stand at x 56 and 183, y 170, on either side
            // of the arena exit at x 99 to 157.
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Bush_Sword, new Vector2(56, 170), true, 0f,2));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Bush_Shield, new Vector2(183, 170), true, 0f,2));
            // The four market stalls share y 441 at x 312, 404, 487 and 567, below the ledge.
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Market_Fish, new Vector2(404,441), true, 0f));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Market_Hag, new Vector2(312, 441), true, 0f));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Market_Maps, new Vector2(487, 441), true, 0f));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Market_Hair, new Vector2(567, 441), true, 0f));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Bigprops_Librarysign, new Vector2(1324, 412), true, 0f));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Bigprops_Lina, new Vector2(1269, 710), true, 0f));
            // These cafe tables and chairs on layer 3 stand on the cafe roof. They are only
            // reached through the roof door with layer 3.
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Cafe_Table03, new Vector2(1029, 737), true, 0f,3));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Cafe_Table02, new Vector2(938, 813), true, 0f,3));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Cafe_Chair02Down, new Vector2(946, 805), true, 0f,3));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Cafe_Chair02Left, new Vector2(971, 820), true, 0f,3));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Cafe_Chair02Right, new Vector2(926, 820), true, 0f,3));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Cafe_Chair01Down, new Vector2(1037, 727), true, 0f,3));
            // The practice target passes 2 and stands at (257,230), inside the dojo yard outline.
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Misc_Practicetarget, new Vector2(257, 230), true, 0f,2));
            // The first two trees pass 2 and stand in the upper area. All other trees stay on the
            // default layer.
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_Tree01, new Vector2(457,125), true, 0f,2));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_Tree02, new Vector2(511, 159), true, 0f,2));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_Tree03, new Vector2(905, 627), true, 0f));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_Tree04, new Vector2(1083, 162), true, 0f));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_Tree05, new Vector2(1520, 819), true, 0f));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_Tree04, new Vector2(1613, 837), true, 0f));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_Tree03, new Vector2(1544, 875), true, 0f));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_Tree01, new Vector2(1609, 956), true, 0f));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_Tree01, new Vector2(124, 853), true, 0f));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_Tree02, new Vector2(321, 853), true, 0f));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Misc_Weaponbucket, new Vector2(1053, 625), true, 0f));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Misc_Watertank, new Vector2(943, 591), true, 0f));
            xDynamicObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_Crate, new Vector2(927, 570), true, 0f));
            xDynamicObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_Barrel, new Vector2(926, 543), true, 0f));
            // This crate passes 2 and goes into the dynamic list, so dynamic props also take a
            // layer.
            xDynamicObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_Crate, new Vector2(960, 324), true, 0f,2));
            // This stump sits at (899,322), in the upper area west of its east wall at x 1016.
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_TreeStump01, new Vector2(899, 322), true, 0f, 2));
            // This stump passes layer 1 explicitly, while the one above passes 2.
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_TreeStump01, new Vector2(1526, 322), true, 0f, 1));
            // The jars near Home02 at (1279,614) are 23 apart like the indoor jar pairs, with a
            // third at (1393,658).
            xDynamicObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_Jar, new Vector2(1292, 624), true, 0f));
            xDynamicObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_Jar, new Vector2(1315, 624), true, 0f));
            xDynamicObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_Jar, new Vector2(1393, 658), true, 0f));
            // The fence is placed at (199,199), 4 pixels right of the yard outline's corner at
            // (195,199).
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._UniqueShit_Evergrind_Dojofence, new Vector2(199, 199), true, 0f, 2));
            // The park fence at (65,546) lies just inside the park outline's corner at (50,544).
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._UniqueShit_Evergrind_Parkfence, new Vector2(65, 546), true, 0f));
            // Benches come in pairs, at x 74/139 and 266/333 on y 556 inside the top fence, and at
            // 106 and 303 on y 881.
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Misc_Parkbench, new Vector2(74, 556), true, 0f));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Misc_Parkbench, new Vector2(139, 556), true, 0f));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Misc_Parkbench, new Vector2(266, 556), true, 0f));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Misc_Parkbench, new Vector2(333, 556), true, 0f));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Misc_Parkbench, new Vector2(106, 881), true, 0f));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Misc_Parkbench, new Vector2(303, 881), true, 0f));
            // The eight park bushes form two squares. The upper one is at x 166/252 and y 619/661,
            // and the lower one at x 170/246 and y 837/880.
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Misc_Parkbush, new Vector2(166, 619), true, 0f));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Misc_Parkbush, new Vector2(252, 619), true, 0f));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Misc_Parkbush, new Vector2(252, 661), true, 0f));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Misc_Parkbush, new Vector2(166, 661), true, 0f));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Misc_Parkbush, new Vector2(170, 837), true, 0f));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Misc_Parkbush, new Vector2(246, 837), true, 0f));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Misc_Parkbush, new Vector2(246, 880), true, 0f));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Misc_Parkbush, new Vector2(170, 880), true, 0f));            
            // The garden at (417,827) matches the collider box (411,828,113,102), so the prop and
            // its walls line up.
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._UniqueShit_Evergrind_Alchemygarden, new Vector2(417, 827), true, 0f));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._UniqueShit_Evergrind_Fountain, new Vector2(184, 715), true, 0f));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._UniqueShit_Evergrind_ParkFlowers_TopRight, new Vector2(284, 616), true, 0f));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._UniqueShit_Evergrind_ParkFlowers_TopLeft, new Vector2(89, 612), true, 0f));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._UniqueShit_Evergrind_ParkFlowers_Bottom, new Vector2(79, 927), true, 0f));
            // The MurbitA props at x 1652 and x 0, both at y 507, sit at the bottom of the east
            // and west exit gaps.
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Unique_EvergrindCity_MurbitA, new Vector2(1652, 507), true, 0f));
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Unique_EvergrindCity_MurbitA, new Vector2(0, 507), true, 0f));
            // MurbitB at (0,998) sits at the lower end of the west wall, which reaches the bound
            // at y 1037.
            xStaticObjectsList.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Unique_EvergrindCity_MurbitB, new Vector2(0, 998), true, 0f));
            #endregion #region StaticObjects

            // Everything is attached by reference, so this returns one complete blueprint. Some of
            // the static fields set above (afCurrentHeightLayers, lxCurrentSC) still point at this
            // zone's data after the return.
            return (xLoadedLvlMap);
        }
    }
}
