/*
 * Builds one LevelBlueprint per zone for the flying temple's left hub rooms and the office and
 * course zones next to them. Each static method runs the same steps in order. It resets the shared
 * Loader statics afCurrentHeightLayers and v2CurrentColliderOffset, points lxCurrentSC at a fresh
 * wall list, and fills in zone identity, art, bounds, exits and spawn points. It then loads walls
 * from a .col file and publishes a two-entry height layer table. Each call overwrites those
 * statics, so they describe only the most recently built zone. Exits in one method name spawn
 * points in another, so the two have to be changed together.
 */
namespace LevelLoading
{
    using System;
    using System.Collections.Generic;
    using Microsoft.Xna.Framework;
    using SoG;

    public partial class Loader
    {
        /// <summary>
        /// Builds the lobby, a 640 by 360 room with four exits. The notes here on the shared steps
        /// apply to every other method in this file, which repeats them with different data.
        /// </summary>
        public static LevelBlueprint GetZone_FlyingTemple_LeftHub_Lobby()
        {
            // Both statics are reset first so nothing from the previously built zone carries over.
            // afCurrentHeightLayers is not assigned again by this method until after
            // LoadCollidersFromFile has been called.
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;
            LevelBlueprint blueprint = new LevelBlueprint();
            List<LevelBlueprint.LevelObjectBlueprint> lobps = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> lxDynamicLevelObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<Collider> lxInvisibleWalls = new List<Collider>();
            // lxCurrentSC, the blueprint's lxInvisibleWalls and the list passed to
            // LoadCollidersFromFile are the same list object, so walls added through any of them
            // end up in this blueprint.
            lxCurrentSC = lxInvisibleWalls;
            blueprint.enZone = Level.ZoneEnum.FlyingTemple_LeftHub_Lobby;
            blueprint.sDialogueFiles = "FlyingTemple";
            blueprint.enRegion = Level.WorldRegion.FlyingFortress;
            blueprint.sMenuBackground = "bg06_flyingfortress";
            blueprint.sDefaultMusic = "FlyingFortress";
            blueprint.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
            blueprint.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone009_FlyingTemple/Inside/F3Lobby", new Vector2(0f, 0f)));
            // In decimal the battle box is (180, 128, 294, 172), spanning x 180 to 474 and y 128
            // to 300.
            blueprint.lrecBattleBoxes.Add(new Rectangle(180, 0x80, 0x126, 0xac));
            blueprint.lxInvisibleWalls = lxInvisibleWalls;
            blueprint.recLevelBounds = new Rectangle(0, 0, 640, 360);
            // In decimal the four exits are bottom (303, 335, 48x11), left (111, 194, 10x41),
            // right (532, 194, 10x41) and top (306, 104, 41x9). The trailing integer lines up with
            // spawn indices of target rooms built in this file. BulletHellRoom gets 0, its only
            // spawn point, and its exit back here passes 2.
            blueprint.lxZoningFields.Add(new Level.ZoningField(new Rectangle(0x12f, 0x14f, 0x30, 11), Level.ZoneEnum.FlyingTemple_LeftHub_OutsideBridge, 1));
            blueprint.lxZoningFields.Add(new Level.ZoningField(new Rectangle(0x6f, 0xc2, 10, 0x29), Level.ZoneEnum.FlyingTemple_LeftHub_BulletHellRoom, 0));
            blueprint.lxZoningFields.Add(new Level.ZoningField(new Rectangle(0x214, 0xc2, 10, 0x29), Level.ZoneEnum.FlyingTemple_LeftHub_PuzzleRoom, 0));
            blueprint.lxZoningFields.Add(new Level.ZoningField(new Rectangle(0x132, 0x68, 0x29, 9), Level.ZoneEnum.FlyingTemple_MainGenerator, 5));
            // Each spawn point sits just inside one exit. [0] (326, 322) is above the bottom field
            // at y 335, and [1] (524, 216) is left of the right field at x 532. [2] (133, 216) is
            // right of the left field, which ends at x 121, and [3] (327, 128) is below the top
            // field, which ends at y 113.
            blueprint.av2SpawnPoint = new Vector2[4];
            blueprint.av2SpawnPoint[0] = new Vector2(326f, 322f);
            blueprint.av2SpawnPoint[1] = new Vector2(524f, 216f);
            blueprint.av2SpawnPoint[2] = new Vector2(133f, 216f);
            blueprint.av2SpawnPoint[3] = new Vector2(327f, 128f);
            // Walls come from a per-room .col file with a Vector2.Zero offset here, whereas
            // PuzzleRoom passes (0, 20) and BulletHellRoom also loads a second file at (5000, 0).
            LoadCollidersFromFile("Bkg/Zone009_FlyingTemple/Inside/lefthub_lobby.col", lxInvisibleWalls, Vector2.Zero, 0);
            // The int array is shared by reference with the blueprint, while afCurrentHeightLayers
            // gets its own float copy of 0 and 60 through the loop. The float array is sized from
            // this literal, so changing the layer count only needs this line.
            int[] numArray = new int[] { 0, 60 };
            blueprint.aiLayerDefaultHeight = numArray;
            afCurrentHeightLayers = new float[numArray.Length];
            for (int i = 0; i < numArray.Length; i++)
            {
                afCurrentHeightLayers[i] = numArray[i];
            }
            // Six entries of 1, whatever the number of spawn points the room defines.
            blueprint.aiSpawnColliderLayer = new int[] { 1, 1, 1, 1, 1, 1 };
            // Both object lists are created empty at the top and attached unchanged, in every zone
            // of this file.
            blueprint.lxStaticLevelObjects = lobps;
            blueprint.lxDynamicLevelObjects = lxDynamicLevelObjects;
            return blueprint;
        }

