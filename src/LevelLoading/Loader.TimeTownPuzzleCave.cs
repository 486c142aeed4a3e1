/*
 * Builds level blueprints for the five puzzle-cave rooms. Each static method fills a fresh
 * LevelBlueprint with zone identity, background sprites, bounds, partitions, exits and spawn
 * points, then loads collision data. Every method first resets the shared static fields
 * afCurrentHeightLayers, v2CurrentColliderOffset and lxCurrentSC, so values left by an earlier
 * call are cleared before loading starts. The blueprint and LoadCollidersFromFile are given the
 * same collider list object. Rooms link through zoning fields whose trailing number lines up with
 * a spawn point placed beside the matching return exit in the target room. Rooms with a past layer
 * place it 10000 units below the present one.
 */
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using SoG;

namespace LevelLoading
{
    public partial class Loader
    {
        /// <summary>
        /// Builds the single-layer battle room; the other rooms in this file follow the same step
        /// order, and later comments note where they differ.
        /// </summary>
        public static LevelBlueprint GetZone_TimeTown_PuzzleCave_BattleRoom()
        {
            // afCurrentHeightLayers stays null until after the collider file has been read, so any
            // code that reads it during LoadCollidersFromFile sees null rather than an earlier
            // room's heights.
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;
            LevelBlueprint levelInfo = new LevelBlueprint();

            List<LevelBlueprint.LevelObjectBlueprint> lxStaticLevelObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> lxDynamicLevelObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<SoG.Collider> lxSC = new List<Collider>();
            // lxCurrentSC now refers to this room's collider list, the same object later stored as
            // lxInvisibleWalls and passed to LoadCollidersFromFile.
            lxCurrentSC = lxSC;

            levelInfo.enZone = Level.ZoneEnum.TimeTown_PuzzleCave_BattleRoom;
            levelInfo.sDialogueFiles = "TaiMingPart2";
            levelInfo.enRegion = Level.WorldRegion.TimeTempleInner;
            levelInfo.sMenuBackground = "bg12_taiming_present";
            levelInfo.sDefaultMusic = "PuzzleWorld";
            levelInfo.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>() { new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone016_TimeTemple/PuzzleCave_BattleRoomPresent", new Vector2(0, 0)) };
            // The blueprint keeps a reference to lxSC, not a copy, so colliders added by
            // LoadCollidersFromFile below still end up in lxInvisibleWalls even though this
            // assignment comes first.
            levelInfo.lxInvisibleWalls = lxSC;
            levelInfo.recLevelBounds = new Rectangle(0, 0, 640, 360);
            // A single partition covers exactly the level bounds, 640 by 360 from the origin.
            levelInfo.lxLevelPartitions.Add(new Level.LevelPartition(levelInfo.recLevelBounds, true, Level.LevelPartition.ReverbSetting.Normal));
            // This exit strip spans x 419 to 471 and y 325 to 331; spawn point 0 at (446, 321)
            // sits centred just above it.
            levelInfo.lxZoningFields.Add(new Level.ZoningField(new Rectangle(419, 325, 52, 6), Level.ZoneEnum.TimeTown_PuzzleCave_StatueRoom, 1));
            // The trailing 0 lines up with PhaseShift's spawn 0 at (680, 349), which sits beside
            // PhaseShift's own exit back to this room; PhaseShift's exit here passes 1, matching
            // spawn 1 at (38, 205) next to this strip.
            levelInfo.lxZoningFields.Add(new Level.ZoningField(new Rectangle(27, 182, 6, 41), Level.ZoneEnum.TimeTown_PuzzleCave_PhaseShift, 0));
            // Five slots are allocated but only the first two are set, so the rest stay at the
            // default Vector2 of (0, 0).
            levelInfo.av2SpawnPoint = new Vector2[5];
            levelInfo.av2SpawnPoint[0] = new Vector2(446, 321);
            levelInfo.av2SpawnPoint[1] = new Vector2(38, 205);

            // Offset (0, 0) keeps the loaded colliders in the same coordinates as the background
            // sprite drawn at (0, 0).
            LoadCollidersFromFile("Bkg/Zone016_TimeTemple/PuzzleCave_BattleRoomPresent.col", lxSC, new Vector2(0, 0), 0);
            levelInfo.aiLayerDefaultHeight = new int[2] { 0, 400 };
            // Converts the heights into a new float array, here { 0f, 400f }; ToArray builds a
            // separate array, so later edits to aiLayerDefaultHeight do not reach
            // afCurrentHeightLayers.
            afCurrentHeightLayers = levelInfo.aiLayerDefaultHeight.Select(i => (float)i).ToArray();
            // All six entries are 1, unlike PhaseShift and FallingPuzzle, where entry 1 is 2.
            levelInfo.aiSpawnColliderLayer = new int[6] { 1, 1, 1, 1, 1, 1 };
            // Both object lists stay empty, so this room places no static or dynamic objects
            // through the blueprint.
            levelInfo.lxStaticLevelObjects = lxStaticLevelObjects;
            levelInfo.lxDynamicLevelObjects = lxDynamicLevelObjects;

            return levelInfo;
        }

        /// <summary>
        /// Unlike BattleRoom, this room has a present and a past layer, with the past one shifted
        /// 10000 units down in its sprite, colliders and partition.
        /// </summary>
        public static LevelBlueprint GetZone_TimeTown_PuzzleCave_PhaseShift()
        {
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;
            LevelBlueprint levelInfo = new LevelBlueprint();

            List<LevelBlueprint.LevelObjectBlueprint> lxStaticLevelObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> lxDynamicLevelObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<SoG.Collider> lxSC = new List<Collider>();
            lxCurrentSC = lxSC;

            levelInfo.enZone = Level.ZoneEnum.TimeTown_PuzzleCave_PhaseShift;
            levelInfo.sDialogueFiles = "TaiMingPart2";
            levelInfo.enRegion = Level.WorldRegion.TimeTempleInner;
            levelInfo.sMenuBackground = "bg12_taiming_present";
            levelInfo.sDefaultMusic = "";
            levelInfo.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>() { new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone016_TimeTemple/PuzzleCave_PhaseShiftPresent", new Vector2(0, 0)), new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone016_TimeTemple/PuzzleCave_PhaseShiftPast", new Vector2(0, 10000)) };
            levelInfo.lxInvisibleWalls = lxSC;
            // The bounds start at (60, -60) and span 657 by 528, so they cover x 60 to 717 and y
            // -60 to 468.
            levelInfo.recLevelBounds = new Rectangle(60, -60, 657, 528);
            levelInfo.lxLevelPartitions.Add(new Level.LevelPartition(levelInfo.recLevelBounds, true, Level.LevelPartition.ReverbSetting.Normal));
            // The past partition repeats the bounds shifted 10000 down: -60 + 10000 = 9940, with
            // the same width and height. It passes false where the present partition passes true.
            levelInfo.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(60, 9940, 657, 528), false, Level.LevelPartition.ReverbSetting.Normal));
            levelInfo.lxZoningFields.Add(new Level.ZoningField(new Rectangle(694, 330, 6, 37), Level.ZoneEnum.TimeTown_PuzzleCave_BattleRoom, 1));
            // The trailing 0 matches Apfest's spawn 0 at (320, 456), which sits just above
            // Apfest's bottom exit back to this room.
            levelInfo.lxZoningFields.Add(new Level.ZoningField(new Rectangle(146, 93, 35, 6), Level.ZoneEnum.TimeTown_PuzzleCave_Apfest, 0));
            levelInfo.av2SpawnPoint = new Vector2[5];
            levelInfo.av2SpawnPoint[0] = new Vector2(680, 349);
            levelInfo.av2SpawnPoint[1] = new Vector2(163, 106);

