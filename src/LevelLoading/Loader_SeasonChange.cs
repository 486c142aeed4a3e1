using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using SoG;

namespace LevelLoading
{
    /// <summary>
    /// A class for constructing level collections.
    /// </summary>
    public partial class Loader
    {
        /// <summary>
        /// Generate the level data for SeasonTemple_F1_Entrance
        /// </summary>
        public static LevelBlueprint GetZone_SeasonTemple_F1_Entrance()
        {
            #region Init
            // Static loader state is reset first so nothing from the previously built zone carries
            // over. afCurrentHeightLayers stays null until the layer section below, so the
            // collider file is loaded while it is still null.
            afCurrentHeightLayers = null;

            // Set up the offset vector, used to offset scenery from the origin of the zone to the proper location.
            v2CurrentColliderOffset = Vector2.Zero; // Vector2.Zero default.

            // Set up the zone's general data.
            float[] afHeightLayers;
            // Each call builds a new blueprint. Callers get a separate instance per call, and only
            // the static fields below are shared between zones.
            LevelBlueprint lbbReturn = new LevelBlueprint();
            List<LevelBlueprint.LevelObjectBlueprint> alevelobjbpStaticObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> alevelobjbpDynamicObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<Collider> alcolTemp = new List<Collider>();
            // lxCurrentSC and lxInvisibleWalls both refer to this same list. LoadCollidersFromFile
            // fills it after those assignments, and the colliders still appear through both
            // references because the list is shared, not copied.
            lxCurrentSC = alcolTemp;
            // enZone must match the ZoneEnum values that other rooms use as zoning targets, or
            // their exits will not resolve to this blueprint.
            lbbReturn.enZone = Level.ZoneEnum.SeasonChange_F1_Entrance;
            lbbReturn.sDialogueFiles = "SeasonTemple";
            lbbReturn.enRegion = Level.WorldRegion.SeasonTemple;

            // The menu background, music and dialogue file set are the same across all temple
            // rooms in this file. Change them together to keep the region consistent.
            lbbReturn.sMenuBackground = "bg10_seasonchange";
            lbbReturn.sDefaultMusic = "TempleofSeasons";
            lbbReturn.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
            #endregion

            #region Battle Setup
            // Battle box setup.
            lbbReturn.lrecBattleBoxes.Add(new Rectangle(150, 113, 339, 194));
            #endregion

            #region Collidable Architecture Setup
            // Setup invisible walls.
            lbbReturn.lxInvisibleWalls = alcolTemp;

            // Boundaries and level partition setup.
            lbbReturn.recLevelBounds = new Rectangle(0, 0, 640, 568);
            // A single partition covers the whole level bounds, so every point in the room shares
            // one reverb setting.
            lbbReturn.lxLevelPartitions.Add(new Level.LevelPartition(lbbReturn.recLevelBounds, false, Level.LevelPartition.ReverbSetting.Normal));

            // Zoning fields setup.
            lbbReturn.lxZoningFields.Add(new Level.ZoningField(new Rectangle(301, 124, 50, 23), Level.ZoneEnum.SeasonChange_F1_Lobby, 0));
            // The last argument matches a spawn point index in the target zone. Lobby index 5 is
            // (126, 486), next to the Lobby exit that leads back here to Entrance index 2 at (114,
            // 143). Reordering either room's spawn array breaks these pairings.
            lbbReturn.lxZoningFields.Add(new Level.ZoningField(new Rectangle(90, 105, 50, 23), Level.ZoneEnum.SeasonChange_F1_Lobby, 5));
            lbbReturn.lxZoningFields.Add(new Level.ZoningField(new Rectangle(511, 105, 50, 23), Level.ZoneEnum.SeasonChange_F1_Lobby, 6));
            // This is the only exit out of the temple. It is a thin 52x9 strip spanning y
            // 488..497, just south of spawn 0 at (320, 476).
            lbbReturn.lxZoningFields.Add(new Level.ZoningField(new Rectangle(294, 488, 52, 9), Level.ZoneEnum.WinterLand_FaeVillage, 1));
            
            // Spawn points.
            lbbReturn.av2SpawnPoint = new Vector2[4];
            // Arrival points are ordered to match the indices that other zones' zoning fields
            // name. Each one sits just inside its exit so the player does not land back inside a
            // zoning field.
            lbbReturn.av2SpawnPoint[0] = new Vector2(320, 476);
            lbbReturn.av2SpawnPoint[1] = new Vector2(325, 164);
            lbbReturn.av2SpawnPoint[2] = new Vector2(114, 143);
            lbbReturn.av2SpawnPoint[3] = new Vector2(536, 143);

            // Colliders.
            LoadCollidersFromFile("Bkg/Zone014_SeasonChange/F1 Entrance.col", alcolTemp, Vector2.Zero, 0);
            #endregion

            #region Layer and Height Setup 
            // Fill in special layer data.
            int[] aiDefaultLayerHeights = new int[] { 0, 60, 120 };
            // The blueprint holds the same int array as the local, not a copy. Later writes to
            // either one are visible through both.
            lbbReturn.aiLayerDefaultHeight = aiDefaultLayerHeights;

            // The float copy has one entry per default layer, so layer index n maps to the height
            // at index n. For example, layer 2 maps to 120.
            afHeightLayers = new float[aiDefaultLayerHeights.Length];
            for (int i = 0; i < aiDefaultLayerHeights.Length; ++i)
                afHeightLayers[i] = aiDefaultLayerHeights[i];

            // Special height layer data.
            afCurrentHeightLayers = afHeightLayers;

            // Each value indexes the height layer array above. With heights { 0, 60, 120 }, a
            // value of 1 selects height 60 and a value of 2 selects 120, so values must stay below
            // 3.
            lbbReturn.aiSpawnColliderLayer = new int[6];
            lbbReturn.aiSpawnColliderLayer[0] = 1;
            lbbReturn.aiSpawnColliderLayer[1] = 1;
            lbbReturn.aiSpawnColliderLayer[2] = 2;
            lbbReturn.aiSpawnColliderLayer[3] = 2;
            lbbReturn.aiSpawnColliderLayer[4] = 1;
            lbbReturn.aiSpawnColliderLayer[5] = 1;
            #endregion

            // Zone setup is complete; the LevelBlueprint should now be ready to construct a Level.
            lbbReturn.lxStaticLevelObjects = alevelobjbpStaticObjects;
            // Both object lists stay empty in this room, but they are still assigned so the
            // blueprint never carries null object lists.
            lbbReturn.lxDynamicLevelObjects = alevelobjbpDynamicObjects;
            // The static fields set above keep this zone's collider list and height layers until
            // the next loader call resets them.
            return lbbReturn;
        }

