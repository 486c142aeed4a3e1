/*
 * Builds the level blueprints for eight Ghost Ship rooms, two on the first floor and six on the
 * second, each as a static method of the shared Loader partial class that returns a newly filled
 * LevelBlueprint. Every method follows the same sequence: reset the static loader state, set zone
 * identity, region, menu background and music, set bounds and one partition covering the whole
 * level, add door rectangles and spawn points, load colliders from a .col file, then record layer
 * heights. The zoning fields link the rooms into a graph, and each door's number matches the spawn
 * slot beside the return door in the room it leads to. The statics written here keep this room's
 * values after return until the next loader call resets them.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Lidgren.Network;
using SoG;

namespace LevelLoading
{
    public partial class Loader
    {
        /// <summary>
        /// Returns the puzzle room blueprint, which has doors to the battle room, the boss room and
        /// the hidden room.
        /// </summary>
        public static LevelBlueprint GetZone_GhostShip_F1PuzzleRoom()
        {
            // Clears the height layers and collider offset left by whichever room loaded last, so
            // none of that room's state carries into this one before the new values are set
            // further down.
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;

            LevelBlueprint blueprint = new LevelBlueprint();
            List<LevelBlueprint.LevelObjectBlueprint> lxSLODefault = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> lxDLODefault = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<Collider> lxSC = new List<Collider>();
            // Publishes the collider list through the shared static field, which then points at
            // the same list instance that the blueprint and LoadCollidersFromFile receive below.
            lxCurrentSC = lxSC;

            blueprint.enZone = Level.ZoneEnum.GhostShip_F1PuzzleRoom;
            blueprint.sDialogueFiles = "GhostShip";

            blueprint.enRegion = Level.WorldRegion.GhostShip;
            blueprint.sMenuBackground = "bg14_ghostshipA";

            blueprint.sDefaultMusic = "GhostShip";

            blueprint.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
            blueprint.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone018_GhostShip/Floor01_Room04Puzzle", new Vector2(0, 0)));

            // The invisible walls are this same list by reference, so colliders added by the file
            // load further down also land in the blueprint, even though they are loaded after this
            // assignment.
            blueprint.lxInvisibleWalls = lxSC;
            // Level size in pixels from 16-pixel tiles: 40 * 16 = 640 wide and 22 * 16 + 8 = 360
            // tall.
            blueprint.recLevelBounds = new Rectangle(0, 0, 40 * 16, 22 * 16 + 8);

            // A single partition spans the whole bounds rectangle, so the room is not split into
            // sub-areas.
            blueprint.lxLevelPartitions.Add(new Level.LevelPartition(blueprint.recLevelBounds));

            // Each zoning field is a door rectangle, the zone it leads to, and a number that picks
            // a spawn slot there; the hidden room's door back here uses 2, which is this room's
            // spawn (384, 155) just below the hidden-room door at (375, 140).
            blueprint.lxZoningFields.Add(new Level.ZoningField(new Rectangle(294, 286, 52, 8), Level.ZoneEnum.GhostShip_F1BattleRoom, 1));
            blueprint.lxZoningFields.Add(new Level.ZoningField(new Rectangle(505, 181, 8, 27), Level.ZoneEnum.GhostShip_F1BossRoom, 2));
            blueprint.lxZoningFields.Add(new Level.ZoningField(new Rectangle(375, 140, 19, 9), Level.ZoneEnum.GhostShip_F1HiddenRoom, 0));

            // Five slots, of which three are used; slot n is where a player arrives through a door
            // of another room that carries number n. Zero vectors fill the unused slots.
            blueprint.av2SpawnPoint = new Vector2[5] { new Vector2(321, 278), new Vector2(497, 192), new Vector2(384, 155), Vector2.Zero, Vector2.Zero };

            // Reads this room's collision shapes from the .col asset and appends them to lxSC,
            // which is both the blueprint's invisible walls and the static lxCurrentSC.
            LoadCollidersFromFile("Bkg/Zone018_GhostShip/Floor01_Room04Puzzle.col", lxSC);

            // Layer heights for two collider layers. The blueprint keeps the int array itself,
            // while the loader's static gets a float copy built element by element, e.g. { 0f,
            // 400f }.
            int[] aiDefaultHeight = { 0, 400 };
            blueprint.aiLayerDefaultHeight = aiDefaultHeight;
            afCurrentHeightLayers = new float[aiDefaultHeight.Length];            
            for (int i = 0; i < aiDefaultHeight.Length; i++) 
                afCurrentHeightLayers[i] = aiDefaultHeight[i];
    
            // Six layer indices, one per spawn slot by position, and all of them here are 1, which
            // has the default height 400.
            blueprint.aiSpawnColliderLayer = new int[] { 1, 1, 1, 1, 1, 1 };
            // Static and dynamic object lists stay empty, as no objects are added to them anywhere
            // in this method.
            blueprint.lxStaticLevelObjects = lxSLODefault;
            
            blueprint.lxDynamicLevelObjects = lxDLODefault;

            return blueprint;
        }

        /// <summary>
        /// Returns the hidden room blueprint, a dead end whose single door leads back to the puzzle
        /// room.
        /// </summary>
        public static LevelBlueprint GetZone_GhostShip_F1HiddenRoom()
        {
            // Same reset as every room here: drop the prior height layers and collider offset
            // before building.
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;

            LevelBlueprint blueprint = new LevelBlueprint();
            List<LevelBlueprint.LevelObjectBlueprint> lxSLODefault = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> lxDLODefault = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<Collider> lxSC = new List<Collider>();
            lxCurrentSC = lxSC;

            blueprint.enZone = Level.ZoneEnum.GhostShip_F1HiddenRoom;
            blueprint.sDialogueFiles = "GhostShip";

            blueprint.enRegion = Level.WorldRegion.GhostShip;
            blueprint.sMenuBackground = "bg14_ghostshipA";

            blueprint.sDefaultMusic = "GhostShip";

            blueprint.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
            blueprint.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone018_GhostShip/Floor01_Room05HiddenRoom", new Vector2(0, 0)));

            blueprint.lxInvisibleWalls = lxSC;
            blueprint.recLevelBounds = new Rectangle(0, 0, 40 * 16, 22 * 16 + 8);

            blueprint.lxLevelPartitions.Add(new Level.LevelPartition(blueprint.recLevelBounds));

            // Number 2 sends the player to puzzle room spawn slot 2, (384, 155), next to that
            // room's own door into this one.
            blueprint.lxZoningFields.Add(new Level.ZoningField(new Rectangle(294, 285, 52, 7), Level.ZoneEnum.GhostShip_F1PuzzleRoom, 2));

            // Only slot 0 is used, matching the 0 on the puzzle room's door into here; (320, 273)
            // sits just above this room's only door at y 285.
            blueprint.av2SpawnPoint = new Vector2[5] { new Vector2(320, 273), Vector2.Zero, Vector2.Zero, Vector2.Zero, Vector2.Zero };

            LoadCollidersFromFile("Bkg/Zone018_GhostShip/Floor01_Room05HiddenRoom.col", lxSC);

            int[] aiDefaultHeight = { 0, 400 };
            blueprint.aiLayerDefaultHeight = aiDefaultHeight;
            afCurrentHeightLayers = new float[aiDefaultHeight.Length];            
            for (int i = 0; i < aiDefaultHeight.Length; i++) 
                afCurrentHeightLayers[i] = aiDefaultHeight[i];
    
            // All six entries are 1, although only the first spawn slot is set.
            blueprint.aiSpawnColliderLayer = new int[] { 1, 1, 1, 1, 1, 1 };
            blueprint.lxStaticLevelObjects = lxSLODefault;
            
            blueprint.lxDynamicLevelObjects = lxDLODefault;

            return blueprint;
        }

        /// <summary>
        /// Returns the second-floor entrance blueprint; it is the only room in this set that sets a
        /// zone title and translation handle, so the title is tied to arriving on this floor.
        /// </summary>
        public static LevelBlueprint GetZone_GhostShip_F2Entrance()
        {
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;

            LevelBlueprint blueprint = new LevelBlueprint();
            List<LevelBlueprint.LevelObjectBlueprint> lxSLODefault = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> lxDLODefault = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<Collider> lxSC = new List<Collider>();
            lxCurrentSC = lxSC;

            blueprint.enZone = Level.ZoneEnum.GhostShip_F2Entrance;
            blueprint.sDialogueFiles = "GhostShip";
            // Zone title texture and its translation key, used only in this room.
            blueprint.sZoneName = "Bkg/Zone018_GhostShip/zonetitle";
            blueprint.sZoneNameTranslationHandle = "zt_ls";

            blueprint.enRegion = Level.WorldRegion.GhostShip;
            blueprint.sMenuBackground = "bg14_ghostshipA";

            blueprint.sDefaultMusic = "GhostShip";

            // The background list is created but left empty, so this room draws no background
            // sprite from the blueprint.
            blueprint.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();

            blueprint.lxInvisibleWalls = lxSC;
            blueprint.recLevelBounds = new Rectangle(0, 0, 40 * 16, 22 * 16 + 8);

            blueprint.lxLevelPartitions.Add(new Level.LevelPartition(blueprint.recLevelBounds));

            // The door back up to the boss room targets that room's spawn slot 4, an index the
            // boss room must define.
            blueprint.lxZoningFields.Add(new Level.ZoningField(new Rectangle(317, 138, 21, 9), Level.ZoneEnum.GhostShip_F1BossRoom, 4));
            // Number 0 targets corridor spawn (504, 152), which sits right below the corridor's
            // door back into this room at (493, 140).
            blueprint.lxZoningFields.Add(new Level.ZoningField(new Rectangle(294, 296, 52, 8), Level.ZoneEnum.GhostShip_F2Corridor, 0));
            blueprint.lxZoningFields.Add(new Level.ZoningField(new Rectangle(505, 180, 8, 28), Level.ZoneEnum.GhostShip_F2Bunkroom, 0));

            // Slot 2 (320, 281) sits just above the door to the corridor at y 296, and the
            // corridor's door into here carries number 2.
            blueprint.av2SpawnPoint = new Vector2[5] { new Vector2(327, 156), new Vector2(493, 192), new Vector2(320, 281), Vector2.Zero, Vector2.Zero };

            // The collider file name differs from the zone name, so editing the entrance room's
            // collision means editing this file.
            LoadCollidersFromFile("Bkg/Zone018_GhostShip/Floor02_Room01CleaningRoom.col", lxSC);

            int[] aiDefaultHeight = { 0, 400 };
            blueprint.aiLayerDefaultHeight = aiDefaultHeight;
            afCurrentHeightLayers = new float[aiDefaultHeight.Length];            
            for (int i = 0; i < aiDefaultHeight.Length; i++) 
                afCurrentHeightLayers[i] = aiDefaultHeight[i];
    
            blueprint.aiSpawnColliderLayer = new int[] { 1, 1, 1, 1, 1, 1 };
            blueprint.lxStaticLevelObjects = lxSLODefault;
            
            blueprint.lxDynamicLevelObjects = lxDLODefault;

            return blueprint;
        }

        /// <summary>
        /// Returns the bunk room blueprint, a taller room linking the entrance to the mess hall.
        /// </summary>
        public static LevelBlueprint GetZone_GhostShip_F2Bunkroom()
        {
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;

            LevelBlueprint blueprint = new LevelBlueprint();
            List<LevelBlueprint.LevelObjectBlueprint> lxSLODefault = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> lxDLODefault = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<Collider> lxSC = new List<Collider>();
            lxCurrentSC = lxSC;

            blueprint.enZone = Level.ZoneEnum.GhostShip_F2Bunkroom;
            blueprint.sDialogueFiles = "GhostShip";

            blueprint.enRegion = Level.WorldRegion.GhostShip;
            blueprint.sMenuBackground = "bg14_ghostshipA";

            blueprint.sDefaultMusic = "GhostShip";

            blueprint.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
            blueprint.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone018_GhostShip/Floor02_Room02BunkRoom", new Vector2(0, 0)));

            blueprint.lxInvisibleWalls = lxSC;
            // Taller than the rooms around it: 40 * 16 = 640 wide by 38 * 16 = 608 tall, with no
            // extra 8 pixels.
            blueprint.recLevelBounds = new Rectangle(0, 0, 40 * 16, 38 * 16);

            blueprint.lxLevelPartitions.Add(new Level.LevelPartition(blueprint.recLevelBounds));

            // Number 1 targets entrance spawn slot 1, (493, 192), just left of the entrance door
            // at x 505.
            blueprint.lxZoningFields.Add(new Level.ZoningField(new Rectangle(131, 300, 7, 31), Level.ZoneEnum.GhostShip_F2Entrance, 1));
            // The bottom door is placed from the height: y = 608 - 23 = 585, so the 7-pixel-tall
            // field covers 585 to 591, inside the 608-pixel bounds.
            blueprint.lxZoningFields.Add(new Level.ZoningField(new Rectangle(294, 38 * 16 - 23, 52, 7), Level.ZoneEnum.GhostShip_F2MessHall, 0));

            // Slot 1 is placed from the same height, at y = 608 - 30 = 578, above the bottom door.
            blueprint.av2SpawnPoint = new Vector2[5] { new Vector2(143, 314), new Vector2(319, 38 * 16 - 30), Vector2.Zero, Vector2.Zero, Vector2.Zero };

            LoadCollidersFromFile("Bkg/Zone018_GhostShip/Floor02_Bunkroom.col", lxSC);

            int[] aiDefaultHeight = { 0, 400 };
            blueprint.aiLayerDefaultHeight = aiDefaultHeight;
            afCurrentHeightLayers = new float[aiDefaultHeight.Length];            
            for (int i = 0; i < aiDefaultHeight.Length; i++) 
                afCurrentHeightLayers[i] = aiDefaultHeight[i];
    
            blueprint.aiSpawnColliderLayer = new int[] { 1, 1, 1, 1, 1, 1 };
            blueprint.lxStaticLevelObjects = lxSLODefault;
            
            blueprint.lxDynamicLevelObjects = lxDLODefault;

            return blueprint;
        }

        /// <summary>
        /// Returns the mess hall blueprint, the one room here with non-tile bounds, a lower second
        /// layer and a spawn on layer 2.
        /// </summary>
        public static LevelBlueprint GetZone_GhostShip_F2MessHall()
        {
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;

            LevelBlueprint blueprint = new LevelBlueprint();
            List<LevelBlueprint.LevelObjectBlueprint> lxSLODefault = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> lxDLODefault = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<Collider> lxSC = new List<Collider>();
            lxCurrentSC = lxSC;

            blueprint.enZone = Level.ZoneEnum.GhostShip_F2MessHall;
            blueprint.sDialogueFiles = "GhostShip";

            blueprint.enRegion = Level.WorldRegion.GhostShip;
            blueprint.sMenuBackground = "bg14_ghostshipA";

            blueprint.sDefaultMusic = "GhostShip";

            // Empty background list, as in the entrance room.
            blueprint.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();

            blueprint.lxInvisibleWalls = lxSC;
            // Fixed pixel bounds of 922 by 458 rather than tile multiples.
            blueprint.recLevelBounds = new Rectangle(0, 0, 922, 458);

            blueprint.lxLevelPartitions.Add(new Level.LevelPartition(blueprint.recLevelBounds));

            blueprint.lxZoningFields.Add(new Level.ZoningField(new Rectangle(201, 279, 18, 6), Level.ZoneEnum.GhostShip_F2Bunkroom, 1));
            // Door to the kitchen, targeting that room's spawn slot 0.
            blueprint.lxZoningFields.Add(new Level.ZoningField(new Rectangle(541, 123, 22, 7), Level.ZoneEnum.GhostShip_F2Kitchen, 0));

            blueprint.av2SpawnPoint = new Vector2[5] { new Vector2(210, 296), new Vector2(552, 140), Vector2.Zero, Vector2.Zero, Vector2.Zero };

            LoadCollidersFromFile("Bkg/Zone018_GhostShip/Floor02_MessHall.col", lxSC);

            // The second layer here is 150 high instead of the 400 used by the other rooms.
            int[] aiDefaultHeight = { 0, 150 };
            blueprint.aiLayerDefaultHeight = aiDefaultHeight;
            afCurrentHeightLayers = new float[aiDefaultHeight.Length];            
            for (int i = 0; i < aiDefaultHeight.Length; i++) 
                afCurrentHeightLayers[i] = aiDefaultHeight[i];
    
            // Spawn slot 1, (552, 140), beside the kitchen door, uses layer 2 while slot 0 by the
            // bunk room door uses layer 1.
            blueprint.aiSpawnColliderLayer = new int[] { 1, 2, 1, 1, 1, 1 };
            blueprint.lxStaticLevelObjects = lxSLODefault;

            blueprint.lxDynamicLevelObjects = lxDLODefault;

            return blueprint;
        }

		/// <summary>
		/// Returns the corridor blueprint, the second-floor hub linking the entrance, both small
		/// rooms and the exit room.
		/// </summary>
		public static LevelBlueprint GetZone_GhostShip_F2Corridor()
		{
			afCurrentHeightLayers = null;
			v2CurrentColliderOffset = Vector2.Zero;

			LevelBlueprint blueprint = new LevelBlueprint();
			List<LevelBlueprint.LevelObjectBlueprint> lxSLODefault = new List<LevelBlueprint.LevelObjectBlueprint>();
			List<LevelBlueprint.LevelObjectBlueprint> lxDLODefault = new List<LevelBlueprint.LevelObjectBlueprint>();
			List<Collider> lxSC = new List<Collider>();
			lxCurrentSC = lxSC;

			blueprint.enZone = Level.ZoneEnum.GhostShip_F2Corridor;
			blueprint.sDialogueFiles = "GhostShip";

			blueprint.enRegion = Level.WorldRegion.GhostShip;
			blueprint.sMenuBackground = "bg14_ghostshipA";
			blueprint.sDefaultMusic = "GhostShip";
			blueprint.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
			blueprint.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone018_GhostShip/Floor02_Room05Corridor", new Vector2(0, 0)));

			blueprint.lxInvisibleWalls = lxSC;
			// Width 370 * 2 = 740, wider than the 640 of the smaller rooms; height 22 * 16 + 8 =
			// 360.
			blueprint.recLevelBounds = new Rectangle(0, 0, 370 * 2, 22 * 16 + 8);

			blueprint.lxLevelPartitions.Add(new Level.LevelPartition(blueprint.recLevelBounds));

			blueprint.lxZoningFields.Add(new Level.ZoningField(new Rectangle(493, 140, 24, 6), Level.ZoneEnum.GhostShip_F2Entrance, 2));
			// The lower doors are placed from the tile height: y = 22 * 16 - 58 = 352 - 58 = 294.
			blueprint.lxZoningFields.Add(new Level.ZoningField(new Rectangle(481, 22 * 16 - 58, 56, 7), Level.ZoneEnum.GhostShip_F2SmallRoomRight, 0));
			blueprint.lxZoningFields.Add(new Level.ZoningField(new Rectangle(103, 22 * 16 - 58, 56, 7), Level.ZoneEnum.GhostShip_F2SmallRoomLeft, 1));
			// Door to the exit room, targeting that room's spawn slot 0.
			blueprint.lxZoningFields.Add(new Level.ZoningField(new Rectangle(126, 140, 24, 6), Level.ZoneEnum.GhostShip_F2ExitRoom, 0));

			// Slots 1 and 2 sit at y = 352 - 78 = 274, above the lower doors at 294; slot 1 serves
			// the right small room's door (number 1) and slot 2 the left one's (number 2).
			blueprint.av2SpawnPoint = new Vector2[5] { new Vector2(504, 152), new Vector2(507, 22 * 16 - 78), new Vector2(131, 22 * 16 - 78), new Vector2(135, 157), Vector2.Zero};

			LoadCollidersFromFile("Bkg/Zone018_GhostShip/Floor02_Room05Corridor.col", lxSC);

			int[] aiDefaultHeight = { 0, 400 };
			blueprint.aiLayerDefaultHeight = aiDefaultHeight;
			// Float copy of the layer heights, as in each room here.
			afCurrentHeightLayers = new float[aiDefaultHeight.Length];
			for (int i = 0; i < aiDefaultHeight.Length; i++)
				afCurrentHeightLayers[i] = aiDefaultHeight[i];
			blueprint.aiSpawnColliderLayer = new int[] { 1, 1, 1, 1, 1, 1 };
			blueprint.lxStaticLevelObjects = lxSLODefault;

			blueprint.lxDynamicLevelObjects = lxDLODefault;

			return blueprint;
		}

		/// <summary>
		/// Returns the right small room blueprint, linked to the corridor and to the left small
		/// room.
		/// </summary>
		public static LevelBlueprint GetZone_GhostShip_F2SmallRoomRight()
		{
			afCurrentHeightLayers = null;
			v2CurrentColliderOffset = Vector2.Zero;

			LevelBlueprint blueprint = new LevelBlueprint();
			List<LevelBlueprint.LevelObjectBlueprint> lxSLODefault = new List<LevelBlueprint.LevelObjectBlueprint>();
			List<LevelBlueprint.LevelObjectBlueprint> lxDLODefault = new List<LevelBlueprint.LevelObjectBlueprint>();
			List<Collider> lxSC = new List<Collider>();
			lxCurrentSC = lxSC;

			blueprint.enZone = Level.ZoneEnum.GhostShip_F2SmallRoomRight;
			blueprint.sDialogueFiles = "GhostShip";

			blueprint.enRegion = Level.WorldRegion.GhostShip;
			blueprint.sMenuBackground = "bg14_ghostshipA";
			blueprint.sDefaultMusic = "GhostShip";
			blueprint.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
			blueprint.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone018_GhostShip/Floor02_Room06SmallRoom01", new Vector2(0, 0)));

			blueprint.lxInvisibleWalls = lxSC;
			blueprint.recLevelBounds = new Rectangle(0, 0, 40 * 16, 22 * 16 + 8);

			blueprint.lxLevelPartitions.Add(new Level.LevelPartition(blueprint.recLevelBounds));

			// Number 1 targets corridor spawn slot 1, (507, 274), above the corridor door into
			// this room.
			blueprint.lxZoningFields.Add(new Level.ZoningField(new Rectangle(317, 136, 20, 6), Level.ZoneEnum.GhostShip_F2Corridor, 1));
			// Side door to the left small room, arriving at its slot 0, (476, 208), just left of
			// that room's door at x 486.
			blueprint.lxZoningFields.Add(new Level.ZoningField(new Rectangle(147, 194, 7, 30), Level.ZoneEnum.GhostShip_F2SmallRoomLeft, 0));

			// Slot 1 (160, 208) sits just right of the side door at x 147 to 153, where the left
			// room's door arrives with number 1.
			blueprint.av2SpawnPoint = new Vector2[5] { new Vector2(327, 150), new Vector2(160, 208), Vector2.Zero, Vector2.Zero, Vector2.Zero };

			LoadCollidersFromFile("Bkg/Zone018_GhostShip/Floor02_Room06SmallRoom01.col", lxSC);

			int[] aiDefaultHeight = { 0, 400 };
			blueprint.aiLayerDefaultHeight = aiDefaultHeight;
			afCurrentHeightLayers = new float[aiDefaultHeight.Length];
			for (int i = 0; i < aiDefaultHeight.Length; i++)
				afCurrentHeightLayers[i] = aiDefaultHeight[i];
			blueprint.aiSpawnColliderLayer = new int[] { 1, 1, 1, 1, 1, 1 };
			blueprint.lxStaticLevelObjects = lxSLODefault;

			blueprint.lxDynamicLevelObjects = lxDLODefault;

			return blueprint;
		}

		/// <summary>
		/// Returns the left small room blueprint, the mirror of the right room with the side door
		/// on the opposite wall.
		/// </summary>
		public static LevelBlueprint GetZone_GhostShip_F2SmallRoomLeft()
		{
			afCurrentHeightLayers = null;
			v2CurrentColliderOffset = Vector2.Zero;

			LevelBlueprint blueprint = new LevelBlueprint();
			List<LevelBlueprint.LevelObjectBlueprint> lxSLODefault = new List<LevelBlueprint.LevelObjectBlueprint>();
			List<LevelBlueprint.LevelObjectBlueprint> lxDLODefault = new List<LevelBlueprint.LevelObjectBlueprint>();
			List<Collider> lxSC = new List<Collider>();
			lxCurrentSC = lxSC;

			blueprint.enZone = Level.ZoneEnum.GhostShip_F2SmallRoomLeft;
			blueprint.sDialogueFiles = "GhostShip";

			blueprint.enRegion = Level.WorldRegion.GhostShip;
			blueprint.sMenuBackground = "bg14_ghostshipA";
			blueprint.sDefaultMusic = "GhostShip";
			blueprint.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
			blueprint.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone018_GhostShip/Floor02_Room07SmallRoom02", new Vector2(0, 0)));

			blueprint.lxInvisibleWalls = lxSC;
			blueprint.recLevelBounds = new Rectangle(0, 0, 40 * 16, 22 * 16 + 8);

			blueprint.lxLevelPartitions.Add(new Level.LevelPartition(blueprint.recLevelBounds));

			// Number 2 targets corridor spawn slot 2, (131, 274), above the corridor door into
			// this room.
			blueprint.lxZoningFields.Add(new Level.ZoningField(new Rectangle(303, 135, 19, 7), Level.ZoneEnum.GhostShip_F2Corridor, 2));
			// Side door to the right small room, arriving at its slot 1, (160, 208).
			blueprint.lxZoningFields.Add(new Level.ZoningField(new Rectangle(486, 194, 7, 30), Level.ZoneEnum.GhostShip_F2SmallRoomRight, 1));

			// Slot 0 (476, 208) sits beside the side door at x 486, and slot 1 (313, 150) below
			// the corridor door, matching the numbers 0 and 2 used by the doors into here.
			blueprint.av2SpawnPoint = new Vector2[5] { new Vector2(476, 208), new Vector2(313, 150), Vector2.Zero, Vector2.Zero, Vector2.Zero};

			LoadCollidersFromFile("Bkg/Zone018_GhostShip/Floor02_Room07SmallRoom02.col", lxSC);

			int[] aiDefaultHeight = { 0, 400 };
			blueprint.aiLayerDefaultHeight = aiDefaultHeight;
			afCurrentHeightLayers = new float[aiDefaultHeight.Length];
			for (int i = 0; i < aiDefaultHeight.Length; i++)
				afCurrentHeightLayers[i] = aiDefaultHeight[i];
			// All six layer entries are 1, as in every room here except the mess hall.
			blueprint.aiSpawnColliderLayer = new int[] { 1, 1, 1, 1, 1, 1 };
			blueprint.lxStaticLevelObjects = lxSLODefault;

			blueprint.lxDynamicLevelObjects = lxDLODefault;

			return blueprint;
		}
    }
}
