/*
 * Builds the level blueprints for two linked cave zones in the Desert region. Each builder first
 * resets the loader's shared static state: height layers, collider offset and current collider
 * list. It then fills a fresh LevelBlueprint with zone identity, backgrounds, partitions,
 * transition fields, spawn points and colliders, and publishes the height layers just before
 * returning. The first zone packs seven 640x360 rooms into one blueprint, each shifted diagonally
 * from the start room, and moves the player between them with phasing fields. The second zone is a
 * single room whose background variant comes from a persisted difficulty value; its exits lead
 * back to the first zone or into itself.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

using SoG;

namespace LevelLoading
{
    partial class Loader
    {
        /// <summary>
        /// Lays out seven rooms in one level: a start room at the origin, five middle rooms at
        /// (3000,3000) through (7000,7000) in 1000-unit steps, and an end room at (8000,8000). The
        /// same offset is used for each room's background, partition, collider file and phasing
        /// targets, so moving a room means changing all four together.
        /// </summary>
        public static LevelBlueprint GetZone_Desert_MathOptional01()
        {
            // Clears static loader state left by the previous build; the new height layers are
            // only published after the colliders have been loaded.
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;
            LevelBlueprint retLevelBlueprint = new LevelBlueprint();

            List<LevelBlueprint.LevelObjectBlueprint> allStaticLevelObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> allDynamicLevelObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<Collider> allWalls = new List<Collider>();

            // Points the shared current-collider list at this level's wall list, the same list
            // later stored as lxInvisibleWalls and passed to LoadCollidersFromFile.
            lxCurrentSC = allWalls;

            retLevelBlueprint.enZone = Level.ZoneEnum.Desert_MathOptional01;
            retLevelBlueprint.sDialogueFiles = "Desert";
            retLevelBlueprint.enRegion = Level.WorldRegion.Desert;
            retLevelBlueprint.sMenuBackground = "bg13_desert";
            retLevelBlueprint.sDefaultMusic = "Desert";

            retLevelBlueprint.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
            // The middle rooms cycle through the a, b, c backgrounds (3000 a, 4000 b, 5000 c, 6000
            // a, 7000 b), while all of them share one collider file.
            retLevelBlueprint.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone017_Desert/BonusMathCave01", new Vector2(0, 0)));
            retLevelBlueprint.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone017_Desert/BonusMathCave02a", new Vector2(3000, 3000)));
            retLevelBlueprint.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone017_Desert/BonusMathCave02b", new Vector2(4000, 4000)));
            retLevelBlueprint.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone017_Desert/BonusMathCave02c", new Vector2(5000, 5000)));
            retLevelBlueprint.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone017_Desert/BonusMathCave02a", new Vector2(6000, 6000)));
            retLevelBlueprint.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone017_Desert/BonusMathCave02b", new Vector2(7000, 7000)));
            retLevelBlueprint.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone017_Desert/BonusMathCaveEnd", new Vector2(8000, 8000)));
            retLevelBlueprint.lxInvisibleWalls = allWalls;

            retLevelBlueprint.recLevelBounds = new Rectangle(0, 0, 640, 360);
            // One partition per room, each the room's 640x360 rectangle at the same offset as its
            // background.
            retLevelBlueprint.lxLevelPartitions.Add(new Level.LevelPartition(retLevelBlueprint.recLevelBounds, false, Level.LevelPartition.ReverbSetting.Normal));
            retLevelBlueprint.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(3000, 3000, 640, 360), false, Level.LevelPartition.ReverbSetting.Normal));
            retLevelBlueprint.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(4000, 4000, 640, 360), false, Level.LevelPartition.ReverbSetting.Normal));
            retLevelBlueprint.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(5000, 5000, 640, 360), false, Level.LevelPartition.ReverbSetting.Normal));
            retLevelBlueprint.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(6000, 6000, 640, 360), false, Level.LevelPartition.ReverbSetting.Normal));
            retLevelBlueprint.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(7000, 7000, 640, 360), false, Level.LevelPartition.ReverbSetting.Normal));
            retLevelBlueprint.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(8000, 8000, 640, 360), false, Level.LevelPartition.ReverbSetting.Normal));

            // The bottom of the start room leads to Desert_Left spawn 1; the small field in the
            // end room at (8308,8108) enters Desert_MathOptional02 at its spawn 0.
            retLevelBlueprint.lxZoningFields.Add(new Level.ZoningField(new Rectangle(286, 341, 66, 11), Level.ZoneEnum.Desert_Left, 1));
            retLevelBlueprint.lxZoningFields.Add(new Level.ZoningField(new Rectangle(8308, 8108, 24, 8), Level.ZoneEnum.Desert_MathOptional02, 0));

            // Each room has an upper field that phases forward and a lower field that phases back.
            // Forward targets are next room offset + (322,338); this one lands at (3322,3338),
            // just above the next room's lower field starting at y 3341. Backward targets are
            // previous room offset + (321,104), just below a middle room's upper field at y 88 to
            // 96.
            retLevelBlueprint.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(303, 108, 36, 8), new Vector2(3000, 3000) + new Vector2(322, 333)+new Vector2(0,5), 1));
            // Returning to the start room lands at (321,124) rather than y 104 because the start
            // room's upper field sits lower, at y 108 to 116.
            retLevelBlueprint.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(3286, 3341, 66, 11), new Vector2(321, 124), 1));
            retLevelBlueprint.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(3303, 3088, 36, 8), new Vector2(4000, 4000) + new Vector2(322, 333)+new Vector2(0,5), 1));
            retLevelBlueprint.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(4286, 4341, 66, 11), new Vector2(3000, 3000) + new Vector2(321, 104), 1));
            retLevelBlueprint.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(4303, 4088, 36, 8), new Vector2(5000, 5000) + new Vector2(322, 333)+new Vector2(0,5), 1));
            retLevelBlueprint.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(5286, 5341, 66, 11), new Vector2(4000, 4000) + new Vector2(321, 104), 1));
            retLevelBlueprint.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(5303, 5088, 36, 8), new Vector2(6000, 6000) + new Vector2(322, 333)+new Vector2(0,5), 1));
            retLevelBlueprint.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(6286, 6341, 66, 11), new Vector2(5000, 5000) + new Vector2(321, 104), 1));
            retLevelBlueprint.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(6303, 6088, 36, 8), new Vector2(7000, 7000) + new Vector2(322, 333)+new Vector2(0,5), 1));
            retLevelBlueprint.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(7286, 7341, 66, 11), new Vector2(6000, 6000) + new Vector2(321, 104), 1));
            // The last forward jump uses (323,319)+(0,5) and lands at (8323,8324), above the end
            // room's lower field that begins at y 8336.
            retLevelBlueprint.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(7303, 7088, 36, 8), new Vector2(8000, 8000) + new Vector2(323, 319)+new Vector2(0,5), 1));
            // The end room's lower field phases back into the fifth middle room at (7321,7104).
            retLevelBlueprint.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(8291, 8336, 58, 9), new Vector2(7000, 7000) + new Vector2(321, 104), 1));


            // Slots 2 to 4 keep the default Vector2.Zero. Spawn 0 (322,334) sits just above the
            // start room's bottom exit. Spawn 1 resolves to (8321,8122), just below the end room's
            // zoning field, and is where Desert_MathOptional02's bottom exit arrives.
            retLevelBlueprint.av2SpawnPoint = new Vector2[5];
            retLevelBlueprint.av2SpawnPoint[0] = new Vector2(322, 334);
            retLevelBlueprint.av2SpawnPoint[1] = new Vector2(321, 122) + new Vector2(8000, 8000);

            // Each collider file is loaded with its room's offset so the walls line up with the
            // background drawn at that offset.
            LoadCollidersFromFile("Bkg/Zone017_Desert/BonusMathCave01.col", allWalls, new Vector2(0, 0));
            LoadCollidersFromFile("Bkg/Zone017_Desert/BonusMathCave02.col", allWalls, new Vector2(3000, 3000));
            LoadCollidersFromFile("Bkg/Zone017_Desert/BonusMathCave02.col", allWalls, new Vector2(4000, 4000));
            LoadCollidersFromFile("Bkg/Zone017_Desert/BonusMathCave02.col", allWalls, new Vector2(5000, 5000));
            LoadCollidersFromFile("Bkg/Zone017_Desert/BonusMathCave02.col", allWalls, new Vector2(6000, 6000));
            LoadCollidersFromFile("Bkg/Zone017_Desert/BonusMathCave02.col", allWalls, new Vector2(7000, 7000));
            LoadCollidersFromFile("Bkg/Zone017_Desert/BonusMathCaveEnd.col", allWalls, new Vector2(8000, 8000));

            // Layer 0 is at height 0 and layer 1 at 45; the blueprint keeps this int array.
            int[] defaultLayerHeights = new int[2]
            {
                0,
                45
            };
            retLevelBlueprint.aiLayerDefaultHeight = defaultLayerHeights;

            // A separate float copy goes into the static afCurrentHeightLayers, so changes to one
            // array do not touch the other.
            float[] layerHeights = new float[defaultLayerHeights.Length];
            for (int i = 0; i < defaultLayerHeights.Length; ++i) layerHeights[i] = defaultLayerHeights[i];
            afCurrentHeightLayers = layerHeights;

            // All six entries pick collider layer 1.
            retLevelBlueprint.aiSpawnColliderLayer = new int[6] { 1, 1, 1, 1, 1, 1 };

            retLevelBlueprint.lxStaticLevelObjects = allStaticLevelObjects;
            retLevelBlueprint.lxDynamicLevelObjects = allDynamicLevelObjects;

            return retLevelBlueprint;
        }
        /// <summary>
        /// Builds a one-room zone whose background depends on the persisted CalculusDifficulty
        /// value and whose top field targets this same zone.
        /// </summary>
        public static LevelBlueprint GetZone_Desert_MathOptional02()
        {
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;
            LevelBlueprint retLevelBlueprint = new LevelBlueprint();

            List<LevelBlueprint.LevelObjectBlueprint> allStaticLevelObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> allDynamicLevelObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<Collider> allWalls = new List<Collider>();

            lxCurrentSC = allWalls;

            retLevelBlueprint.enZone = Level.ZoneEnum.Desert_MathOptional02;
            retLevelBlueprint.sDialogueFiles = "Desert";
            retLevelBlueprint.enRegion = Level.WorldRegion.Desert;
            retLevelBlueprint.sMenuBackground = "bg13_desert";
            retLevelBlueprint.sDefaultMusic = "Desert";

            int iDifficulty=1;
            // The stored value is cast to int before the integer division by 2, because a cast
            // binds tighter than /: 5 becomes 2 and 3 becomes 1. A missing key keeps the default
            // 1.
            if (Program.game.xGameSessionData.dsfArbitraryPersistentValues.ContainsKey("CalculusDifficulty")) iDifficulty=(int)Program.game.xGameSessionData.dsfArbitraryPersistentValues["CalculusDifficulty"]/2;
            // The halved value picks a, b, c by its remainder mod 3: 0 gives a, 1 gives b, 2 gives
            // c, 3 gives a again. A negative value has a negative remainder in C#, so it falls
            // through to a.
            string sLetter="a"; if (iDifficulty%3==1) sLetter="b"; else if (iDifficulty%3==2) sLetter="c";

            retLevelBlueprint.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
            // Only the background varies with difficulty; the collider file loaded below is the
            // same for every letter.
            retLevelBlueprint.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone017_Desert/BonusMathCave02"+sLetter, new Vector2(0, 0)));
            retLevelBlueprint.lxInvisibleWalls = allWalls;

            retLevelBlueprint.recLevelBounds = new Rectangle(0, 0, 640, 360);
            retLevelBlueprint.lxLevelPartitions.Add(new Level.LevelPartition(retLevelBlueprint.recLevelBounds, false, Level.LevelPartition.ReverbSetting.Normal));

            // The bottom exit returns to Desert_MathOptional01 spawn 1, in that zone's end room
            // beside its field leading here. The top field targets this zone's spawn 0 (322,335),
            // just above the bottom exit.
            retLevelBlueprint.lxZoningFields.Add(new Level.ZoningField(new Rectangle(286, 341, 66, 11), Level.ZoneEnum.Desert_MathOptional01, 1));
            retLevelBlueprint.lxZoningFields.Add(new Level.ZoningField(new Rectangle(303, 88, 36, 8), Level.ZoneEnum.Desert_MathOptional02, 0));

            retLevelBlueprint.av2SpawnPoint = new Vector2[5];
            retLevelBlueprint.av2SpawnPoint[0] = new Vector2(322, 335);
            retLevelBlueprint.av2SpawnPoint[1] = new Vector2(319, 101) + new Vector2(8000, 8000);

            LoadCollidersFromFile("Bkg/Zone017_Desert/BonusMathCave02.col", allWalls, new Vector2(0, 0));

            int[] defaultLayerHeights = new int[2]
            {
                0,
                45
            };
            retLevelBlueprint.aiLayerDefaultHeight = defaultLayerHeights;

            float[] layerHeights = new float[defaultLayerHeights.Length];
            for (int i = 0; i < defaultLayerHeights.Length; ++i) layerHeights[i] = defaultLayerHeights[i];
            // Published last, after the colliders have been loaded, in the same order as the first
            // builder.
            afCurrentHeightLayers = layerHeights;

            retLevelBlueprint.aiSpawnColliderLayer = new int[6] { 1, 1, 1, 1, 1, 1 };

            retLevelBlueprint.lxStaticLevelObjects = allStaticLevelObjects;
            retLevelBlueprint.lxDynamicLevelObjects = allDynamicLevelObjects;

            return retLevelBlueprint;
        }
    }
}