        /// <summary>
        /// Generate the level data for SeasonTemple_F1_Lobby
        /// </summary>
        public static LevelBlueprint GetZone_SeasonTemple_F1_Lobby()
        {
            #region Init
            // Reset before anything else so the previous zone's height layers are not in effect
            // while this zone's colliders load.
            afCurrentHeightLayers = null;

            // Set up the offset vector, used to offset scenery from the origin of the zone to the proper location.
            v2CurrentColliderOffset = Vector2.Zero; // Vector2.Zero default.

            // Set up the zone's general data.
            float[] afHeightLayers;
            // Fresh blueprint per call. Shared state lives only in the static loader fields.
            LevelBlueprint lbbReturn = new LevelBlueprint();
            List<LevelBlueprint.LevelObjectBlueprint> alevelobjbpStaticObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> alevelobjbpDynamicObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<Collider> alcolTemp = new List<Collider>();
            // This is the same list assigned to lxInvisibleWalls below and filled by
            // LoadCollidersFromFile, so all three see the same colliders.
            lxCurrentSC = alcolTemp;
            lbbReturn.enZone = Level.ZoneEnum.SeasonChange_F1_Lobby;
            lbbReturn.sDialogueFiles = "SeasonTemple";
            lbbReturn.enRegion = Level.WorldRegion.SeasonTemple;

            lbbReturn.sMenuBackground = "bg10_seasonchange";
            lbbReturn.sDefaultMusic = "TempleofSeasons";
            lbbReturn.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
            #endregion

            #region Battle Setup
            // Battle box setup.
            lbbReturn.lrecBattleBoxes.Add(new Rectangle(150, 113, 339, 194));
            #endregion

            #region Collidable Architecture Setup
            // Apply Elmevo sprite files.
            lbbReturn.dsv2ElmevoSpriteFiles["Bkg/Zone014_SeasonChange/F1 Lobby.gsf"] = Vector2.Zero;

            // Setup invisible walls.
            lbbReturn.lxInvisibleWalls = alcolTemp;

            // Boundaries and level partition setup.
            lbbReturn.recLevelBounds = new Rectangle(0, 0, 688, 584);
            // One partition over the full 688x584 bounds gives the whole room a single reverb
            // setting.
            lbbReturn.lxLevelPartitions.Add(new Level.LevelPartition(lbbReturn.recLevelBounds, false, Level.LevelPartition.ReverbSetting.Normal));

            // Zoning fields setup.
            lbbReturn.lxZoningFields.Add(new Level.ZoningField(new Rectangle(317, 546, 52, 11), Level.ZoneEnum.SeasonChange_F1_Entrance, 1));
            // These two side exits return to Entrance spawns 2 and 3 at (114, 143) and (536, 143),
            // beside Entrance's own side exits back to Lobby 5 and 6.
            lbbReturn.lxZoningFields.Add(new Level.ZoningField(new Rectangle(100, 505, 52, 11), Level.ZoneEnum.SeasonChange_F1_Entrance, 2));
            lbbReturn.lxZoningFields.Add(new Level.ZoningField(new Rectangle(534, 501, 52, 11), Level.ZoneEnum.SeasonChange_F1_Entrance, 3));
            // The centre north door leads to FightRoom spawn 0, while the second door at line 158
            // leads to FightRoom spawn 2, which is a different arrival point.
            lbbReturn.lxZoningFields.Add(new Level.ZoningField(new Rectangle(318, 111, 52, 13), Level.ZoneEnum.SeasonChange_F1_FightRoom, 0));
            // The west-wall fields are 12 wide and 34 tall, spanning x 13..25. Arrivals from those
            // rooms land at x 43 and x 39, just east of the fields.
            lbbReturn.lxZoningFields.Add(new Level.ZoningField(new Rectangle(13, 300, 12, 34), Level.ZoneEnum.SeasonChange_F2_Battle, 0));
            lbbReturn.lxZoningFields.Add(new Level.ZoningField(new Rectangle(13, 160, 12, 34), Level.ZoneEnum.SeasonChange_F2_Puzzle01, 4));
            lbbReturn.lxZoningFields.Add(new Level.ZoningField(new Rectangle(107, 136, 53, 12), Level.ZoneEnum.SeasonChange_F1_FightRoom, 2));
            lbbReturn.lxZoningFields.Add(new Level.ZoningField(new Rectangle(663, 428, 12, 35), Level.ZoneEnum.SeasonChange_F3_Puzzle01, 0));
            lbbReturn.lxZoningFields.Add(new Level.ZoningField(new Rectangle(663, 159, 12, 35), Level.ZoneEnum.SeasonChange_F3_Puzzle04, 2));
            lbbReturn.lxZoningFields.Add(new Level.ZoningField(new Rectangle(529, 135, 50, 11), Level.ZoneEnum.SeasonChange_F3_Battle01, 0));
            // This is a 9-pixel-wide strip at the east wall. SpringRoom's exit targets index 11
            // here, which is (652, 316), just west of this field's x 666..675.
            lbbReturn.lxZoningFields.Add(new Level.ZoningField(new Rectangle(666, 301, 9, 33), Level.ZoneEnum.SeasonChange_F1_SpringRoom, 0));

            // Spawn points.
            lbbReturn.av2SpawnPoint = new Vector2[12];
            // Index order matters: other zones address these arrival points by position, from 0 at
            // the south entrance up to 11 for the spring room return.
            lbbReturn.av2SpawnPoint[0] = new Vector2(342, 532);
            lbbReturn.av2SpawnPoint[1] = new Vector2(344, 134);
            lbbReturn.av2SpawnPoint[2] = new Vector2(43, 317);
            lbbReturn.av2SpawnPoint[3] = new Vector2(39, 178);
            lbbReturn.av2SpawnPoint[4] = new Vector2(134, 157);
            lbbReturn.av2SpawnPoint[5] = new Vector2(126, 486);
            lbbReturn.av2SpawnPoint[6] = new Vector2(561, 486);
            lbbReturn.av2SpawnPoint[7] = new Vector2(642, 443);
            lbbReturn.av2SpawnPoint[8] = new Vector2(642, 177);
            lbbReturn.av2SpawnPoint[9] = new Vector2(554, 157);
            // Indices 10 and 11 both sit beside the east field into SpringRoom and differ by only
            // a few pixels.
            lbbReturn.av2SpawnPoint[10] = new Vector2(644, 317);
            lbbReturn.av2SpawnPoint[11] = new Vector2(652, 316);

            // Colliders.
            LoadCollidersFromFile("Bkg/Zone014_SeasonChange/F1 Lobby.col", alcolTemp, Vector2.Zero, 0);
            #endregion

            #region Layer and Height Setup 
            // Fill in layer/height data.
            int[] aiDefaultLayerHeights = { 0, 60, 120 };

            // Special height layer data.
            afHeightLayers = new float[aiDefaultLayerHeights.Length];
            // Unlike Entrance, the float layers are built before aiLayerDefaultHeight is assigned.
            // The order is harmless because both refer to the same source array.
            for (int i = 0; i < aiDefaultLayerHeights.Length; ++i)
                afHeightLayers[i] = aiDefaultLayerHeights[i];
            afCurrentHeightLayers = afHeightLayers;
            lbbReturn.aiLayerDefaultHeight = aiDefaultLayerHeights;

            // There are twelve entries, one per spawn point in this room. Values of 2 select
            // height 120 from { 0, 60, 120 }.
            lbbReturn.aiSpawnColliderLayer = new int[] { 1, 1, 1, 2, 2, 2, 2, 2, 2, 2, 1, 1 };
            #endregion

            // Zone setup is complete; the LevelBlueprint should now be ready to construct a Level.
            lbbReturn.lxStaticLevelObjects = alevelobjbpStaticObjects;
            lbbReturn.lxDynamicLevelObjects = alevelobjbpDynamicObjects;
            return lbbReturn;
        }

