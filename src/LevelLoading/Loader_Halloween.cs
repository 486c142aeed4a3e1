/*
 * Builds and returns the layout of one forest zone made of several areas laid side by side on one
 * horizontal axis: the main map at x 0, two caves at x 2500 and 5000, and a house interior at x
 * 7500. The same offsets place each area's background, lighting partition, colliders and objects,
 * and phasing fields move the player between the areas. The method first resets the static loader
 * fields afCurrentHeightLayers and v2CurrentColliderOffset and points lxCurrentSC at this zone's
 * wall list. Only the main map's tint depends on a session flag; everything else is fixed.
 */
namespace LevelLoading
{
    using Microsoft.Xna.Framework;
    using SoG;
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;

    public partial class Loader
    {
        /// <summary>
        /// Builds a new blueprint on every call. It reads Program.game.xGameSessionData, so a game
        /// session must exist before it is called.
        /// </summary>
        public static LevelBlueprint GetZone_HalloweenForest01()
        {
            // Clears the shared static loader fields so this zone starts with no height layers and
            // no collider offset.
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;
            LevelBlueprint levelBlueprint = new LevelBlueprint();
            List<LevelBlueprint.LevelObjectBlueprint> lxStaticLevelObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> lxDynamicLevelObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<Collider> lxInvisibleWalls = new List<Collider>();
            // lxCurrentSC, this local and levelBlueprint.lxInvisibleWalls (set below) all refer to
            // one list, so colliders added through any of them end up in this zone's walls.
            lxCurrentSC = lxInvisibleWalls;
            levelBlueprint.enZone = Level.ZoneEnum.HalloweenForestWest;
            levelBlueprint.sDialogueFiles = "Halloween";
            levelBlueprint.enRegion = Level.WorldRegion.HalloweenForest;
            levelBlueprint.sMenuBackground = "bg05_halloween";
            levelBlueprint.sDefaultMusic = "HalloweenForest";
            levelBlueprint.sZoneName = @"Bkg/Zone008_HalloForest/zonetitle_pumpkin";
            levelBlueprint.sZoneNameTranslationHandle = "zt_pw";
            levelBlueprint.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
            // Each area's background is 2500 units to the right of the previous one. Later areas
            // add a small inner offset, so Grotta2 is drawn at (5161, 57).
            levelBlueprint.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP(@"Bkg/Zone008_HalloForest/Map01_west", new Vector2(0f, 0f)));
            levelBlueprint.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP(@"Bkg/Zone008_HalloForest/Map01_east", new Vector2(1000f, 0f)));
            levelBlueprint.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP(@"Bkg/Zone008_HalloForest/Grottoz/Grotta", new Vector2(2500f, 0f)));
            levelBlueprint.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP(@"Bkg/Zone008_HalloForest/Grottoz/Grotta2", new Vector2(5000f, 0f) + new Vector2(161f, 57f)));
            levelBlueprint.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP(@"Bkg/Zone008_HalloForest/Candywitch/candywitch_bkg", new Vector2(7500f, 0f) + new Vector2(162f, 33f)));
            levelBlueprint.lxInvisibleWalls = lxInvisibleWalls;
            // The bounds are 2338 by 713 (0x922 by 0x2c9) and cover only the main map. The areas
            // at x 2500 and beyond lie outside them and get their own partitions below.
            levelBlueprint.recLevelBounds = new Rectangle(0, 0, 0x922, 0x2c9);
            // XNA's Color * float scales all four channels, alpha included. This default is a dark
            // blue at about 40% opacity (alpha about 102).
            Color tint = new Color(7, 0x12, 0x35) * 0.4f;
            // Without the flag, the main map gets a darker blue at about 60% opacity (alpha about
            // 153), so it looks darker until the flag is set.
            if (!Program.game.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._Halloween_ForestBrightened))
            {
                tint = new Color(6, 14, 0x20) * 0.6f;
            }
            // Only this first partition passes false and uses the flag-dependent tint. It spans
            // exactly the main-map bounds.
            levelBlueprint.lxLevelPartitions.Add(new Level.LevelPartition(levelBlueprint.recLevelBounds, false, Level.LevelPartition.ReverbSetting.Normal, tint));
            // Each area partition is 640 by 360 and starts at its area's offset: 0x9c4 = 2500,
            // 0x1388 = 5000, 0x1d4c = 7500. The two caves get Cave reverb and a lighter fixed
            // tint.
            levelBlueprint.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(0x9c4, 0, 640, 360), true, Level.LevelPartition.ReverbSetting.Cave, new Color(7, 0x12, 0x35) * 0.25f));
            levelBlueprint.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(0x1388, 0, 640, 360), true, Level.LevelPartition.ReverbSetting.Cave, new Color(7, 0x12, 0x35) * 0.25f));
            // The house interior keeps Normal reverb and no tint.
            levelBlueprint.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(0x1d4c, 0, 640, 360), true, Level.LevelPartition.ReverbSetting.Normal, Color.Transparent));
            // East exit: x 0x91b = 2331 plus width 7 ends at 2338, the right edge of the bounds.
            // The wider second rectangle starts at 0x913 = 2323. It covers y 377 to 510.
            levelBlueprint.lxZoningFields.Add(new Level.ZoningField(new Rectangle(0x91b, 0x179, 7, 0x85), new Rectangle(0x913, 0x179, 14, 0x85), Level.ZoneEnum.HalloweenForestEast, 0));
            // West exit at x 0, covering y 285 to 420. It passes 1 as the last argument, where the
            // east exit passes 0.
            levelBlueprint.lxZoningFields.Add(new Level.ZoningField(new Rectangle(0, 0x11d, 7, 0x87), new Rectangle(0, 0x11d, 14, 0x87), Level.ZoneEnum.EvergrindFields_South, 1));
            // Top exit: a strip 61 wide and 10 tall at x 1053 to 1114, built with the
            // single-rectangle overload.
            levelBlueprint.lxZoningFields.Add(new Level.ZoningField(new Rectangle(0x41d, 0, 0x3d, 10), Level.ZoneEnum.HalloweenForest_WailingWoods, 0));
            // The phasing fields come in pairs, and each pair links two areas. This rectangle at
            // (1643, 117) on the main map sends the player into the first cave at (2795, 317).
            levelBlueprint.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(1643, 0x75, 0x2a, 11), new Vector2(2500f, 0f) + new Vector2(295f, 317f), 1));
            // Return from the first cave (rectangle at x 0xabb = 2747) to (0x67d = 1661, 137) on
            // the main map. That point is just below the entry rectangle, which ends at y 128, so
            // the player does not land back inside it.
            levelBlueprint.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(0xabb, 0x14b, 0x4a, 0x11), new Vector2(0x67d, 137f), 1));
            // This rectangle at x 2768 lies inside the first cave and leads on to the second cave
            // at (5325, 267). The second cave is reached only through the first.
            levelBlueprint.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(2768, 0x7e, 0x25, 11), new Vector2(5000f, 0f) + new Vector2(325f, 267f), 1));
            // Return from the second cave (rectangle at x 5296) to (2784, 151), just below the
            // rectangle that leads there, which ends at y 137.
            levelBlueprint.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(5296, 0x11b, 0x34, 12), new Vector2(2784f, 151f), 1));
            // Main map to house: the rectangle at (0x499 = 1177, 0x1cf = 463) leads to (7823,
            // 286).
            levelBlueprint.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(0x499, 0x1cf, 0x1a, 9), new Vector2(7500f, 0f) + new Vector2(323f, 286f), 1));
            // Return from the house (rectangle at x 7798) to (1190, 474), just below the house
            // entrance, which ends at y 472.
            levelBlueprint.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(7798, 0x129, 50, 10), new Vector2(1190f, 474f), 1));
            // Spawn 0 at (25, 347) lies inside the west exit's span, spawn 1 at (2311, 448) beside
            // the east exit, and spawn 3 at (1083, 25) under the top exit. Spawn 2 at (1350, 570)
            // matches none of them.
            levelBlueprint.av2SpawnPoint = new Vector2[4];
            levelBlueprint.av2SpawnPoint[0] = new Vector2(25f, 347f);
            levelBlueprint.av2SpawnPoint[1] = new Vector2(2311f, 448f);
            levelBlueprint.av2SpawnPoint[2] = new Vector2(1350f, 570f);
            levelBlueprint.av2SpawnPoint[3] = new Vector2(1083f, 25f);
            // Holds one entry per spawn point, in the same index order; every spawn point uses
            // layer 1.
            levelBlueprint.aiSpawnColliderLayer = new int[4];
            levelBlueprint.aiSpawnColliderLayer[0] = 1;
            levelBlueprint.aiSpawnColliderLayer[1] = 1;
            levelBlueprint.aiSpawnColliderLayer[2] = 1;
            levelBlueprint.aiSpawnColliderLayer[3] = 1;
            // A single entry that keeps its default value of 0.
            levelBlueprint.aiLayerDefaultHeight = new int[1];
            // The collider files are offset by the same area origin as their backgrounds: 0, 2500,
            // 5000, 7500. The inner sprite offsets such as (161, 57) are not added here, and all
            // of them fill the same wall list.
            LoadCollidersFromFile(@"Bkg/Zone008_HalloForest/hallo01_colliders.col", lxInvisibleWalls, Vector2.Zero, 0);
            LoadCollidersFromFile(@"Bkg/Zone008_HalloForest/hallo_cave01.col", lxInvisibleWalls, new Vector2(2500f, 0f), 0);
            LoadCollidersFromFile(@"Bkg/Zone008_HalloForest/hallo_cave02.col", lxInvisibleWalls, new Vector2(5000f, 0f), 0);
            LoadCollidersFromFile(@"Bkg/Zone008_HalloForest/top.col", lxInvisibleWalls, Vector2.Zero, 0);
            LoadCollidersFromFile(@"Bkg/Zone008_HalloForest/hallo_candywitchhouse.col", lxInvisibleWalls, new Vector2(7500f, 0f), 0);
            // Keyed by file path, so assigning the same path again replaces its position rather
            // than adding a second entry.
            levelBlueprint.dsv2ElmevoSpriteFiles[@"Bkg/Zone008_HalloForest/toptrees.gsf"] = new Vector2(0f, 0f);
            // Object positions are absolute world coordinates. Objects in the cave or house areas
            // add their area's origin, as on the lines that add Vector2(2500f, 0f) and the like.
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Unique_Halloween_Map01Tree, new Vector2(0f, 0f), true, 0f, 1));
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Unique_Halloween_GiantLog, new Vector2(1503f, 408f), true, 0f, 1));
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Unique_Halloween_WitchFenceBot, new Vector2(1049f, 564f), true, 0f, 1));
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Halloween_Well, new Vector2(1255f, 514f), true, 0f, 1));
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Halloween_BigBush, new Vector2(262f, 310f), true, 0f, 1));
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Halloween_BigBush, new Vector2(1056f, 574f), true, 0f, 1));
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Halloween_BigBush, new Vector2(1089f, 574f), true, 0f, 1));
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Halloween_BigBush, new Vector2(1300f, 574f), true, 0f, 1));
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Halloween_BigBush, new Vector2(1277f, 475f), true, 0f, 1));
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Halloween_BigBush, new Vector2(1776f, 414f), true, 0f, 1));
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Halloween_BigBush, new Vector2(1640f, 183f), true, 0f, 1));
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Halloween_BigBush, new Vector2(1825f, 244f), true, 0f, 1));
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Halloween_GhostTree02, new Vector2(1903f, 625f), true, 0f, 1));
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Halloween_SmallSign, new Vector2(1239f, 601f), true, 0f, 1));
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Unique_Halloween_PondWater, new Vector2(1937f, 243f), true, 0f, 1));
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Unique_Halloween_CaveWater, new Vector2(2009f, 226f), true, 0f, 1));
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Unique_Halloween_FirstCaveBot, new Vector2(2500f, 0f) + new Vector2(43f, 226f), true, 0f, 1));
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Unique_Halloween_SecondCaveBot, new Vector2(5000f, 0f) + new Vector2(208f, 251f), true, 0f, 1));
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Halloween_WitchHouse_Bedimedi, new Vector2(7500f, 0f) + new Vector2(390f, 188f), true, 0f, 1));
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Halloween_WitchHouse_Godisbord, new Vector2(7500f, 0f) + new Vector2(220f, 212f), true, 0f, 1));
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Indoors_SitStuff_Pall, new Vector2(7500f, 0f) + new Vector2(245f, 227f), true, 0f, 1));
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Indoors_SitStuff_Pall, new Vector2(7500f, 0f) + new Vector2(250f, 253f), true, 0f, 1));
            // The sparkle positions are relative to (1935, 203), near the pond water placed at
            // (1937, 243). For example, 1935 + 96 and 203 + 79 put this one at (2031, 282).
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles_Halloween01, new Vector2(1935f, 203f) + new Vector2(96f, 79f), true, 0f, 1));
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles_Halloween01, new Vector2(1935f, 203f) + new Vector2(18f, 56f), true, 0f, 1));
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles_Halloween02, new Vector2(1935f, 203f) + new Vector2(136f, 59f), true, 0f, 1));
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles_Halloween02, new Vector2(1935f, 203f) + new Vector2(41f, 94f), true, 0f, 1));
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles_Halloween03, new Vector2(1935f, 203f) + new Vector2(64f, 52f), true, 0f, 1));
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Unique_Generic_WaterSparkles_Halloween03, new Vector2(1935f, 203f) + new Vector2(153f, 85f), true, 0f, 1));
            // Dynamic objects go in their own list. The barrels, jars and crate sit in the house
            // area at x 7500 and up, and the pumpkins sit on the main map.
            lxDynamicLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_Barrel, new Vector2(7500f, 0f) + new Vector2(282f, 141f), true, 0f, 1));
            lxDynamicLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_Barrel, new Vector2(7500f, 0f) + new Vector2(225f, 177f), true, 0f, 1));
            lxDynamicLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_Jar, new Vector2(7500f, 0f) + new Vector2(257f, 133f), true, 0f, 1));
            lxDynamicLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_Jar, new Vector2(7500f, 0f) + new Vector2(306f, 133f), true, 0f, 1));
            lxDynamicLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_Crate, new Vector2(7500f, 0f) + new Vector2(384f, 271f), true, 0f, 1));
            lxDynamicLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_PumpkinA, new Vector2(172f, 345f), true, 0f, 1));
            lxDynamicLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_PumpkinA, new Vector2(683f, 309f), true, 0f, 1));
            lxDynamicLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_PumpkinA, new Vector2(1194f, 167f), true, 0f, 1));
            lxDynamicLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_PumpkinA, new Vector2(1129f, 137f), true, 0f, 1));
            lxDynamicLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_PumpkinA, new Vector2(1497f, 450f), true, 0f, 1));
            lxDynamicLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_PumpkinA, new Vector2(1923f, 400f), true, 0f, 1));
            lxDynamicLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_PumpkinB, new Vector2(277f, 288f), true, 0f, 1));
            lxDynamicLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_PumpkinB, new Vector2(666f, 312f), true, 0f, 1));
            lxDynamicLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_PumpkinB, new Vector2(2116f, 413f), true, 0f, 1));
            lxDynamicLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_PumpkinC, new Vector2(1019f, 149f), true, 0f, 1));
            lxDynamicLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_PumpkinC, new Vector2(1439f, 630f), true, 0f, 1));
            lxDynamicLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_PumpkinC, new Vector2(1888f, 420f), true, 0f, 1));
            // Both object lists are passed in, so the helper adds its bushes directly to the lists
            // this method fills. The position is on the main map.
            AddBushRows_Orange(new Vector2(531f, 307f), 3, 2, 1, lxStaticLevelObjects, lxDynamicLevelObjects);
            AddBushRows_Orange(new Vector2(1120f, 573f), 2, 1, 1, lxStaticLevelObjects, lxDynamicLevelObjects);
            AddBushRows_Orange(new Vector2(1224f, 573f), 3, 1, 1, lxStaticLevelObjects, lxDynamicLevelObjects);
            AddBushRows_Orange(new Vector2(1770f, 521f), 2, 2, 1, lxStaticLevelObjects, lxDynamicLevelObjects);
            AddBushRows_Orange(new Vector2(1982f, 343f), 2, 2, 1, lxStaticLevelObjects, lxDynamicLevelObjects);
            AddBushRows_Orange(new Vector2(2072f, 344f), 2, 2, 1, lxStaticLevelObjects, lxDynamicLevelObjects);
            // The seven positions are listed one by one rather than in rows. Two of them sit near
            // the pond at x 2006 and 2072.
            AddLotsOfBushes_Orange(1, lxStaticLevelObjects, lxDynamicLevelObjects, new Vector2[] { 
            new Vector2(144f, 432f), new Vector2(170f, 442f), new Vector2(200f, 446f), new Vector2(2006f, 391f), new Vector2(2072f, 391f), new Vector2(777f, 606f), new Vector2(793f, 628f)
             });
            // The lists are attached only after the helper calls, so the blueprint gets everything
            // those calls added.
            levelBlueprint.lxStaticLevelObjects = lxStaticLevelObjects;
            levelBlueprint.lxDynamicLevelObjects = lxDynamicLevelObjects;
            return levelBlueprint;
        }
    }
}