        /// <summary>
        /// Treasure room lying between the puzzle room (bottom exit) and the crystal challenge (top
        /// exit).
        /// </summary>
        public static LevelBlueprint GetZone_FlyingTemple_LeftHub_TreasureRoom()
        {
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;
            LevelBlueprint blueprint = new LevelBlueprint();
            List<LevelBlueprint.LevelObjectBlueprint> lobps = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> lxDynamicLevelObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<Collider> lxInvisibleWalls = new List<Collider>();
            lxCurrentSC = lxInvisibleWalls;
            blueprint.enZone = Level.ZoneEnum.FlyingTemple_LeftHub_TreasureRoom;
            blueprint.sDialogueFiles = "FlyingTemple";
            blueprint.enRegion = Level.WorldRegion.FlyingFortress;
            blueprint.sMenuBackground = "bg06_flyingfortress";
            blueprint.sDefaultMusic = "FlyingFortress";
            blueprint.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
            blueprint.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone009_FlyingTemple/Inside/F3Skattrum", new Vector2(0f, 0f)));
            blueprint.lrecBattleBoxes.Add(new Rectangle(180, 0x80, 0x126, 0xac));
            blueprint.lxInvisibleWalls = lxInvisibleWalls;
            blueprint.recLevelBounds = new Rectangle(0, 0, 640, 360);
            // The top exit (295, 119, 52x13) leads to CrystalChallenge spawn 0 at (444, 323). The
            // bottom exit (295, 312, 52x15) leads to PuzzleRoom spawn 1 at (120, 145).
            blueprint.lxZoningFields.Add(new Level.ZoningField(new Rectangle(0x127, 0x77, 0x34, 13), Level.ZoneEnum.FlyingTemple_LeftHub_CrystalChallenge, 0));
            blueprint.lxZoningFields.Add(new Level.ZoningField(new Rectangle(0x127, 0x138, 0x34, 15), Level.ZoneEnum.FlyingTemple_LeftHub_PuzzleRoom, 1));
            // The array has length 4, but only indices 0 and 1 are assigned, so indices 2 and 3
            // keep the default (0, 0). Spawn 0 (322, 301) is just above the bottom exit and spawn
            // 1 (321, 146) just below the top one. These match the indices passed by PuzzleRoom
            // (0) and CrystalChallenge (1).
            blueprint.av2SpawnPoint = new Vector2[4];
            blueprint.av2SpawnPoint[0] = new Vector2(322f, 301f);
            blueprint.av2SpawnPoint[1] = new Vector2(321f, 146f);
            LoadCollidersFromFile("Bkg/Zone009_FlyingTemple/Inside/lefthub_treasureroom.col", lxInvisibleWalls, Vector2.Zero, 0);
            int[] numArray = new int[] { 0, 60 };
            blueprint.aiLayerDefaultHeight = numArray;
            afCurrentHeightLayers = new float[numArray.Length];
            for (int i = 0; i < numArray.Length; i++)
            {
                afCurrentHeightLayers[i] = numArray[i];
            }
            blueprint.aiSpawnColliderLayer = new int[] { 1, 1, 1, 1, 1, 1 };
            blueprint.lxStaticLevelObjects = lobps;
            blueprint.lxDynamicLevelObjects = lxDynamicLevelObjects;
            return blueprint;
        }
        /// <summary>
        /// Builds one level holding two areas: the bullet hell room near the origin and the control
        /// room art shifted 5000 units right. The two areas are joined by phasing fields rather
        /// than by a zone change.
        /// </summary>
        public static LevelBlueprint GetZone_FlyingTemple_LeftHub_BulletHellRoom()
        {
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;
            LevelBlueprint blueprint = new LevelBlueprint();
            List<LevelBlueprint.LevelObjectBlueprint> lobps = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> lxDynamicLevelObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<Collider> lxInvisibleWalls = new List<Collider>();
            lxCurrentSC = lxInvisibleWalls;
            blueprint.enZone = Level.ZoneEnum.FlyingTemple_LeftHub_BulletHellRoom;
            blueprint.sDialogueFiles = "FlyingTemple";
            blueprint.enRegion = Level.WorldRegion.FlyingFortress;
            blueprint.sMenuBackground = "bg06_flyingfortress";
            blueprint.sDefaultMusic = "FlyingFortress";
            blueprint.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
            blueprint.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone009_FlyingTemple/Inside/F3BulletHell", new Vector2(0f, 0f)));
            // The (5000, 0) offset puts this sprite far outside the 937 by 823 main area, so the
            // two areas never overlap in world space.
            blueprint.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone009_FlyingTemple/Inside/F3ControlRoom", new Vector2(5000f, 0f)));
            blueprint.lrecBattleBoxes.Add(new Rectangle(150, 0x71, 0x153, 0xc2));
            blueprint.lxInvisibleWalls = lxInvisibleWalls;
            // 0x3a9 by 0x337 is 937 by 823, larger than the 640 by 360 used by the other rooms
            // built here except TanniesCourse.
            blueprint.recLevelBounds = new Rectangle(0, 0, 0x3a9, 0x337);
            // The first partition reuses recLevelBounds for the main area. The second, (5000, 0,
            // 640, 360), covers exactly the shifted control room area. Both use Cave reverb and
            // differ only in the bool argument.
            blueprint.lxLevelPartitions.Add(new Level.LevelPartition(blueprint.recLevelBounds, false, Level.LevelPartition.ReverbSetting.Cave));
            blueprint.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(0x1388, 0, 0x280, 0x168), true, Level.LevelPartition.ReverbSetting.Cave));
            // Phasing fields come in pairs whose destinations land beside the partner field. The
            // field at (508, 357) sends to (5117, 178), and the one at (5085, 142) sends back to
            // (494, 377). The field at (660, 535) sends to (5272, 321), beside the field at (5249,
            // 329) that returns to (679, 554).
            blueprint.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(0x1fc, 0x165, 10, 40), new Vector2(5000f, 0f) + new Vector2(117f, 178f), 2));
            blueprint.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(0x13dd, 0x8e, 20, 0x42), new Vector2(494f, 377f), 2));
            blueprint.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(0x1481, 0x149, 0x33, 12), new Vector2(679f, 554f), 2));
            blueprint.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(660, 0x217, 40, 12), new Vector2(0x1498, 0x141), 2));
            // This exit at (885, 643, 10x41) leads to Lobby spawn 2. The single spawn point (872,
            // 665) sits just left of it and is index 0, the value the Lobby's exit into this room
            // passes.
            blueprint.lxZoningFields.Add(new Level.ZoningField(new Rectangle(0x375, 0x283, 10, 0x29), Level.ZoneEnum.FlyingTemple_LeftHub_Lobby, 2));
            blueprint.av2SpawnPoint = new Vector2[] { new Vector2(872f, 665f) };
            LoadCollidersFromFile("Bkg/Zone009_FlyingTemple/Inside/bullethelltest.col", lxInvisibleWalls, Vector2.Zero, 0);
            // Loads the same .col file the ControlRoom zone uses, with the same (5000, 0) offset
            // given to the F3ControlRoom sprite and the second partition.
            LoadCollidersFromFile("Bkg/Zone009_FlyingTemple/Inside/lefthub_controlroom.col", lxInvisibleWalls, new Vector2(5000f, 0f), 0);
            int[] numArray = new int[] { 0, 60 };
            blueprint.aiLayerDefaultHeight = numArray;
            afCurrentHeightLayers = new float[numArray.Length];
            for (int i = 0; i < numArray.Length; i++)
            {
                afCurrentHeightLayers[i] = numArray[i];
            }
            blueprint.aiSpawnColliderLayer = new int[] { 1, 1, 1, 1, 1, 1 };
            blueprint.lxStaticLevelObjects = lobps;
            blueprint.lxDynamicLevelObjects = lxDynamicLevelObjects;
            return blueprint;
        }

        /// <summary>
        /// Puzzle room linking the lobby through its left exit and the treasure room through its
        /// upper exit.
        /// </summary>
        public static LevelBlueprint GetZone_FlyingTemple_LeftHub_PuzzleRoom()
        {
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;
            LevelBlueprint blueprint = new LevelBlueprint();
            List<LevelBlueprint.LevelObjectBlueprint> lobps = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> lxDynamicLevelObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<Collider> lxInvisibleWalls = new List<Collider>();
            lxCurrentSC = lxInvisibleWalls;
            blueprint.enZone = Level.ZoneEnum.FlyingTemple_LeftHub_PuzzleRoom;
            blueprint.sDialogueFiles = "FlyingTemple";
            blueprint.enRegion = Level.WorldRegion.FlyingFortress;
            blueprint.sMenuBackground = "bg06_flyingfortress";
            blueprint.sDefaultMusic = "FlyingFortress";
            blueprint.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
            // The BG sprite is placed at (-100, 0) with an extra (0.2, 0.2) vector. PineOffice
            // uses the same vector for BG, and TanniesCourse uses (0.05, 0.05).
            blueprint.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone009_FlyingTemple/Inside/BG", new Vector2(-100f, 0f), new Vector2(0.2f, 0.2f)));
            blueprint.lrecBattleBoxes.Add(new Rectangle(150, 0x71, 0x153, 0xc2));
            blueprint.lxInvisibleWalls = lxInvisibleWalls;
            blueprint.recLevelBounds = new Rectangle(0, 0, 640, 360);
            // The left exit (19, 211, 10x51) goes to Lobby spawn 1 at (524, 216), and the upper
            // exit (100, 127, 39x8) goes to TreasureRoom spawn 0. Spawn [0] (53, 230) is right of
            // the left exit, and [1] (120, 145) is below the upper exit.
            blueprint.lxZoningFields.Add(new Level.ZoningField(new Rectangle(0x13, 0xd3, 10, 0x33), Level.ZoneEnum.FlyingTemple_LeftHub_Lobby, 1));
            blueprint.lxZoningFields.Add(new Level.ZoningField(new Rectangle(100, 0x7f, 0x27, 8), Level.ZoneEnum.FlyingTemple_LeftHub_TreasureRoom, 0));
            blueprint.av2SpawnPoint = new Vector2[2];
            blueprint.av2SpawnPoint[0] = new Vector2(53f, 230f);
            blueprint.av2SpawnPoint[1] = new Vector2(120f, 145f);
            // This is the only load in this file that passes (0, 20) as the offset; the others
            // pass Vector2.Zero or, for the shifted control room, (5000, 0).
            LoadCollidersFromFile("Bkg/Zone009_FlyingTemple/Inside/lefthub_pusselrum.col", lxInvisibleWalls, new Vector2(0f, 20f), 0);
            int[] numArray = new int[] { 0, 60 };
            blueprint.aiLayerDefaultHeight = numArray;
            afCurrentHeightLayers = new float[numArray.Length];
            for (int i = 0; i < numArray.Length; i++)
            {
                afCurrentHeightLayers[i] = numArray[i];
            }
            blueprint.aiSpawnColliderLayer = new int[] { 1, 1, 1, 1, 1, 1 };
            blueprint.lxStaticLevelObjects = lobps;
            blueprint.lxDynamicLevelObjects = lxDynamicLevelObjects;
            return blueprint;
        }

        /// <summary>
        /// Control room built as its own zone at the origin, using the same art and .col file that
        /// BulletHellRoom places at x 5000.
        /// </summary>
        public static LevelBlueprint GetZone_FlyingTemple_LeftHub_ControlRoom()
        {
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;
            LevelBlueprint blueprint = new LevelBlueprint();
            List<LevelBlueprint.LevelObjectBlueprint> lobps = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> lxDynamicLevelObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<Collider> lxInvisibleWalls = new List<Collider>();
            lxCurrentSC = lxInvisibleWalls;
            blueprint.enZone = Level.ZoneEnum.FlyingTemple_LeftHub_ControlRoom;
            blueprint.sDialogueFiles = "FlyingTemple";
            blueprint.enRegion = Level.WorldRegion.FlyingFortress;
            blueprint.sMenuBackground = "bg06_flyingfortress";
            blueprint.sDefaultMusic = "FlyingFortress";
            blueprint.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
            blueprint.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone009_FlyingTemple/Inside/F3ControlRoom", new Vector2(0f, 0f)));
            blueprint.lrecBattleBoxes.Add(new Rectangle(150, 0x71, 0x153, 0xc2));
            blueprint.lxInvisibleWalls = lxInvisibleWalls;
            blueprint.recLevelBounds = new Rectangle(0, 0, 640, 360);
            // Uses the ZoningField overload taking two rectangles, both (269, 322, 84x11) here. It
            // leads to PuzzleRoom spawn 1, the same target as TreasureRoom's bottom exit.
            blueprint.lxZoningFields.Add(new Level.ZoningField(new Rectangle(0x10d, 0x142, 0x54, 11), new Rectangle(0x10d, 0x142, 0x54, 11), Level.ZoneEnum.FlyingTemple_LeftHub_PuzzleRoom, 1));
            blueprint.av2SpawnPoint = new Vector2[2];
            blueprint.av2SpawnPoint[0] = new Vector2(308f, 302f);
            blueprint.av2SpawnPoint[1] = new Vector2(157f, 215f);
            LoadCollidersFromFile("Bkg/Zone009_FlyingTemple/Inside/lefthub_controlroom.col", lxInvisibleWalls, Vector2.Zero, 0);
            int[] numArray = new int[] { 0, 60 };
            blueprint.aiLayerDefaultHeight = numArray;
            afCurrentHeightLayers = new float[numArray.Length];
            for (int i = 0; i < numArray.Length; i++)
            {
                afCurrentHeightLayers[i] = numArray[i];
            }
            blueprint.aiSpawnColliderLayer = new int[] { 1, 1, 1, 1, 1, 1 };
            blueprint.lxStaticLevelObjects = lobps;
            blueprint.lxDynamicLevelObjects = lxDynamicLevelObjects;
            return blueprint;
        }

        /// <summary>
        /// Crystal challenge room with three exits, to TreasureRoom, MainGenerator and PineOffice.
        /// </summary>
        public static LevelBlueprint GetZone_FlyingTemple_LeftHub_CrystalChallenge()
        {
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;
            LevelBlueprint blueprint = new LevelBlueprint();
            List<LevelBlueprint.LevelObjectBlueprint> lobps = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> lxDynamicLevelObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<Collider> lxInvisibleWalls = new List<Collider>();
            lxCurrentSC = lxInvisibleWalls;
            blueprint.enZone = Level.ZoneEnum.FlyingTemple_LeftHub_CrystalChallenge;
            blueprint.sDialogueFiles = "FlyingTemple";
            blueprint.enRegion = Level.WorldRegion.FlyingFortress;
            blueprint.sMenuBackground = "bg06_flyingfortress";
            blueprint.sDefaultMusic = "";
            blueprint.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
            blueprint.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone009_FlyingTemple/Inside/F3CrystalChallenge", new Vector2(0f, 0f)));
            blueprint.lrecBattleBoxes.Add(new Rectangle(150, 0x71, 0x153, 0xc2));
            blueprint.lxInvisibleWalls = lxInvisibleWalls;
            blueprint.recLevelBounds = new Rectangle(0, 0, 640, 360);
            // The right exit (420, 333) goes to TreasureRoom spawn 1, the left exit (183, 333) to
            // MainGenerator, and the top exit (305, 97) to PineOffice spawn 0. Spawns [0] (444,
            // 323), [1] (207, 328) and [2] (324, 112) sit beside these exits in the same order.
            blueprint.lxZoningFields.Add(new Level.ZoningField(new Rectangle(420, 0x14d, 0x31, 10), Level.ZoneEnum.FlyingTemple_LeftHub_TreasureRoom, 1));
            blueprint.lxZoningFields.Add(new Level.ZoningField(new Rectangle(0xb7, 0x14d, 0x31, 10), Level.ZoneEnum.FlyingTemple_MainGenerator, 4));
            blueprint.lxZoningFields.Add(new Level.ZoningField(new Rectangle(0x131, 0x61, 0x26, 7), Level.ZoneEnum.FlyingTemple_PineOffice, 0));
            blueprint.av2SpawnPoint = new Vector2[3];
            blueprint.av2SpawnPoint[0] = new Vector2(444f, 323f);
            blueprint.av2SpawnPoint[1] = new Vector2(207f, 328f);
            blueprint.av2SpawnPoint[2] = new Vector2(324f, 112f);
            LoadCollidersFromFile("Bkg/Zone009_FlyingTemple/Inside/lefthub_crystalchallenge.col", lxInvisibleWalls, Vector2.Zero, 0);
            int[] numArray = new int[] { 0, 60 };
            blueprint.aiLayerDefaultHeight = numArray;
            afCurrentHeightLayers = new float[numArray.Length];
            for (int i = 0; i < numArray.Length; i++)
            {
                afCurrentHeightLayers[i] = numArray[i];
            }
            blueprint.aiSpawnColliderLayer = new int[] { 1, 1, 1, 1, 1, 1 };
            blueprint.lxStaticLevelObjects = lobps;
            blueprint.lxDynamicLevelObjects = lxDynamicLevelObjects;
            return blueprint;
        }

        /// <summary>
        /// Office room with a single exit back to the crystal challenge.
        /// </summary>
        public static LevelBlueprint GetZone_FlyingTemple_PineOffice()
        {
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;
            LevelBlueprint blueprint = new LevelBlueprint();
            List<LevelBlueprint.LevelObjectBlueprint> lobps = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> lxDynamicLevelObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<Collider> lxInvisibleWalls = new List<Collider>();
            lxCurrentSC = lxInvisibleWalls;
            blueprint.enZone = Level.ZoneEnum.FlyingTemple_PineOffice;
            blueprint.sDialogueFiles = "FlyingTemple";
            blueprint.enRegion = Level.WorldRegion.FlyingFortress;
            blueprint.sMenuBackground = "bg06_flyingfortress";
            blueprint.sDefaultMusic = "";
            blueprint.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
            // BG is added first, at (100, 0) with the same (0.2, 0.2) vector as in PuzzleRoom, and
            // the PineOffice art is added after it at the origin.
            blueprint.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone009_FlyingTemple/Inside/BG", new Vector2(100f, 0f), new Vector2(0.2f, 0.2f)));
            blueprint.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone009_FlyingTemple/Inside/PineOffice", new Vector2(0f, 0f)));
            blueprint.lrecBattleBoxes.Add(new Rectangle(150, 0x71, 0x153, 0xc2));
            blueprint.lxInvisibleWalls = lxInvisibleWalls;
            blueprint.recLevelBounds = new Rectangle(0, 0, 640, 360);
            // The exit (296, 333, 49x7) passes 2, which is CrystalChallenge's top spawn at (324,
            // 112). Spawn 0 (320, 323) sits just above the exit and is the index CrystalChallenge
            // passes into this room. Spawn 1 repeats the coordinates of CrystalChallenge's spawn
            // 1.
            blueprint.lxZoningFields.Add(new Level.ZoningField(new Rectangle(0x128, 0x14d, 0x31, 7), Level.ZoneEnum.FlyingTemple_LeftHub_CrystalChallenge, 2));
            blueprint.av2SpawnPoint = new Vector2[2];
            blueprint.av2SpawnPoint[0] = new Vector2(320f, 323f);
            blueprint.av2SpawnPoint[1] = new Vector2(207f, 328f);
            LoadCollidersFromFile("Bkg/Zone009_FlyingTemple/Inside/pineoffice.col", lxInvisibleWalls, Vector2.Zero, 0);
            int[] numArray = new int[] { 0, 60 };
            blueprint.aiLayerDefaultHeight = numArray;
            afCurrentHeightLayers = new float[numArray.Length];
            for (int i = 0; i < numArray.Length; i++)
            {
                afCurrentHeightLayers[i] = numArray[i];
            }
            blueprint.aiSpawnColliderLayer = new int[] { 1, 1, 1, 1, 1, 1 };
            blueprint.lxStaticLevelObjects = lobps;
            blueprint.lxDynamicLevelObjects = lxDynamicLevelObjects;
            return blueprint;
        }

        /// <summary>
        /// A tall course, 640 wide and 1756 (0x6dc) high, whose horizontal bounds depend on two
        /// flags. No battle box is added here, unlike every other zone in this file.
        /// </summary>
        public static LevelBlueprint GetZone_FlyingTemple_TanniesCourse()
        {
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;
            LevelBlueprint blueprint = new LevelBlueprint();
            List<LevelBlueprint.LevelObjectBlueprint> lobps = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> lxDynamicLevelObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<Collider> lxInvisibleWalls = new List<Collider>();
            lxCurrentSC = lxInvisibleWalls;
            blueprint.enZone = Level.ZoneEnum.FlyingTemple_TanniesCourse;
            blueprint.sDialogueFiles = "FlyingTemple";
            blueprint.enRegion = Level.WorldRegion.FlyingFortress;
            blueprint.sMenuBackground = "bg06_flyingfortress";
            blueprint.sDefaultMusic = "";
            blueprint.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
            blueprint.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone009_FlyingTemple/Inside/BG", new Vector2(0f, 0f), new Vector2(0.05f, 0.05f)));
            blueprint.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone009_FlyingTemple/Inside/TannieCourse", new Vector2(0f, 0f)));
            blueprint.lxInvisibleWalls = lxInvisibleWalls;
            blueprint.recLevelBounds = new Rectangle(0, 0, 640, 0x6dc);
            // While section 1 is flagged and the course is not yet flagged completed, the bounds
            // extend 100 units to the left only: x runs from -100 to 640, since -100 + 740 = 640.
            // In any other flag state the 0 to 640 range set above stays.
            if (CAS.Flags.Contains(FlagCodex.FlagID.FlyingTemple_TanniesCourseSection1) && !(SoG.CAS.Flags.Contains(SoG.FlagCodex.FlagID.FlyingTemple_TanniesCourseCompleted)))
            {
                blueprint.recLevelBounds = new Rectangle(-100, 0, 740, 0x6dc);
            }
            // The bottom exit is at (295, 1730, 48x7), and spawn 0 at (320, 1722) sits just above
            // it.
            blueprint.lxZoningFields.Add(new Level.ZoningField(new Rectangle(0x127, 0x6c2, 0x30, 7), Level.ZoneEnum.FlyingTemple_RightHub_OutsideBridge, 2));
            // The array has length 2, but only index 0 is assigned, so index 1 keeps the default
            // (0, 0).
            blueprint.av2SpawnPoint = new Vector2[2];
            blueprint.av2SpawnPoint[0] = new Vector2(320f, 1722f);
            LoadCollidersFromFile("Bkg/Zone009_FlyingTemple/Inside/tanniescourse.col", lxInvisibleWalls, Vector2.Zero, 0);
            int[] numArray = new int[] { 0, 60 };
            blueprint.aiLayerDefaultHeight = numArray;
            afCurrentHeightLayers = new float[numArray.Length];
            for (int i = 0; i < numArray.Length; i++)
            {
                afCurrentHeightLayers[i] = numArray[i];
            }
            blueprint.aiSpawnColliderLayer = new int[] { 1, 1, 1, 1, 1, 1 };
            blueprint.lxStaticLevelObjects = lobps;
            blueprint.lxDynamicLevelObjects = lxDynamicLevelObjects;
            return blueprint;
        }
    }
}