        /// <summary>
        /// Generate the level data for SeasonTemple_F1_Fightroom
        /// </summary>
        public static LevelBlueprint GetZone_SeasonTemple_F1_Fightroom()
        {
            // Reset so that collider loading below does not run with the previous zone's height
            // layers.
            afCurrentHeightLayers = null;

            // Set up the offset vector, used to offset scenery from the origin of the zone to the proper location.
            v2CurrentColliderOffset = Vector2.Zero; // Vector2.Zero default.

            // Set up the zone's general data.
            float[] afHeightLayers;
            LevelBlueprint lbbReturn = new LevelBlueprint();
            List<LevelBlueprint.LevelObjectBlueprint> alevelobjbpStaticObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> alevelobjbpDynamicObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<Collider> alcolTemp = new List<Collider>();
            // Same list as lxInvisibleWalls and the one LoadCollidersFromFile fills below.
            lxCurrentSC = alcolTemp;
            lbbReturn.enZone = Level.ZoneEnum.SeasonChange_F1_FightRoom;
            lbbReturn.sDialogueFiles = "SeasonTemple";
            lbbReturn.enRegion = Level.WorldRegion.SeasonTemple;

            lbbReturn.sMenuBackground = "bg10_seasonchange";
            lbbReturn.sDefaultMusic = "TempleofSeasons";
            lbbReturn.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();

            #region Battle Setup
            // Battle box setup.
            lbbReturn.lrecBattleBoxes.Add(new Rectangle(150, 113, 339, 194));
            #endregion

            #region Collidable Architecture Setup
            // Apply Elmevo sprite files.
            lbbReturn.dsv2ElmevoSpriteFiles["Bkg/Zone014_SeasonChange/F1 Battle.gsf"] = Vector2.Zero;

            // Setup invisible walls.
            lbbReturn.lxInvisibleWalls = alcolTemp;

            // Boundaries and level partition setup.
            lbbReturn.recLevelBounds = new Rectangle(0, 37, 640, 462);
            // With bounds starting at y 37 and 462 tall, the playable area spans y 37..499, so the
            // top 37 pixels are outside the level.
            lbbReturn.lxLevelPartitions.Add(new Level.LevelPartition(lbbReturn.recLevelBounds, false, Level.LevelPartition.ReverbSetting.Normal));

            // Zoning fields setup.
            lbbReturn.lxZoningFields.Add(new Level.ZoningField(new Rectangle(294, 449, 52, 12), Level.ZoneEnum.SeasonChange_F1_Lobby, 1));
            // The north door goes to Chestroom spawn 0 at (320, 323), just north of Chestroom's
            // own exit back here to spawn 1 at (321, 179).
            lbbReturn.lxZoningFields.Add(new Level.ZoningField(new Rectangle(294, 156, 52, 12), Level.ZoneEnum.SeasonChange_F1_Chestroom, 0));
            // The second south door returns to Lobby spawn 4 at (134, 157), beside the Lobby door
            // that leads here to spawn 2.
            lbbReturn.lxZoningFields.Add(new Level.ZoningField(new Rectangle(88, 449, 52, 12), Level.ZoneEnum.SeasonChange_F1_Lobby, 4));
            // This east-wall field spans x 616..628. Arrivals from F3_Battle01 land at spawn 3,
            // (602, 375), just west of it.
            lbbReturn.lxZoningFields.Add(new Level.ZoningField(new Rectangle(616, 361, 12, 30), Level.ZoneEnum.SeasonChange_F3_Battle01, 2));
            
            // Spawn points.
            lbbReturn.av2SpawnPoint = new Vector2[4];
            // Spawn indices match the spawn numbers that the Lobby, Chestroom and F3_Battle01
            // exits use to reach this room.
            lbbReturn.av2SpawnPoint[0] = new Vector2(320, 440);
            lbbReturn.av2SpawnPoint[1] = new Vector2(321, 179);
            lbbReturn.av2SpawnPoint[2] = new Vector2(112, 442);
            lbbReturn.av2SpawnPoint[3] = new Vector2(602, 375);

            // Colliders load while afCurrentHeightLayers is still null. The layer data below is
            // set only afterwards.
            LoadCollidersFromFile("Bkg/Zone014_SeasonChange/F1 Battle.col", alcolTemp, Vector2.Zero, 0);
            #endregion

            #region Layer and Height Setup 
            // Fill in special layer data.
            int[] aiDefaultLayerHeights = new int[] { 0, 0, 60 };

            // With heights { 0, 0, 60 }, layers 0 and 1 sit at the same height and only layer 2 is
            // raised, to 60 rather than 120.
            afHeightLayers = new float[aiDefaultLayerHeights.Length];
            for (int i = 0; i < aiDefaultLayerHeights.Length; ++i)
                afHeightLayers[i] = aiDefaultLayerHeights[i];

            // Special height layer data.
            afCurrentHeightLayers = afHeightLayers;                

            // The same array is shared with the local; it is not copied.
            lbbReturn.aiLayerDefaultHeight = aiDefaultLayerHeights;

            // A value of 2 here maps to height 60, because this room's layer heights differ from
            // the other rooms'.
            lbbReturn.aiSpawnColliderLayer = new int[] { 1, 1, 2, 2, 1, 1 };
            #endregion

            // Zone setup is complete; the LevelBlueprint should now be ready to construct a Level.
            lbbReturn.lxStaticLevelObjects = alevelobjbpStaticObjects;
            lbbReturn.lxDynamicLevelObjects = alevelobjbpDynamicObjects;
            return lbbReturn;
        }

