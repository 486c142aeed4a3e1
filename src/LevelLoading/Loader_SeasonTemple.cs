/*
 * Builds LevelBlueprint objects for seven Season Temple rooms, one static method per room, each
 * returning a new blueprint with zone identity, dialogue and music keys, battle box, bounds,
 * exits, spawn points, colliders and height layers. Every method runs the same sequence: clear the
 * shared static afCurrentHeightLayers and v2CurrentColliderOffset, point lxCurrentSC at a fresh
 * collider list, fill the blueprint, load the room's collider file into that list, then publish
 * the room's height layers as floats. Because those fields are static, they hold whatever the last
 * build left, so two builds must not interleave. Exits link rooms by target zone plus a
 * spawn-point index in that room.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SoG;

namespace LevelLoading
{
    public partial class Loader
    {
        /// <summary>
        /// Builds the first F2 puzzle room, 640x360, with five exits: one back toward the F2 battle
        /// room, three into the second puzzle room and one to the F1 lobby.
        /// </summary>
        public static LevelBlueprint GetZone_SeasonTemple_F2_Puzzle01()
        {
            // Cleared first so no earlier room's height layers stay current while this room loads;
            // the field is only set again at the end of the method.
            afCurrentHeightLayers = null;
            // This room's colliders use no offset, and zeroing the static field also stops an
            // offset from an earlier build from carrying over.
            v2CurrentColliderOffset = Vector2.Zero;
            LevelBlueprint lb = new LevelBlueprint();
            List < LevelBlueprint.LevelObjectBlueprint> lxStaticLevelObjects = new List< LevelBlueprint.LevelObjectBlueprint>();
            List< LevelBlueprint.LevelObjectBlueprint> lxDynamicLevelObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List <Collider> arrOverallLevelCollider = new List<Collider>();
            // lxCurrentSC, the list passed to LoadCollidersFromFile and lb.lxInvisibleWalls below
            // all refer to this one list object.
            lxCurrentSC = arrOverallLevelCollider;
            lb.enZone = Level.ZoneEnum.SeasonChange_F2_Puzzle01;
            lb.sDialogueFiles = "SeasonTemple";
            lb.enRegion = Level.WorldRegion.SeasonTemple;
            lb.sMenuBackground = "bg10_seasonchange";
            lb.sDefaultMusic = "TempleofSeasons";
            lb.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
            // Covers x 150 to 489 and y 113 to 307 (150 + 339, 113 + 194); every room in this file
            // uses this same battle box.
            lb.lrecBattleBoxes.Add(new Rectangle(150, 113, 339, 194));
            // The room's art is given as one sprite-file entry keyed by path and placed at the
            // origin, while lxBackgroundSprites stays empty.
            lb.dsv2ElmevoSpriteFiles["Bkg/Zone014_SeasonChange/F2 Puzzle 1.gsf"] = new Vector2(0, 0);
            lb.lxInvisibleWalls = arrOverallLevelCollider;
            lb.recLevelBounds = new Rectangle(0, 0, 640, 360);
            // A single partition spanning the whole level bounds, with the Normal reverb setting.
            lb.lxLevelPartitions.Add(
                new Level.LevelPartition(lb.recLevelBounds, false, Level.LevelPartition.ReverbSetting.Normal)
            );
            // Each zoning field pairs a trigger rectangle with a target zone and a number that
            // matches a spawn-point index in the target room. For example, the three fields into
            // Puzzle02 use 0, 1 and 2, which are Puzzle02's spawn points by its lower exits. This
            // one spans x 271 to 324 and y 333 to 345, at the bottom of the 360-high bounds.
            lb.lxZoningFields.Add(new Level.ZoningField(new Rectangle(271, 333, 53, 12), Level.ZoneEnum.SeasonChange_F2_Battle, 1));
            lb.lxZoningFields.Add(new Level.ZoningField(new Rectangle(72, 114, 51, 12), Level.ZoneEnum.SeasonChange_F2_Puzzle02, 0));
            lb.lxZoningFields.Add(new Level.ZoningField(new Rectangle(271, 132, 51, 12), Level.ZoneEnum.SeasonChange_F2_Puzzle02, 1));
            lb.lxZoningFields.Add(new Level.ZoningField(new Rectangle(469, 113, 51, 12), Level.ZoneEnum.SeasonChange_F2_Puzzle02, 2));
            // A tall, narrow field (12 wide, 35 high) at the right edge of the 640-wide bounds.
            lb.lxZoningFields.Add(new Level.ZoningField(new Rectangle(601, 261, 12, 35), Level.ZoneEnum.SeasonChange_F1_Lobby, 3));
            // Incoming fields refer to these indices: Puzzle02's fields target 1, 2 and 3, which
            // sit just below this room's upper exits at x 72, 271 and 469, while index 0 sits just
            // above the bottom exit.
            lb.av2SpawnPoint = new Vector2[5];
            lb.av2SpawnPoint[0] = new Vector2(301, 316);
            lb.av2SpawnPoint[1] = new Vector2(95, 149);
            lb.av2SpawnPoint[2] = new Vector2(300, 170);
            lb.av2SpawnPoint[3] = new Vector2(497, 141);
            lb.av2SpawnPoint[4] = new Vector2(590, 278);
            // Runs after lxCurrentSC is set but while afCurrentHeightLayers is still null, because
            // the height layers are only published further down.
            LoadCollidersFromFile("Bkg/Zone014_SeasonChange/F2 Puzzle 1.col", arrOverallLevelCollider, Vector2.Zero, 0);
            // One default height per layer index; this same int array object is stored on the
            // blueprint.
            int[] aiTempHeightLayers = new int[3] { 0, 45, 120 };
            lb.aiLayerDefaultHeight = aiTempHeightLayers;
            // A separate float copy is built element by element, so {0, 45, 120} becomes {0f, 45f,
            // 120f}, and only that copy becomes afCurrentHeightLayers.
            float[] afTempHeightLayers = new float[aiTempHeightLayers.Length];
            for (int i = 0; i < aiTempHeightLayers.Length; ++i)
                afTempHeightLayers[i] = aiTempHeightLayers[i];
            afCurrentHeightLayers = afTempHeightLayers;
            // Six collider layer numbers, each 1 or 2 in this room.
            lb.aiSpawnColliderLayer = new int[6] { 1, 2, 1, 2, 1, 1 };
            // Both object lists were created empty above and are handed over unchanged, so this
            // room defines no level objects.
            lb.lxStaticLevelObjects = lxStaticLevelObjects;
            lb.lxDynamicLevelObjects = lxDynamicLevelObjects;

            return lb;
        }

        /// <summary>
        /// Builds the second F2 puzzle room, 640x488, whose three exits along the bottom edge all
        /// lead back to Puzzle01, arriving at its spawn points 1, 2 and 3.
        /// </summary>
        public static LevelBlueprint GetZone_SeasonTemple_F2_Puzzle02()
        {
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;
            LevelBlueprint lb = new LevelBlueprint();
            List<LevelBlueprint.LevelObjectBlueprint> lxStaticLevelObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> lxDynamicLevelObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<Collider> arrOverallLevelCollider = new List<Collider>();
            lxCurrentSC = arrOverallLevelCollider;
            lb.enZone = Level.ZoneEnum.SeasonChange_F2_Puzzle02;
            lb.sDialogueFiles = "SeasonTemple";
            lb.enRegion = Level.WorldRegion.SeasonTemple;
            lb.sMenuBackground = "bg10_seasonchange";
            lb.sDefaultMusic = "TempleofSeasons";
            lb.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
            // Here the art comes from a background sprite at the origin, with no sprite-file
            // entry.
            lb.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone014_SeasonChange/F2 - Puzzle 2", new Vector2(0, 0)));
            lb.lrecBattleBoxes.Add(new Rectangle(150, 113, 339, 194));
            lb.lxInvisibleWalls = arrOverallLevelCollider;
            // Unlike the other rooms in this file, no level partition is added for these bounds.
            lb.recLevelBounds = new Rectangle(0, 0, 640, 488);
            // lxInvisibleWalls was assigned this same list above, so the colliders loaded now
            // still appear on the blueprint.
            LoadCollidersFromFile("Bkg/Zone014_SeasonChange/F2 Puzzle 2.col", arrOverallLevelCollider, Vector2.Zero, 0);
            // Fields 86 wide and 23 high, spanning y 455 to 478 near the bottom of the 488-high
            // bounds; each returns to the Puzzle01 spawn point under the matching upper exit.
            lb.lxZoningFields.Add(new Level.ZoningField(new Rectangle(73, 455, 86, 23), Level.ZoneEnum.SeasonChange_F2_Puzzle01, 1));
            lb.lxZoningFields.Add(new Level.ZoningField(new Rectangle(279, 455, 86, 23), Level.ZoneEnum.SeasonChange_F2_Puzzle01, 2));
            lb.lxZoningFields.Add(new Level.ZoningField(new Rectangle(486, 455, 86, 23), Level.ZoneEnum.SeasonChange_F2_Puzzle01, 3));
            // Only indices 0 to 2 are assigned, the three that Puzzle01's fields target; slots 3
            // and 4 keep the Vector2 default of (0, 0).
            lb.av2SpawnPoint = new Vector2[5];
            lb.av2SpawnPoint[0] = new Vector2(116, 440);
            lb.av2SpawnPoint[1] = new Vector2(320, 440);
            lb.av2SpawnPoint[2] = new Vector2(528, 440);
            // The middle layer is 60 here, against 45 in Puzzle01.
            int[] aiTempHeightLayers = new int[3] { 0, 60, 120 };
            lb.aiLayerDefaultHeight = aiTempHeightLayers;
            float[] afTempHeightLayers = new float[aiTempHeightLayers.Length];
            for (int i = 0; i < aiTempHeightLayers.Length; ++i)
                afTempHeightLayers[i] = aiTempHeightLayers[i];
            afCurrentHeightLayers = afTempHeightLayers;
            lb.aiSpawnColliderLayer = new int[6] { 2, 1, 2, 2, 1, 1 };
            lb.lxStaticLevelObjects = lxStaticLevelObjects;
            lb.lxDynamicLevelObjects = lxDynamicLevelObjects;

            return lb;
        }

        /// <summary>
        /// Builds the F3 root corridor, 640x360, with two exits: one at the bottom to the F3
        /// obstacle challenge and one at the right edge to the F1 fae mini-boss room, both arriving
        /// at index 1.
        /// </summary>
        public static LevelBlueprint GetZone_SeasonTemple_F3_RootCorridor()
        {
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;
            LevelBlueprint lb = new LevelBlueprint();
            List<LevelBlueprint.LevelObjectBlueprint> lxStaticLevelObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> lxDynamicLevelObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<Collider> arrOverallLevelCollider = new List<Collider>();
            lxCurrentSC = arrOverallLevelCollider;
            lb.enZone = Level.ZoneEnum.SeasonChange_F3_RootCorridor;
            lb.sDialogueFiles = "SeasonTemple";
            lb.enRegion = Level.WorldRegion.SeasonTemple;
            lb.sMenuBackground = "bg10_seasonchange";
            lb.sDefaultMusic = "TempleofSeasons";
            lb.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
            lb.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone014_SeasonChange/F3 - Root", new Vector2(0, 0)));
            lb.lrecBattleBoxes.Add(new Rectangle(150, 113, 339, 194));
            lb.lxInvisibleWalls = arrOverallLevelCollider;
            lb.recLevelBounds = new Rectangle(0, 0, 640, 360);
            lb.lxLevelPartitions.Add(
                new Level.LevelPartition(lb.recLevelBounds, false, Level.LevelPartition.ReverbSetting.Normal)
            );
            lb.lxZoningFields.Add(new Level.ZoningField(new Rectangle(142, 333, 53, 12), Level.ZoneEnum.SeasonChange_F3_ObstacleChallenge, 1));
            // A narrow vertical field (12x32) against the right edge of the 640-wide bounds.
            lb.lxZoningFields.Add(new Level.ZoningField(new Rectangle(601, 152, 12, 32), Level.ZoneEnum.SeasonChange_F1_FaeMiniBoss, 1));
            // Only two slots are set: 0 just above the bottom exit and 1 just left of the
            // right-edge exit at x 601.
            lb.av2SpawnPoint = new Vector2[5];
            lb.av2SpawnPoint[0] = new Vector2(171, 324);
            lb.av2SpawnPoint[1] = new Vector2(578, 169);
            LoadCollidersFromFile("Bkg/Zone014_SeasonChange/F3 Root.col", arrOverallLevelCollider, Vector2.Zero, 0);
            int[] aiTempHeightLayers = new int[3] { 0, 60, 120 };
            lb.aiLayerDefaultHeight = aiTempHeightLayers;
            float[] afTempHeightLayers = new float[aiTempHeightLayers.Length];
            for (int i = 0; i < aiTempHeightLayers.Length; ++i)
                afTempHeightLayers[i] = aiTempHeightLayers[i];
            afCurrentHeightLayers = afTempHeightLayers;
            lb.aiSpawnColliderLayer = new int[6] { 1, 1, 2, 2, 1, 1 };
            lb.lxStaticLevelObjects = lxStaticLevelObjects;
            lb.lxDynamicLevelObjects = lxDynamicLevelObjects;

            return lb;
        }

        /// <summary>
        /// Builds the first F3 puzzle room. Its bounds are 677 wide, not the 640 of most rooms
        /// here, and it has a lobby exit at the left edge plus three exits into Puzzle02.
        /// </summary>
        public static LevelBlueprint GetZone_SeasonTemple_F3_Puzzle01()
        {
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;
            LevelBlueprint lb = new LevelBlueprint();
            List<LevelBlueprint.LevelObjectBlueprint> lxStaticLevelObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> lxDynamicLevelObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<Collider> arrOverallLevelCollider = new List<Collider>();
            lxCurrentSC = arrOverallLevelCollider;
            lb.enZone = Level.ZoneEnum.SeasonChange_F3_Puzzle01;
            lb.sDialogueFiles = "SeasonTemple";
            lb.enRegion = Level.WorldRegion.SeasonTemple;
            lb.sMenuBackground = "bg10_seasonchange";
            lb.sDefaultMusic = "TempleofSeasons";
            lb.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
            lb.lrecBattleBoxes.Add(new Rectangle(150, 113, 339, 194));
            lb.lxInvisibleWalls = arrOverallLevelCollider;
            lb.recLevelBounds = new Rectangle(0, 0, 677, 360);
            lb.lxLevelPartitions.Add(
                new Level.LevelPartition(lb.recLevelBounds, false, Level.LevelPartition.ReverbSetting.Normal)
            );
            lb.lxZoningFields.Add(new Level.ZoningField(new Rectangle(15, 259, 13, 33), Level.ZoneEnum.SeasonChange_F1_Lobby, 7));
            // The target indices follow Puzzle02's spawn order, not position: the middle field at
            // x 333 goes to index 0, the left one at x 95 to index 1 and the right one at x 563 to
            // index 2, landing at (319,392), (85,392) and (557,392).
            lb.lxZoningFields.Add(new Level.ZoningField(new Rectangle(333, 146, 51, 12), Level.ZoneEnum.SeasonChange_F3_Puzzle02, 0));
            lb.lxZoningFields.Add(new Level.ZoningField(new Rectangle(95, 114, 51, 12), Level.ZoneEnum.SeasonChange_F3_Puzzle02, 1));
            lb.lxZoningFields.Add(new Level.ZoningField(new Rectangle(563, 114, 51, 12), Level.ZoneEnum.SeasonChange_F3_Puzzle02, 2));
            // Indices 1 to 3 are the targets of Puzzle02's fields, each placed just below the
            // matching upper exit; index 0 is just right of the lobby exit at x 15.
            lb.av2SpawnPoint = new Vector2[5];
            lb.av2SpawnPoint[0] = new Vector2(40, 276);
            lb.av2SpawnPoint[1] = new Vector2(360, 164);
            lb.av2SpawnPoint[2] = new Vector2(120, 134);
            lb.av2SpawnPoint[3] = new Vector2(589, 136);
            LoadCollidersFromFile("Bkg/Zone014_SeasonChange/F3 Puzzle 1.col", arrOverallLevelCollider, Vector2.Zero, 0);
            int[] aiTempHeightLayers = new int[3] { 0, 60, 120 };
            lb.aiLayerDefaultHeight = aiTempHeightLayers;
            float[] afTempHeightLayers = new float[aiTempHeightLayers.Length];
            for (int i = 0; i < aiTempHeightLayers.Length; ++i)
                afTempHeightLayers[i] = aiTempHeightLayers[i];
            afCurrentHeightLayers = afTempHeightLayers;
            lb.aiSpawnColliderLayer = new int[6] { 1, 1, 2, 2, 1, 1 };
            lb.lxStaticLevelObjects = lxStaticLevelObjects;
            lb.lxDynamicLevelObjects = lxDynamicLevelObjects;

            return lb;
        }

        /// <summary>
        /// Builds the second F3 puzzle room, 640x429, a hub with a background sprite and a
        /// sprite-file entry, three bottom exits back to Puzzle01 and two upper exits to Puzzle03
        /// and Puzzle04.
        /// </summary>
        public static LevelBlueprint GetZone_SeasonTemple_F3_Puzzle02()
        {
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;
            LevelBlueprint lb = new LevelBlueprint();
            List<LevelBlueprint.LevelObjectBlueprint> lxStaticLevelObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> lxDynamicLevelObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<Collider> arrOverallLevelCollider = new List<Collider>();
            lxCurrentSC = arrOverallLevelCollider;
            lb.enZone = Level.ZoneEnum.SeasonChange_F3_Puzzle02;
            lb.sDialogueFiles = "SeasonTemple";
            lb.enRegion = Level.WorldRegion.SeasonTemple;
            lb.sMenuBackground = "bg10_seasonchange";
            lb.sDefaultMusic = "TempleofSeasons";
            lb.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
            lb.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone014_SeasonChange/F3 - Puzzle 2", new Vector2(0, 0)));
            lb.lrecBattleBoxes.Add(new Rectangle(150, 113, 339, 194));
            lb.dsv2ElmevoSpriteFiles["Bkg/Zone014_SeasonChange/F3 Puzzle 2.gsf"] = new Vector2(0, 0);
            lb.lxInvisibleWalls = arrOverallLevelCollider;
            lb.recLevelBounds = new Rectangle(0, 0, 640, 429);
            lb.lxLevelPartitions.Add(
                new Level.LevelPartition(lb.recLevelBounds, false, Level.LevelPartition.ReverbSetting.Normal)
            );
            // The middle bottom exit targets Puzzle01 index 1 and the outer ones 2 and 3, matching
            // the spawn points under Puzzle01's upper exits.
            lb.lxZoningFields.Add(new Level.ZoningField(new Rectangle(294, 410, 52, 13), Level.ZoneEnum.SeasonChange_F3_Puzzle01, 1));
            lb.lxZoningFields.Add(new Level.ZoningField(new Rectangle(59, 410, 52, 13), Level.ZoneEnum.SeasonChange_F3_Puzzle01, 2));
            lb.lxZoningFields.Add(new Level.ZoningField(new Rectangle(531, 410, 52, 13), Level.ZoneEnum.SeasonChange_F3_Puzzle01, 3));
            // The two upper exits lead to different rooms: Puzzle03 arriving at its index 0 and
            // Puzzle04 arriving at its index 1.
            lb.lxZoningFields.Add(new Level.ZoningField(new Rectangle(176, 134, 52, 13), Level.ZoneEnum.SeasonChange_F3_Puzzle03, 0));
            lb.lxZoningFields.Add(new Level.ZoningField(new Rectangle(366, 134, 52, 13), Level.ZoneEnum.SeasonChange_F3_Puzzle04, 1));
            // All five slots are used. Indices 0 to 2 lie along y 392 above the bottom exits, and
            // 3 and 4 lie below the upper exits at x 176 and 366; Puzzle03 and Puzzle04 target
            // these last two.
            lb.av2SpawnPoint = new Vector2[5];
            lb.av2SpawnPoint[0] = new Vector2(319, 392);
            lb.av2SpawnPoint[1] = new Vector2(85, 392);
            lb.av2SpawnPoint[2] = new Vector2(557, 392);
            lb.av2SpawnPoint[3] = new Vector2(202, 159);
            lb.av2SpawnPoint[4] = new Vector2(392, 159);
            LoadCollidersFromFile("Bkg/Zone014_SeasonChange/F3 Puzzle 2.col", arrOverallLevelCollider, Vector2.Zero, 0);
            int[] aiTempHeightLayers = new int[3] { 0, 60, 120 };
            lb.aiLayerDefaultHeight = aiTempHeightLayers;
            float[] afTempHeightLayers = new float[aiTempHeightLayers.Length];
            for (int i = 0; i < aiTempHeightLayers.Length; ++i)
                afTempHeightLayers[i] = aiTempHeightLayers[i];
            afCurrentHeightLayers = afTempHeightLayers;
            lb.aiSpawnColliderLayer = new int[6] { 1, 2, 2, 1, 1, 1 };
            lb.lxStaticLevelObjects = lxStaticLevelObjects;
            lb.lxDynamicLevelObjects = lxDynamicLevelObjects;

            return lb;
        }

        /// <summary>
        /// Builds the third F3 puzzle room, 640x459, which links Puzzle02 and Puzzle04 with one
        /// exit to each.
        /// </summary>
        public static LevelBlueprint GetZone_SeasonTemple_F3_Puzzle03()
        {
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;
            LevelBlueprint lb = new LevelBlueprint();
            List<LevelBlueprint.LevelObjectBlueprint> lxStaticLevelObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> lxDynamicLevelObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<Collider> arrOverallLevelCollider = new List<Collider>();
            lxCurrentSC = arrOverallLevelCollider;
            lb.enZone = Level.ZoneEnum.SeasonChange_F3_Puzzle03;
            lb.sDialogueFiles = "SeasonTemple";
            lb.enRegion = Level.WorldRegion.SeasonTemple;
            lb.sMenuBackground = "bg10_seasonchange";
            lb.sDefaultMusic = "TempleofSeasons";
            lb.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
            lb.lrecBattleBoxes.Add(new Rectangle(150, 113, 339, 194));
            lb.lxInvisibleWalls = arrOverallLevelCollider;
            lb.recLevelBounds = new Rectangle(0, 0, 640, 459);
            lb.lxLevelPartitions.Add(
                new Level.LevelPartition(lb.recLevelBounds, false, Level.LevelPartition.ReverbSetting.Normal)
            );
            lb.lxZoningFields.Add(new Level.ZoningField(new Rectangle(294, 430, 52, 12), Level.ZoneEnum.SeasonChange_F3_Puzzle02, 3));
            // A narrow vertical field (13x31) that arrives at Puzzle04 index 0, the point
            // (281,359) beside Puzzle04's own exit back here.
            lb.lxZoningFields.Add(new Level.ZoningField(new Rectangle(505, 105, 13, 31), Level.ZoneEnum.SeasonChange_F3_Puzzle04, 0));
            // Index 0 sits above the bottom exit and index 1 just left of the right-side exit;
            // Puzzle02 and Puzzle04 target them.
            lb.av2SpawnPoint = new Vector2[5];
            lb.av2SpawnPoint[0] = new Vector2(322, 419);
            lb.av2SpawnPoint[1] = new Vector2(481, 119);
            LoadCollidersFromFile("Bkg/Zone014_SeasonChange/F3 Puzzle 3.col", arrOverallLevelCollider, Vector2.Zero, 0);
            int[] aiTempHeightLayers = new int[3] { 0, 60, 120 };
            lb.aiLayerDefaultHeight = aiTempHeightLayers;
            float[] afTempHeightLayers = new float[aiTempHeightLayers.Length];
            for (int i = 0; i < aiTempHeightLayers.Length; ++i)
                afTempHeightLayers[i] = aiTempHeightLayers[i];
            afCurrentHeightLayers = afTempHeightLayers;
            lb.aiSpawnColliderLayer = new int[6] { 1, 1, 2, 2, 1, 1 };
            lb.lxStaticLevelObjects = lxStaticLevelObjects;
            lb.lxDynamicLevelObjects = lxDynamicLevelObjects;

            return lb;
        }

        /// <summary>
        /// Builds the fourth F3 puzzle room, the largest here at 836x483, with exits to Puzzle02,
        /// Puzzle03, the F1 lobby at its index 8 and the F3 water puzzle.
        /// </summary>
        public static LevelBlueprint GetZone_SeasonTemple_F3_Puzzle04()
        {
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;
            LevelBlueprint lb = new LevelBlueprint();
            List<LevelBlueprint.LevelObjectBlueprint> lxStaticLevelObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> lxDynamicLevelObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<Collider> arrOverallLevelCollider = new List<Collider>();
            lxCurrentSC = arrOverallLevelCollider;
            lb.enZone = Level.ZoneEnum.SeasonChange_F3_Puzzle04;
            lb.sDialogueFiles = "SeasonTemple";
            lb.enRegion = Level.WorldRegion.SeasonTemple;
            lb.sMenuBackground = "bg10_seasonchange";
            lb.sDefaultMusic = "TempleofSeasons";
            lb.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
            lb.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone014_SeasonChange/F3 - Puzzle 4", new Vector2(0, 0)));
            lb.lrecBattleBoxes.Add(new Rectangle(150, 113, 339, 194));
            lb.lxInvisibleWalls = arrOverallLevelCollider;
            lb.recLevelBounds = new Rectangle(0, 0, 836, 483);
            lb.lxLevelPartitions.Add(
                new Level.LevelPartition(lb.recLevelBounds, false, Level.LevelPartition.ReverbSetting.Normal)
            );
            // A shallow field (52x9) that returns to Puzzle02 index 4, the spawn point below
            // Puzzle02's exit into this room.
            lb.lxZoningFields.Add(new Level.ZoningField(new Rectangle(469, 421, 52, 9), Level.ZoneEnum.SeasonChange_F3_Puzzle02, 4));
            lb.lxZoningFields.Add(new Level.ZoningField(new Rectangle(248, 339, 9, 36), Level.ZoneEnum.SeasonChange_F3_Puzzle03, 1));
            lb.lxZoningFields.Add(new Level.ZoningField(new Rectangle(88, 185, 9, 32), Level.ZoneEnum.SeasonChange_F1_Lobby, 8));
            // The only exit in this file into the water puzzle room, arriving at its index 1.
            lb.lxZoningFields.Add(new Level.ZoningField(new Rectangle(638, 116, 50, 10), Level.ZoneEnum.SeasonChange_F3_WaterPuzzle, 1));
            // Index 0 is the arrival point from Puzzle03 and index 1 the arrival point from
            // Puzzle02, each next to the exit leading back; 2 and 3 are by the lobby and
            // water-puzzle exits.
            lb.av2SpawnPoint = new Vector2[5];
            lb.av2SpawnPoint[0] = new Vector2(281, 359);
            lb.av2SpawnPoint[1] = new Vector2(494, 408);
            lb.av2SpawnPoint[2] = new Vector2(120, 201);
            lb.av2SpawnPoint[3] = new Vector2(662, 138);
            LoadCollidersFromFile("Bkg/Zone014_SeasonChange/F3 Puzzle 4.col", arrOverallLevelCollider, Vector2.Zero, 0);
            // The middle layer is 100, close to the top layer at 120, where the other rooms in
            // this file use 45 or 60.
            int[] aiTempHeightLayers = new int[3] { 0, 100, 120 };
            lb.aiLayerDefaultHeight = aiTempHeightLayers;
            float[] afTempHeightLayers = new float[aiTempHeightLayers.Length];
            for (int i = 0; i < aiTempHeightLayers.Length; ++i)
                afTempHeightLayers[i] = aiTempHeightLayers[i];
            afCurrentHeightLayers = afTempHeightLayers;
            // Six collider layer numbers for this room, again each 1 or 2.
            lb.aiSpawnColliderLayer = new int[6] { 2, 1, 1, 2, 1, 1 };
            lb.lxStaticLevelObjects = lxStaticLevelObjects;
            lb.lxDynamicLevelObjects = lxDynamicLevelObjects;

            return lb;
        }
        
        
    }
}
