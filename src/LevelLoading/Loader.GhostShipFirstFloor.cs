/*
 * Builds the level blueprints for the ghost ship's open-sea scene and three first-floor rooms.
 * Each builder resets the shared static loader state, points lxCurrentSC at a fresh wall list,
 * fills zone identity and backgrounds, and sets bounds with one partition. Where a room has them,
 * it then adds zoning fields, spawn points and colliders before publishing height layers and
 * returning. A zoning field names a target zone and a spawn index there, and each door's target
 * spawn sits beside the matching return door, so changing one side of a pair needs the matching
 * change on the other.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

using SoG;

namespace LevelLoading
{
    partial class Loader
    {
        /// <summary>
        /// Builds the open-sea scene. It adds no zoning fields and loads no collider file, so its
        /// wall list stays empty; its region is Desert, its zone name empty and its music "Stop".
        /// </summary>
        public static LevelBlueprint GetZone_GhostShip_F0OpenSea()
        {
            // Clears static state left by the previous build before anything else reads it.
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;
            LevelBlueprint retLevelBlueprint = new LevelBlueprint();

            List<LevelBlueprint.LevelObjectBlueprint> allStaticLevelObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> allDynamicLevelObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<Collider> allWalls = new List<Collider>();

            // The shared collider list now refers to this scene's list, which stays empty because
            // nothing adds to it here.
            lxCurrentSC = allWalls;

            retLevelBlueprint.enZone = Level.ZoneEnum.GhostShip_F0OpenSea;
            retLevelBlueprint.sDialogueFiles = "GhostShip";
            retLevelBlueprint.sZoneName = "";
            retLevelBlueprint.enRegion = Level.WorldRegion.Desert;
            retLevelBlueprint.sMenuBackground = "bg14_ghostshipA";
            retLevelBlueprint.sDefaultMusic = "Stop";

            retLevelBlueprint.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
            // Four copies of the sea sprite form a 2x2 grid at x 0 and 640 and y -100 and 260,
            // together covering the 1280-wide bounds.
            retLevelBlueprint.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone018_GhostShip/OpenSea", new Vector2(0, -100)));
            retLevelBlueprint.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone018_GhostShip/OpenSea", new Vector2(0, 260)));
            retLevelBlueprint.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone018_GhostShip/OpenSea", new Vector2(640, -100)));
            retLevelBlueprint.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone018_GhostShip/OpenSea", new Vector2(640, 260)));
            retLevelBlueprint.lxInvisibleWalls = allWalls;

            retLevelBlueprint.recLevelBounds = new Rectangle(0, -30, 1280, 420);
            retLevelBlueprint.recLevelBounds = new Rectangle(0, 0, 1280, 360);
            // The single partition takes the bounds as they stand on this line: 1280x360 from the
            // origin.
            retLevelBlueprint.lxLevelPartitions.Add(new Level.LevelPartition(retLevelBlueprint.recLevelBounds, false, Level.LevelPartition.ReverbSetting.Normal));

            // Only slots 0 and 1 are set; slots 2 to 4 keep Vector2.Zero.
            retLevelBlueprint.av2SpawnPoint = new Vector2[5];
            retLevelBlueprint.av2SpawnPoint[0] = new Vector2(343, 202);
            retLevelBlueprint.av2SpawnPoint[1] = new Vector2(191, 121);

            // Layer 1 sits at 400, as in the boss and battle rooms; the entrance uses 150.
            int[] defaultLayerHeights = new int[2]
            {
                0,
                400
            };
            retLevelBlueprint.aiLayerDefaultHeight = defaultLayerHeights;

            float[] layerHeights = new float[defaultLayerHeights.Length];
            for (int i = 0; i < defaultLayerHeights.Length; ++i) layerHeights[i] = defaultLayerHeights[i];
            // afCurrentHeightLayers gets its own float array, copied element by element from the
            // ints the blueprint keeps.
            afCurrentHeightLayers = layerHeights;

            retLevelBlueprint.aiSpawnColliderLayer = new int[6] { 1, 1, 1, 1, 1, 1 };

            retLevelBlueprint.lxStaticLevelObjects = allStaticLevelObjects;
            retLevelBlueprint.lxDynamicLevelObjects = allDynamicLevelObjects;

            return retLevelBlueprint;
        }

        /// <summary>
        /// Builds the first-floor entrance, the only builder in this file that sets a zone title
        /// sprite and its translation handle. Its bounds start at y 80 and run 750 high, against
        /// 360 for the battle room.
        /// </summary>
        public static LevelBlueprint GetZone_GhostShip_F1InsideEntrance()
        {
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;
            LevelBlueprint retLevelBlueprint = new LevelBlueprint();

            List<LevelBlueprint.LevelObjectBlueprint> allStaticLevelObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> allDynamicLevelObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<Collider> allWalls = new List<Collider>();

            // The loaded walls end up in this list through both lxCurrentSC and lxInvisibleWalls.
            lxCurrentSC = allWalls;

            retLevelBlueprint.enZone = Level.ZoneEnum.GhostShip_F1InsideEntrance;
            retLevelBlueprint.sDialogueFiles = "GhostShip";
            retLevelBlueprint.sZoneName = "Bkg/Zone018_GhostShip/zonetitle";
            retLevelBlueprint.sZoneNameTranslationHandle = "zt_ls";
            retLevelBlueprint.enRegion = Level.WorldRegion.GhostShip;
            retLevelBlueprint.sMenuBackground = "bg14_ghostshipA";
            retLevelBlueprint.sDefaultMusic = "GhostShip";

            retLevelBlueprint.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
            retLevelBlueprint.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone018_GhostShip/Floor01_Room01Entrance", new Vector2(0, 0)));
            retLevelBlueprint.lxInvisibleWalls = allWalls;

            retLevelBlueprint.recLevelBounds = new Rectangle(0, 80, 640, 750);
            retLevelBlueprint.lxLevelPartitions.Add(new Level.LevelPartition(retLevelBlueprint.recLevelBounds, false, Level.LevelPartition.ReverbSetting.Normal));
            
            // The bottom field leads to GhostShip_F4OutOnDeck spawn 2; spawn 0 (320,684) sits just
            // above it at y 699.
            retLevelBlueprint.lxZoningFields.Add(new Level.ZoningField(new Rectangle(291, 699, 57, 7), Level.ZoneEnum.GhostShip_F4OutOnDeck, 2));
            // The two left doors pair with the boss room's right doors. The lower door goes to
            // boss spawn 0 (495,485), beside the boss door at (504,468) that returns here to spawn
            // 1 (149,491). The upper door goes to boss spawn 3 (495,314), beside the boss door at
            // (504,300) that returns to spawn 2 (149,314).
            retLevelBlueprint.lxZoningFields.Add(new Level.ZoningField(new Rectangle(127, 477, 8, 32), Level.ZoneEnum.GhostShip_F1BossRoom, 0));
            retLevelBlueprint.lxZoningFields.Add(new Level.ZoningField(new Rectangle(127, 301, 8, 31), Level.ZoneEnum.GhostShip_F1BossRoom, 3));
            
            retLevelBlueprint.av2SpawnPoint = new Vector2[5];
            retLevelBlueprint.av2SpawnPoint[0] = new Vector2(320, 684);
            retLevelBlueprint.av2SpawnPoint[1] = new Vector2(149, 491);
            retLevelBlueprint.av2SpawnPoint[2] = new Vector2(149, 314);
            retLevelBlueprint.av2SpawnPoint[3] = new Vector2(415, 572);

            // Zero offset, matching the background drawn at the origin.
            LoadCollidersFromFile("Bkg/Zone018_GhostShip/Floor01_Room01Entrance.col", allWalls, Vector2.Zero);

            // Layer 1 is 150 here, lower than the 400 used by the other three builders.
            int[] defaultLayerHeights = new int[2]
            {
                0,
                150
            };
            retLevelBlueprint.aiLayerDefaultHeight = defaultLayerHeights;

            float[] layerHeights = new float[defaultLayerHeights.Length];
            for (int i = 0; i < defaultLayerHeights.Length; ++i) layerHeights[i] = defaultLayerHeights[i];
            afCurrentHeightLayers = layerHeights;

            retLevelBlueprint.aiSpawnColliderLayer = new int[6] { 1, 1, 1, 1, 1, 1 };

            retLevelBlueprint.lxStaticLevelObjects = allStaticLevelObjects;
            retLevelBlueprint.lxDynamicLevelObjects = allDynamicLevelObjects;

            return retLevelBlueprint;
        }
        /// <summary>
        /// Builds the first-floor hub room: two doors on each side and a top exit to the second
        /// floor. Each spawn index is placed beside the door that leads back to the room the player
        /// came from.
        /// </summary>
        public static LevelBlueprint GetZone_GhostShip_F1BossRoom()
        {
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;
            LevelBlueprint retLevelBlueprint = new LevelBlueprint();

            List<LevelBlueprint.LevelObjectBlueprint> allStaticLevelObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> allDynamicLevelObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<Collider> allWalls = new List<Collider>();

            lxCurrentSC = allWalls;

            retLevelBlueprint.enZone = Level.ZoneEnum.GhostShip_F1BossRoom;
            retLevelBlueprint.sDialogueFiles = "GhostShip";
            retLevelBlueprint.enRegion = Level.WorldRegion.GhostShip;
            retLevelBlueprint.sMenuBackground = "bg14_ghostshipA";
            retLevelBlueprint.sDefaultMusic = "GhostShip";

            retLevelBlueprint.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
            retLevelBlueprint.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone018_GhostShip/Floor01_Room02BossRoom", new Vector2(0, 0)));
            retLevelBlueprint.lxInvisibleWalls = allWalls;

            // Bounds are 640x608, taller than the 360 battle room, and one partition covers all of
            // them.
            retLevelBlueprint.recLevelBounds = new Rectangle(0, 0, 640, 608);
            retLevelBlueprint.lxLevelPartitions.Add(new Level.LevelPartition(retLevelBlueprint.recLevelBounds, false, Level.LevelPartition.ReverbSetting.Normal));

            // The right doors return to the entrance at spawns 1 and 2; the left doors lead to the
            // battle room spawn 0 and the puzzle room spawn 1. The narrow field at (307,200) goes
            // up to GhostShip_F2Entrance spawn 0.
            retLevelBlueprint.lxZoningFields.Add(new Level.ZoningField(new Rectangle(504, 468, 9, 28), Level.ZoneEnum.GhostShip_F1InsideEntrance, 1));
            // The battle room's spawn 0 (515,212) is beside its door at (525,198), which leads
            // back here to spawn 1 (143,485), next to this lower-left door.
            retLevelBlueprint.lxZoningFields.Add(new Level.ZoningField(new Rectangle(127, 470, 9, 30), Level.ZoneEnum.GhostShip_F1BattleRoom, 0));
            retLevelBlueprint.lxZoningFields.Add(new Level.ZoningField(new Rectangle(127, 300, 9, 30), Level.ZoneEnum.GhostShip_F1PuzzleRoom, 1));
            retLevelBlueprint.lxZoningFields.Add(new Level.ZoningField(new Rectangle(504, 300, 9, 30), Level.ZoneEnum.GhostShip_F1InsideEntrance, 2));
            retLevelBlueprint.lxZoningFields.Add(new Level.ZoningField(new Rectangle(307, 200, 20, 6), Level.ZoneEnum.GhostShip_F2Entrance, 0));
            
            // Spawns 0 and 3 stand by the right doors at x 495 and spawns 1 and 2 by the left
            // doors at x 143. Spawn 4 (320,217) is just below the top exit at y 200 to 206.
            retLevelBlueprint.av2SpawnPoint = new Vector2[5];
            retLevelBlueprint.av2SpawnPoint[0] = new Vector2(495, 485);
            retLevelBlueprint.av2SpawnPoint[1] = new Vector2(143, 485);
            retLevelBlueprint.av2SpawnPoint[2] = new Vector2(143, 314);
            retLevelBlueprint.av2SpawnPoint[3] = new Vector2(495, 314);
            retLevelBlueprint.av2SpawnPoint[4] = new Vector2(320, 217);

            // One collider file at zero offset covers the whole 608-high room.
            LoadCollidersFromFile("Bkg/Zone018_GhostShip/Floor01_Room02BossRoom.col", allWalls, Vector2.Zero);

            int[] defaultLayerHeights = new int[2]
            {
                0,
                400
            };
            retLevelBlueprint.aiLayerDefaultHeight = defaultLayerHeights;

            float[] layerHeights = new float[defaultLayerHeights.Length];
            for (int i = 0; i < defaultLayerHeights.Length; ++i) layerHeights[i] = defaultLayerHeights[i];
            afCurrentHeightLayers = layerHeights;

            retLevelBlueprint.aiSpawnColliderLayer = new int[6] { 1, 1, 1, 1, 1, 1 };

            retLevelBlueprint.lxStaticLevelObjects = allStaticLevelObjects;
            retLevelBlueprint.lxDynamicLevelObjects = allDynamicLevelObjects;

            return retLevelBlueprint;
        }
        /// <summary>
        /// Builds the first-floor battle room, a single 640x360 room with a right door to the hub
        /// and a top door to the puzzle room.
        /// </summary>
        public static LevelBlueprint GetZone_GhostShip_F1BattleRoom()
        {
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;
            LevelBlueprint retLevelBlueprint = new LevelBlueprint();

            List<LevelBlueprint.LevelObjectBlueprint> allStaticLevelObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> allDynamicLevelObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<Collider> allWalls = new List<Collider>();

            lxCurrentSC = allWalls;

            retLevelBlueprint.enZone = Level.ZoneEnum.GhostShip_F1BattleRoom;
            retLevelBlueprint.sDialogueFiles = "GhostShip";
            retLevelBlueprint.enRegion = Level.WorldRegion.GhostShip;
            retLevelBlueprint.sMenuBackground = "bg14_ghostshipA";
            retLevelBlueprint.sDefaultMusic = "GhostShip";

            retLevelBlueprint.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
            retLevelBlueprint.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone018_GhostShip/Floor01_Room03Battleroom", new Vector2(0, 0)));
            retLevelBlueprint.lxInvisibleWalls = allWalls;

            retLevelBlueprint.recLevelBounds = new Rectangle(0, 0, 640, 360);
            retLevelBlueprint.lxLevelPartitions.Add(new Level.LevelPartition(retLevelBlueprint.recLevelBounds, false, Level.LevelPartition.ReverbSetting.Normal));

            retLevelBlueprint.lxZoningFields.Add(new Level.ZoningField(new Rectangle(525, 198, 8, 29), Level.ZoneEnum.GhostShip_F1BossRoom, 1));
            // The top field at (182,103) leads to GhostShip_F1PuzzleRoom spawn 0; spawn 1
            // (191,121) sits just below it, so arrivals at spawn 1 land beside this door.
            retLevelBlueprint.lxZoningFields.Add(new Level.ZoningField(new Rectangle(182, 103, 20, 8), Level.ZoneEnum.GhostShip_F1PuzzleRoom, 0));
            
            retLevelBlueprint.av2SpawnPoint = new Vector2[5];
            // Spawn 0 (515,212) is beside the right door at (525,198), which the hub targets from
            // its lower-left door.
            retLevelBlueprint.av2SpawnPoint[0] = new Vector2(515, 212);
            retLevelBlueprint.av2SpawnPoint[1] = new Vector2(191, 121);

            // Loaded before the height layers are published, as in the other builders.
            LoadCollidersFromFile("Bkg/Zone018_GhostShip/Floor01_Room03Battleroom.col", allWalls, Vector2.Zero);

            int[] defaultLayerHeights = new int[2]
            {
                0,
                400
            };
            retLevelBlueprint.aiLayerDefaultHeight = defaultLayerHeights;

            float[] layerHeights = new float[defaultLayerHeights.Length];
            for (int i = 0; i < defaultLayerHeights.Length; ++i) layerHeights[i] = defaultLayerHeights[i];
            afCurrentHeightLayers = layerHeights;

            // Each spawn uses collider layer 1, like every other room in this file.
            retLevelBlueprint.aiSpawnColliderLayer = new int[6] { 1, 1, 1, 1, 1, 1 };

            retLevelBlueprint.lxStaticLevelObjects = allStaticLevelObjects;
            retLevelBlueprint.lxDynamicLevelObjects = allDynamicLevelObjects;

            return retLevelBlueprint;
        }
    }
}