        /// <summary>
        /// Generate the level data for SeasonTemple_F1_Chestroom
        /// </summary>
        public static LevelBlueprint GetZone_SeasonTemple_F1_Chestroom()
        {
            // Reset before building so stale layers from another zone are not active during
            // collider loading.
            afCurrentHeightLayers = null;

            // Set up the offset vector, used to offset scenery from the origin of the zone to the proper location.
            v2CurrentColliderOffset = Vector2.Zero; // Vector2.Zero default.

            // Set up the zone's general data.
            float[] afHeightLayers;
            LevelBlueprint lbbReturn = new LevelBlueprint();
            List<LevelBlueprint.LevelObjectBlueprint> alevelobjbpStaticObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> alevelobjbpDynamicObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<Collider> alcolTemp = new List<Collider>();
            // Shared with lxInvisibleWalls and filled by LoadCollidersFromFile below.
            lxCurrentSC = alcolTemp;
            lbbReturn.enZone = Level.ZoneEnum.SeasonChange_F1_Chestroom;
            lbbReturn.sDialogueFiles = "SeasonTemple";
            lbbReturn.enRegion = Level.WorldRegion.SeasonTemple;

            lbbReturn.sMenuBackground = "bg10_seasonchange";
            lbbReturn.sDefaultMusic = "TempleofSeasons";
            lbbReturn.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();

            #region Battle Setup
            // Battle box setup.
            lbbReturn.lrecBattleBoxes.Add(new Rectangle(150, 113, 339, 194));
            #endregion

            #region Collidable Architecture Setup
            // Setup invisible walls.
            lbbReturn.lxInvisibleWalls = alcolTemp;

            // Boundaries and level partition setup.
            lbbReturn.recLevelBounds = new Rectangle(0, 0, 640, 360);
            // One partition over the 640x360 bounds gives the room one reverb setting.
            lbbReturn.lxLevelPartitions.Add(new Level.LevelPartition(lbbReturn.recLevelBounds, false, Level.LevelPartition.ReverbSetting.Normal));

            // Zoning fields setup.
            lbbReturn.lxZoningFields.Add(new Level.ZoningField(new Rectangle(293, 333, 52, 12), Level.ZoneEnum.SeasonChange_F1_FightRoom, 1));
            // The north door leads to FaeMiniBoss spawn 0 at (319, 585), just north of that room's
            // exit back here to spawn 1 at (319, 196).
            lbbReturn.lxZoningFields.Add(new Level.ZoningField(new Rectangle(293, 172, 52, 12), Level.ZoneEnum.SeasonChange_F1_FaeMiniBoss, 0));
            // The east and west side fields are 12 pixels wide. Their arrival points at x 547 and
            // x 92 sit just inside them.
            lbbReturn.lxZoningFields.Add(new Level.ZoningField(new Rectangle(566, 209, 12, 32), Level.ZoneEnum.SeasonChange_F3_Battle01, 3));
            lbbReturn.lxZoningFields.Add(new Level.ZoningField(new Rectangle(61, 209, 12, 33), Level.ZoneEnum.SeasonChange_F3_PortraitCorridor, 0));
            
            // Spawn points.
            lbbReturn.av2SpawnPoint = new Vector2[4];
            // The order matches the spawn numbers used by the FightRoom, FaeMiniBoss, F3_Battle01
            // and F3_PortraitCorridor exits.
            lbbReturn.av2SpawnPoint[0] = new Vector2(320, 323);
            lbbReturn.av2SpawnPoint[1] = new Vector2(319, 196);
            lbbReturn.av2SpawnPoint[2] = new Vector2(547, 224);
            lbbReturn.av2SpawnPoint[3] = new Vector2(92, 224);

            // The file name capitalises "ChestRoom" here, so it must match the asset path exactly
            // as given.
            LoadCollidersFromFile("Bkg/Zone014_SeasonChange/F1 ChestRoom.col", alcolTemp, Vector2.Zero, 0);
            #endregion

            #region Layer and Height Setup 
            // Fill in special layer data.
            int[] aiDefaultLayerHeights = new int[] { 0, 60, 120 };
            
            // There is one float per default layer height. Layer 2 maps to 120.
            afHeightLayers = new float[aiDefaultLayerHeights.Length];
            for (int i = 0; i < aiDefaultLayerHeights.Length; ++i)
                afHeightLayers[i] = aiDefaultLayerHeights[i];

            // Special height layer data.
            afCurrentHeightLayers = afHeightLayers;                

            lbbReturn.aiLayerDefaultHeight = aiDefaultLayerHeights;

            // Each entry indexes the three height layers, so values must stay within 0..2.
            lbbReturn.aiSpawnColliderLayer = new int[] { 1, 1, 2, 2, 1, 1 };
            #endregion

            // Zone setup is complete; the LevelBlueprint should now be ready to construct a Level.
            lbbReturn.lxStaticLevelObjects = alevelobjbpStaticObjects;
            lbbReturn.lxDynamicLevelObjects = alevelobjbpDynamicObjects;
            return lbbReturn;
        }