            LoadCollidersFromFile("Bkg/Zone016_TimeTemple/PuzzleCave_PhaseShiftPresent.col", lxSC, Vector2.Zero, 0);
            // Both collider files go into the same lxSC list; the past set is offset by (0, 10000)
            // to match the past sprite, far below the present bounds, which end at y 468.
            LoadCollidersFromFile("Bkg/Zone016_TimeTemple/PuzzleCave_PhaseShiftPast.col", lxSC, new Vector2(0, 10000), 0);
            // Both layer heights are 0 here, compared with { 0, 400 } in BattleRoom.
            levelInfo.aiLayerDefaultHeight = new int[2] { 0, 0 };
            afCurrentHeightLayers = levelInfo.aiLayerDefaultHeight.Select(i => (float)i).ToArray();
            // Entry 1 is 2, while every other entry is 1.
            levelInfo.aiSpawnColliderLayer = new int[6] { 1, 2, 1, 1, 1, 1 };
            levelInfo.lxStaticLevelObjects = lxStaticLevelObjects;
            levelInfo.lxDynamicLevelObjects = lxDynamicLevelObjects;

            return levelInfo;
        }

        public static LevelBlueprint GetZone_TimeTown_PuzzleCave_FallingPuzzle()
        {
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;
            LevelBlueprint levelInfo = new LevelBlueprint();

            List<LevelBlueprint.LevelObjectBlueprint> lxStaticLevelObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> lxDynamicLevelObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<SoG.Collider> lxSC = new List<Collider>();
            lxCurrentSC = lxSC;

            levelInfo.enZone = Level.ZoneEnum.TimeTown_PuzzleCave_FallingPuzzle;
            levelInfo.sDialogueFiles = "TaiMingPart2";
            levelInfo.enRegion = Level.WorldRegion.TimeTempleInner;
            levelInfo.sMenuBackground = "bg12_taiming_present";
            levelInfo.sDefaultMusic = "PuzzleWorld";
            levelInfo.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>() { new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone016_TimeTemple/PuzzleCave_RamlingPresent", new Vector2(0, 0)), new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone016_TimeTemple/PuzzleCave_RamlingPast", new Vector2(0, 10000))};
            levelInfo.lxInvisibleWalls = lxSC;
            // The bounds cover y -50 to 360, 410 tall. The past partition below is 360 tall from y
            // 10000, matching only the part of these bounds from y 0 down.
            levelInfo.recLevelBounds = new Rectangle(0, -50, 640, 410);
            levelInfo.lxLevelPartitions.Add(new Level.LevelPartition(levelInfo.recLevelBounds, true, Level.LevelPartition.ReverbSetting.Normal));
            levelInfo.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(0, 10000, 640, 360), false, Level.LevelPartition.ReverbSetting.Normal));
            // The trailing 1 lines up with Apfest's spawn 1 at (320, 222), just below Apfest's
            // exit strip to this room at x 303 to 338.
            levelInfo.lxZoningFields.Add(new Level.ZoningField(new Rectangle(419, 350, 52, 6), Level.ZoneEnum.TimeTown_PuzzleCave_Apfest, 1));
            // This exit strip is 8 tall rather than 6. The trailing 0 matches End's spawn 0 at
            // (315, 717) beside End's bottom exit, and End's exit here passes 1, matching spawn 1
            // at (141, 98) just below this strip's y 83 to 91.
            levelInfo.lxZoningFields.Add(new Level.ZoningField(new Rectangle(124, 83, 35, 8), Level.ZoneEnum.TimeTown_PuzzleCave_End, 0));
            levelInfo.av2SpawnPoint = new Vector2[5];
            levelInfo.av2SpawnPoint[0] = new Vector2(446, 344);
            levelInfo.av2SpawnPoint[1] = new Vector2(141, 98);

            LoadCollidersFromFile("Bkg/Zone016_TimeTemple/PuzzleCave_RamlingPresent.col", lxSC, Vector2.Zero, 0);
            LoadCollidersFromFile("Bkg/Zone016_TimeTemple/PuzzleCave_RamlingPast.col", lxSC, new Vector2(0, 10000), 0);
            // The heights { 0, 32 } become { 0f, 32f } in afCurrentHeightLayers.
            levelInfo.aiLayerDefaultHeight = new int[2] { 0, 32 };
            afCurrentHeightLayers = levelInfo.aiLayerDefaultHeight.Select(i => (float)i).ToArray();
            levelInfo.aiSpawnColliderLayer = new int[6] { 1, 2, 1, 1, 1, 1 };
            levelInfo.lxStaticLevelObjects = lxStaticLevelObjects;
            levelInfo.lxDynamicLevelObjects = lxDynamicLevelObjects;

            return levelInfo;
        }

        public static LevelBlueprint GetZone_TimeTown_PuzzleCave_Apfest()
        {
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;
            LevelBlueprint levelInfo = new LevelBlueprint();

            List<LevelBlueprint.LevelObjectBlueprint> lxStaticLevelObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> lxDynamicLevelObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<SoG.Collider> lxSC = new List<Collider>();
            lxCurrentSC = lxSC;

            levelInfo.enZone = Level.ZoneEnum.TimeTown_PuzzleCave_Apfest;
            levelInfo.sDialogueFiles = "TaiMingPart2";
            levelInfo.enRegion = Level.WorldRegion.TimeTempleInner;
            levelInfo.sMenuBackground = "bg12_taiming_present";
            levelInfo.sDefaultMusic = "PuzzleWorld";
            levelInfo.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>() { new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone016_TimeTemple/PuzzeCave_ApfestPresent", new Vector2(0, 0)) };
            levelInfo.lxInvisibleWalls = lxSC;
            levelInfo.recLevelBounds = new Rectangle(0, 0, 640, 486);
            levelInfo.lxLevelPartitions.Add(new Level.LevelPartition(levelInfo.recLevelBounds, true, Level.LevelPartition.ReverbSetting.Normal));
            // This adds a partition at y 10000 of the same 640 by 486 size; this room loads no
            // sprite or collider file at that offset.
            levelInfo.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(0, 10000, 640, 486), false, Level.LevelPartition.ReverbSetting.Normal));
            // This exit strip spans x 294 to 346 at the bottom edge, y 462 to 468; spawn 0 at
            // (320, 456) is centred just above it.
            levelInfo.lxZoningFields.Add(new Level.ZoningField(new Rectangle(294, 462, 52, 6), Level.ZoneEnum.TimeTown_PuzzleCave_PhaseShift, 1));
            levelInfo.lxZoningFields.Add(new Level.ZoningField(new Rectangle(303, 210, 35, 6), Level.ZoneEnum.TimeTown_PuzzleCave_FallingPuzzle, 0));
            levelInfo.av2SpawnPoint = new Vector2[5];
            levelInfo.av2SpawnPoint[0] = new Vector2(320, 456);
            levelInfo.av2SpawnPoint[1] = new Vector2(320, 222);

            LoadCollidersFromFile("Bkg/Zone016_TimeTemple/PuzzleCave_ApfestPresent.col", lxSC, Vector2.Zero, 0);
            levelInfo.aiLayerDefaultHeight = new int[2] { 0, 400 };
            afCurrentHeightLayers = levelInfo.aiLayerDefaultHeight.Select(i => (float)i).ToArray();
            levelInfo.aiSpawnColliderLayer = new int[6] { 1, 1, 1, 1, 1, 1 };
            levelInfo.lxStaticLevelObjects = lxStaticLevelObjects;
            levelInfo.lxDynamicLevelObjects = lxDynamicLevelObjects;

            return levelInfo;
        }

        public static LevelBlueprint GetZone_TimeTown_PuzzleCave_End()
        {
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;
            LevelBlueprint levelInfo = new LevelBlueprint();

            List<LevelBlueprint.LevelObjectBlueprint> lxStaticLevelObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> lxDynamicLevelObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<SoG.Collider> lxSC = new List<Collider>();
            lxCurrentSC = lxSC;

            levelInfo.enZone = Level.ZoneEnum.TimeTown_PuzzleCave_End;
            levelInfo.sDialogueFiles = "TaiMingPart2";
            levelInfo.enRegion = Level.WorldRegion.TimeTempleInner;
            levelInfo.sMenuBackground = "bg12_taiming_present";
            levelInfo.sDefaultMusic = "Stop";
            levelInfo.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>() { new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone016_TimeTemple/PuzzleCave_EndPresent", new Vector2(0, 0)), new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone016_TimeTemple/PuzzleCave_EndPresent_Foreground", new Vector2(0, 0)) };
            levelInfo.lxInvisibleWalls = lxSC;
            // The bounds start at y 83 and run 657 tall to y 740; the room's one exit lies along
            // the bottom at y 733 to 740.
            levelInfo.recLevelBounds = new Rectangle(0, 83, 640, 657);
            // The one partition passes false, while the present partitions of the other rooms in
            // this file pass true.
            levelInfo.lxLevelPartitions.Add(new Level.LevelPartition(levelInfo.recLevelBounds, false, Level.LevelPartition.ReverbSetting.Normal));
            // The trailing 1 lines up with FallingPuzzle's spawn 1 at (141, 98), just below
            // FallingPuzzle's exit strip to this room.
            levelInfo.lxZoningFields.Add(new Level.ZoningField(new Rectangle(281, 733, 68, 7), Level.ZoneEnum.TimeTown_PuzzleCave_FallingPuzzle, 1));
            levelInfo.av2SpawnPoint = new Vector2[5];
            levelInfo.av2SpawnPoint[0] = new Vector2(315, 717);
            levelInfo.av2SpawnPoint[1] = new Vector2(320, 222);

            LoadCollidersFromFile("Bkg/Zone016_TimeTemple/PuzzleCave_End.col", lxSC, Vector2.Zero, 0);
            // The .gsf file is registered through the indexer, keyed by its path, with offset (0,
            // 0), after the colliders are loaded.
            levelInfo.dsv2ElmevoSpriteFiles["Bkg/Zone016_TimeTemple/PuzzleCave_End.gsf"] = new Vector2(0, 0);
            levelInfo.aiLayerDefaultHeight = new int[2] { 0, 400 };
            afCurrentHeightLayers = levelInfo.aiLayerDefaultHeight.Select(i => (float)i).ToArray();
            levelInfo.aiSpawnColliderLayer = new int[6] { 1, 1, 1, 1, 1, 1 };
            levelInfo.lxStaticLevelObjects = lxStaticLevelObjects;
            levelInfo.lxDynamicLevelObjects = lxDynamicLevelObjects;

            return levelInfo;
        }
    }
}