        /// <summary>
        /// Generate the level data for SeasonTemple_F1_FaeMiniBoss
        /// </summary>
        public static LevelBlueprint GetZone_SeasonTemple_F1_FaeMiniBoss()
        {
            // Reset so this zone's collider load does not pick up another zone's height layers.
            afCurrentHeightLayers = null;

            // Set up the offset vector, used to offset scenery from the origin of the zone to the proper location.
            v2CurrentColliderOffset = Vector2.Zero; // Vector2.Zero default.

            // Set up the zone's general data.
            float[] afHeightLayers;
            LevelBlueprint lbbReturn = new LevelBlueprint();
            List<LevelBlueprint.LevelObjectBlueprint> alevelobjbpStaticObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> alevelobjbpDynamicObjects = new List<LevelBlueprint.LevelObjectBlueprint>();

            List<Collider> alcolTemp = new List<Collider>();
            // Shared with lxInvisibleWalls and filled by LoadCollidersFromFile.
            lxCurrentSC = alcolTemp;
            lbbReturn.enZone = Level.ZoneEnum.SeasonChange_F1_FaeMiniBoss;
            lbbReturn.sDialogueFiles = "SeasonTemple";
            lbbReturn.enRegion = Level.WorldRegion.SeasonTemple;
            lbbReturn.sMenuBackground = "bg10_seasonchange";
            lbbReturn.sDefaultMusic = "TempleofSeasons";
            lbbReturn.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();

            #region Battle Setup
            // Battle box setup.
            lbbReturn.lrecBattleBoxes.Add(new Rectangle(150, 113, 339, 194));
            #endregion

            #region Collidable Architecture Setup
            // Setup invisible walls.
            lbbReturn.lxInvisibleWalls = alcolTemp;

            // Boundaries and level partition setup.
            lbbReturn.recLevelBounds = new Rectangle(0, 0, 640, 638);
            // The room is 638 tall, and its single partition covers all of it.
            lbbReturn.lxLevelPartitions.Add(new Level.LevelPartition(lbbReturn.recLevelBounds, false, Level.LevelPartition.ReverbSetting.Normal));

            // Zoning fields setup.
            lbbReturn.lxZoningFields.Add(new Level.ZoningField(new Rectangle(292, 594, 54, 13), Level.ZoneEnum.SeasonChange_F1_Chestroom, 1));
            // The west field spans x 15..28. Arrival spawn 1 at (46, 160) is just east of it.
            lbbReturn.lxZoningFields.Add(new Level.ZoningField(new Rectangle(15, 139, 13, 33), Level.ZoneEnum.SeasonChange_F3_RootCorridor, 1));
            // This north field leads to F4_BossRoom spawn 0. It is 50x10, spanning y 117..127,
            // just above spawn 2 at (320, 138).
            lbbReturn.lxZoningFields.Add(new Level.ZoningField(new Rectangle(294, 117, 50, 10), Level.ZoneEnum.SeasonChange_F4_BossRoom, 0));
            
            // Spawn points.
            lbbReturn.av2SpawnPoint = new Vector2[4];
            // The array holds four slots and three are assigned here, at indices 0 to 2, matching
            // the zoning targets other rooms use for this zone.
            lbbReturn.av2SpawnPoint[0] = new Vector2(319, 585);
            lbbReturn.av2SpawnPoint[1] = new Vector2(46, 160);
            lbbReturn.av2SpawnPoint[2] = new Vector2(320, 138);

            // Colliders load before the height layers are assigned.
            LoadCollidersFromFile("Bkg/Zone014_SeasonChange/F1 FaeMiniBoss.col", alcolTemp, Vector2.Zero, 0);
            #endregion

            #region Layer and Height Setup 
            // Fill in special layer data.
            int[] aiDefaultLayerHeights = new int[] { 0, 60, 120 };

            // The float layer heights mirror the int defaults one to one.
            afHeightLayers = new float[aiDefaultLayerHeights.Length];
            for (int i = 0; i < aiDefaultLayerHeights.Length; ++i)
                afHeightLayers[i] = aiDefaultLayerHeights[i];

            // Special height layer data.
            afCurrentHeightLayers = afHeightLayers;                

            // Shares the same array instance as aiDefaultLayerHeights.
            lbbReturn.aiLayerDefaultHeight = aiDefaultLayerHeights;

            // Values of 2 map to height 120 from { 0, 60, 120 }.
            lbbReturn.aiSpawnColliderLayer = new int[] { 1, 2, 2, 2, 1, 1 };
            #endregion

            // Zone setup is complete; the LevelBlueprint should now be ready to construct a Level.
            lbbReturn.lxStaticLevelObjects = alevelobjbpStaticObjects;
            lbbReturn.lxDynamicLevelObjects = alevelobjbpDynamicObjects;
            return lbbReturn;
        }

        /// <summary>
        /// Generate the level data for SeasonTemple_F1_SpringRoom
        /// </summary>
        public static LevelBlueprint GetZone_SeasonTemple_F1_SpringRoom()
        {
            // Reset before building so the previous zone's layers are not active during collider
            // loading.
            afCurrentHeightLayers = null;

            // Set up the offset vector, used to offset scenery from the origin of the zone to the proper location.
            v2CurrentColliderOffset = Vector2.Zero; // Vector2.Zero default.

            // Set up the zone's general data.
            float[] afHeightLayers;
            LevelBlueprint lbbReturn = new LevelBlueprint();
            List<LevelBlueprint.LevelObjectBlueprint> alevelobjbpStaticObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> alevelobjbpDynamicObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<Collider> alcolTemp = new List<Collider>();
            // Shared with lxInvisibleWalls and filled by LoadCollidersFromFile.
            lxCurrentSC = alcolTemp;
            lbbReturn.enZone = Level.ZoneEnum.SeasonChange_F1_SpringRoom;
            lbbReturn.sDialogueFiles = "SeasonTemple";
            lbbReturn.enRegion = Level.WorldRegion.SeasonTemple;

            lbbReturn.sMenuBackground = "bg10_seasonchange";
            lbbReturn.sDefaultMusic = "TempleofSeasons";
            lbbReturn.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
            // The background sprite is anchored at the zone origin, matching the zero collider
            // offset used for this room.
            lbbReturn.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone014_SeasonChange/F1 - SecretSpring", new Vector2(0, 0)));

            #region Battle Setup
            #endregion

            #region Collidable Architecture Setup
            // Apply Elmevo sprite files.
            lbbReturn.dsv2ElmevoSpriteFiles["Bkg/Zone014_SeasonChange/F1 SecretSpring.gsf"] = Vector2.Zero;

            // Setup invisible walls.
            lbbReturn.lxInvisibleWalls = alcolTemp;

            // Boundaries and level partition setup.
            lbbReturn.recLevelBounds = new Rectangle(0, 0, 640, 360);
            // One partition over the 640x360 bounds.
            lbbReturn.lxLevelPartitions.Add(new Level.LevelPartition(lbbReturn.recLevelBounds, false, Level.LevelPartition.ReverbSetting.Normal));

            // Zoning fields setup.
            lbbReturn.lxZoningFields.Add(new Level.ZoningField(new Rectangle(111, 236, 7, 32), Level.ZoneEnum.SeasonChange_F1_Lobby, 11));

            // Spawn points.
            lbbReturn.av2SpawnPoint = new Vector2[4];
            // This is the only arrival point used here, at (126, 253), just east of the single
            // exit spanning x 111..118.
            lbbReturn.av2SpawnPoint[0] = new Vector2(126, 253);

            // Colliders load while afCurrentHeightLayers is still null.
            LoadCollidersFromFile("Bkg/Zone014_SeasonChange/F1 SecretSpring.col", alcolTemp, Vector2.Zero, 0);
            #endregion

            #region Layer and Height Setup 
            // Fill in special layer data.
            int[] aiDefaultLayerHeights = new int[] { 0, 60, 120 };
            
            // One float per layer. Layer 1 maps to 60 and layer 2 maps to 120.
            afHeightLayers = new float[aiDefaultLayerHeights.Length];
            for (int i = 0; i < aiDefaultLayerHeights.Length; ++i)
                afHeightLayers[i] = aiDefaultLayerHeights[i];

            // Special height layer data.
            afCurrentHeightLayers = afHeightLayers;                

            // The blueprint keeps the same array as the local.
            lbbReturn.aiLayerDefaultHeight = aiDefaultLayerHeights;

            // Each value indexes the three height layers, so it must stay below 3.
            lbbReturn.aiSpawnColliderLayer = new int[] { 1, 1, 2, 1, 1, 1 };
            #endregion

            // Zone setup is complete; the LevelBlueprint should now be ready to construct a Level.
            lbbReturn.lxStaticLevelObjects = alevelobjbpStaticObjects;
            lbbReturn.lxDynamicLevelObjects = alevelobjbpDynamicObjects;
            return lbbReturn;
        }

        /// <summary>
        /// Generate the level data for SeasonTemple_F2_BattleRoom
        /// </summary>
        public static LevelBlueprint GetZone_SeasonTemple_F2_BattleRoom()
        {
            // Reset so the previous zone's height layers do not apply while this zone's colliders
            // load.
            afCurrentHeightLayers = null;

            // Set up the offset vector, used to offset scenery from the origin of the zone to the proper location.
            v2CurrentColliderOffset = Vector2.Zero; // Vector2.Zero default.

            // Set up the zone's general data.
            float[] afHeightLayers;
            LevelBlueprint lbbReturn = new LevelBlueprint();
            List<LevelBlueprint.LevelObjectBlueprint> alevelobjbpStaticObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> alevelobjbpDynamicObjects = new List<LevelBlueprint.LevelObjectBlueprint>();

            List<Collider> alcolTemp = new List<Collider>();
            // Shared with lxInvisibleWalls and filled by LoadCollidersFromFile.
            lxCurrentSC = alcolTemp;
            lbbReturn.enZone = Level.ZoneEnum.SeasonChange_F2_Battle;
            lbbReturn.sDialogueFiles = "SeasonTemple";
            lbbReturn.enRegion = Level.WorldRegion.SeasonTemple;
            lbbReturn.sMenuBackground = "bg10_seasonchange";
            lbbReturn.sDefaultMusic = "TempleofSeasons";
            lbbReturn.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();

            #region Battle Setup
            // Battle box setup.
            lbbReturn.lrecBattleBoxes.Add(new Rectangle(150, 113, 339, 194));
            #endregion

            #region Collidable Architecture Setup
            // Setup invisible walls.
            lbbReturn.lxInvisibleWalls = alcolTemp;

            // Boundaries and level partition setup.
            lbbReturn.recLevelBounds = new Rectangle(0, 0, 640, 494);
            // One partition over the 640x494 bounds.
            lbbReturn.lxLevelPartitions.Add(new Level.LevelPartition(lbbReturn.recLevelBounds, false, Level.LevelPartition.ReverbSetting.Normal));

            // Zoning fields setup.
            lbbReturn.lxZoningFields.Add(new Level.ZoningField(new Rectangle(519, 378, 12, 30), Level.ZoneEnum.SeasonChange_F1_Lobby, 2));
            // The north field leads to F2_Puzzle01 spawn 0. It spans y 102..112, just above spawn
            // 1 at (321, 120).
            lbbReturn.lxZoningFields.Add(new Level.ZoningField(new Rectangle(295, 102, 50, 10), Level.ZoneEnum.SeasonChange_F2_Puzzle01, 0));

            // Spawn points.
            lbbReturn.av2SpawnPoint = new Vector2[4];
            // Spawn 0 at (493, 400) sits just west of the east field back to the Lobby, which
            // spans x 519..531. The Lobby's west door targets this index.
            lbbReturn.av2SpawnPoint[0] = new Vector2(493, 400);
            lbbReturn.av2SpawnPoint[1] = new Vector2(321, 120);

            // Colliders load before the height layers are assigned.
            LoadCollidersFromFile("Bkg/Zone014_SeasonChange/F2 Battle.col", alcolTemp, Vector2.Zero, 0);
            #endregion

            #region Layer and Height Setup 
            // Fill in special layer data.
            int[] aiDefaultLayerHeights = new int[] { 0, 60, 120 };

            // The float layer heights mirror the int defaults.
            afHeightLayers = new float[aiDefaultLayerHeights.Length];
            for (int i = 0; i < aiDefaultLayerHeights.Length; ++i)
                afHeightLayers[i] = aiDefaultLayerHeights[i];

            // Special height layer data.
            afCurrentHeightLayers = afHeightLayers;                

            // Shares the same array as aiDefaultLayerHeights.
            lbbReturn.aiLayerDefaultHeight = aiDefaultLayerHeights;

            // Values of 2 map to height 120 from { 0, 60, 120 }.
            lbbReturn.aiSpawnColliderLayer = new int[] { 1, 2, 2, 2, 1, 1 };
            #endregion

            // Zone setup is complete; the LevelBlueprint should now be ready to construct a Level.
            lbbReturn.lxStaticLevelObjects = alevelobjbpStaticObjects;
            // The object lists stay empty but are assigned so they are never null.
            lbbReturn.lxDynamicLevelObjects = alevelobjbpDynamicObjects;
            return lbbReturn;
        }
    }
}
