/*
 * Builds the level blueprints for the flying-temple zones covered here: the central lobby, the
 * main generator, both outside bridges, and the right hub's lobby, miniboss and generator rooms.
 * Each static method follows the same sequence. It clears the shared static loader state, creates
 * a fresh blueprint with its object and wall lists, and points lxCurrentSC at the new wall list.
 * It then fills in zone metadata, background art, battle boxes, bounds, zoning fields and spawn
 * points, loads collider files into that wall list and, in most methods, publishes height layers.
 * Rooms that share one zone sit side by side at large x offsets, and the same offset is applied to
 * their art, partitions, colliders, fields and spawn points.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using SoG;

namespace LevelLoading
{
    public partial class Loader
    {
        #region MAIN TEMPLE
        /// <summary>
        /// Lobby with exits on its right edge to the right bridge, its left edge to the left
        /// bridge, its top to the main generator and its bottom to the outside entrance, plus one
        /// spawn point per arrival route.
        /// </summary>
        public static LevelBlueprint GetZone_FlyingTemple_Lobby()
        {
            // The static height-layer array and collider offset are cleared first so nothing from
            // the previously built zone carries over; the height array is only republished near
            // the end, after the collider files are loaded, so it is null while they load.
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;
            LevelBlueprint levelBP = new LevelBlueprint();
            List<LevelBlueprint.LevelObjectBlueprint> lxStaticLevelObjectBlueprint = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> lxDynamicLevelObjectBlueprint = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<Collider> lxInvisibleWalls = new List<Collider>();

            // lxCurrentSC is pointed at this zone's wall list before any colliders are loaded, and
            // the same list object is later stored on the blueprint, so walls added through either
            // reference end up in one list.
            lxCurrentSC = lxInvisibleWalls;
            levelBP.enZone = Level.ZoneEnum.FlyingTemple_Lobby;
            levelBP.sDialogueFiles = "FlyingTemple";
            levelBP.enRegion = Level.WorldRegion.FlyingFortress;
            levelBP.sMenuBackground = "bg06_flyingfortress";
            levelBP.sDefaultMusic = "FlyingFortress";

            levelBP.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
            levelBP.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone009_FlyingTemple/Inside/BG", new Vector2(0, 0), new Vector2(0.2f, 0.2f)));

            levelBP.lrecBattleBoxes.Add(new Rectangle(150, 113, 339, 194));

            levelBP.lxInvisibleWalls = lxInvisibleWalls;
            levelBP.recLevelBounds = new Rectangle(0, 0, 640, 487);  

            //Zoning fields
            levelBP.lxZoningFields.Add(new Level.ZoningField(new Rectangle(558, 231, 13, 42), Level.ZoneEnum.FlyingTemple_RightHub_OutsideBridge, 0));
            // In every zoning field shown here, the last number equals the index of the
            // destination's spawn point labelled as coming from this zone: the right-bridge field
            // above and this left-bridge field both pass 0, and spawn 0 of each bridge is labelled
            // from lobby.
            levelBP.lxZoningFields.Add(new Level.ZoningField(new Rectangle(71, 231, 13, 42), Level.ZoneEnum.FlyingTemple_LeftHub_OutsideBridge, 0));
            // Passes 0, matching the main generator's spawn 0 at (324, 712), labelled from lobby.
            levelBP.lxZoningFields.Add(new Level.ZoningField(new Rectangle(300, 100, 42, 18), Level.ZoneEnum.FlyingTemple_MainGenerator, 0));
            levelBP.lxZoningFields.Add(new Level.ZoningField(new Rectangle(291, 457, 61, 13), Level.ZoneEnum.FlyingTemple_OutsideEntrance, 1));

            //spawn points
            levelBP.av2SpawnPoint = new Vector2[4];
            // Each spawn sits just inside its matching exit: spawn 1 at x 547 is beside the
            // right-bridge field starting at x 558, and spawn 3 at y 127 is just below the
            // generator field ending at y 118. Other zones reach these points by index, so
            // reordering them pairs their zoning numbers with the wrong spawns.
            levelBP.av2SpawnPoint[0] = new Vector2(320, 445); //from bridge
            levelBP.av2SpawnPoint[1] = new Vector2(547, 249); //from right hub
            levelBP.av2SpawnPoint[2] = new Vector2(97, 250); //from left hub
            levelBP.av2SpawnPoint[3] = new Vector2(320, 127); //from generator

            // The lobby is a single room at the origin, so its colliders are added with no offset.
            LoadCollidersFromFile("Bkg/Zone009_FlyingTemple/Inside/lobby.col", lxInvisibleWalls, Vector2.Zero, 0);

            // The lobby waypoint file is registered at offset zero, matching the zero collider
            // offset.
            levelBP.dsv2ElmevoWaypointFiles["Bkg/Zone009_FlyingTemple/Inside/Lobby.wpt"] = Vector2.Zero;
            int[] aiLayerDefaultHeight;
            // Two height layers, 0 and 70; the same array object is stored on the blueprint and
            // kept in the local for the copy below.
            levelBP.aiLayerDefaultHeight = aiLayerDefaultHeight = new int[] { 0, 70 };
            float[] level;
            // A separate float array of the same length is built and published as
            // afCurrentHeightLayers, so writes to it leave the blueprint's int array untouched;
            // for example, { 0, 70 } becomes { 0f, 70f }.
            afCurrentHeightLayers = level = new float[aiLayerDefaultHeight.Length];
            for (int i = 0; i < aiLayerDefaultHeight.Length; i++)
            {
                level[i] = aiLayerDefaultHeight[i];
            }
            // All six entries are 1 here, while the two bridge zones set the second entry to 2.
            levelBP.aiSpawnColliderLayer = new int[] { 1, 1, 1, 1, 1, 1 };

            // The object lists are attached still empty; this method adds nothing to them.
            levelBP.lxStaticLevelObjects = lxStaticLevelObjectBlueprint;
            levelBP.lxDynamicLevelObjects = lxDynamicLevelObjectBlueprint;
            return levelBP;
        }
        /// <summary>
        /// Main generator zone holding three rooms: the central generator room at the origin, the
        /// right hub's generator room at x 10000 and the left hub's at x 20000. The wide gaps keep
        /// the rooms' coordinates apart, so one collider list and one set of fields can serve all
        /// three.
        /// </summary>
        public static LevelBlueprint GetZone_FlyingTemple_MainGenerator()
        {
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;
            LevelBlueprint levelBP = new LevelBlueprint();

            List<LevelBlueprint.LevelObjectBlueprint> lxStaticLevelObjectBlueprint = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> lxDynamicLevelObjectBlueprint = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<Collider> lxInvisibleWalls = new List<Collider>();

            lxCurrentSC = lxInvisibleWalls;
            levelBP.enZone = Level.ZoneEnum.FlyingTemple_MainGenerator;
            levelBP.sDialogueFiles = "FlyingTemple";
            levelBP.enRegion = Level.WorldRegion.FlyingFortress;
            levelBP.sMenuBackground = "bg06_flyingfortress";
            levelBP.sDefaultMusic = "FlyingFortress";

            levelBP.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
            // Each room's art is placed at its room offset; these x values have to stay equal to
            // the partition, collider, field and spawn offsets below.
            levelBP.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone009_FlyingTemple/Inside/MainGeneratorRoom", new Vector2(0, 0)));
            levelBP.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone009_FlyingTemple/Inside/F2Generator", new Vector2(10000, 0)));
            levelBP.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone009_FlyingTemple/Inside/F3Generator", new Vector2(20000, 0)));

            levelBP.lrecBattleBoxes.Add(new Rectangle(150, 113, 339, 194));
            // The bounds cover only the first room, 640 by 769; the rooms at 10000 and 20000 are
            // described by their own partitions.
            levelBP.recLevelBounds = new Rectangle(0, 0, 640, 769);
            // One partition per room, the first reusing the bounds rectangle and the others 640 by
            // 360 and 640 by 540 at their room offsets; every field and spawn point in this method
            // lies inside one of the three.
            levelBP.lxLevelPartitions.Add(new Level.LevelPartition(levelBP.recLevelBounds, false, Level.LevelPartition.ReverbSetting.Normal));
            levelBP.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(10000, 0, 640, 360), false, Level.LevelPartition.ReverbSetting.Normal));
            levelBP.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(20000, 0, 640, 540), false, Level.LevelPartition.ReverbSetting.Normal));

            levelBP.lxInvisibleWalls = lxInvisibleWalls;
            // These two fields are the RightHub_GeneratorRoom fields shifted by 10000: (530, 159)
            // becomes (10530, 159) and (273, 329) becomes (10273, 329), with the same exit
            // numbers.
            levelBP.lxZoningFields.Add(new Level.ZoningField(new Rectangle(10530, 159, 12, 40), Level.ZoneEnum.FlyingTemple_RightHub_MinibossZone, 1));
            levelBP.lxZoningFields.Add(new Level.ZoningField(new Rectangle(10273, 329, 50, 12), Level.ZoneEnum.FlyingTemple_RightHub_Lobby, 1));
            levelBP.lxZoningFields.Add(new Level.ZoningField(new Rectangle(20291, 505 , 53, 10), Level.ZoneEnum.FlyingTemple_LeftHub_Lobby, 3));
            levelBP.lxZoningFields.Add(new Level.ZoningField(new Rectangle(20289, 136, 50, 10), Level.ZoneEnum.FlyingTemple_LeftHub_CrystalChallenge, 1));
            // Returns to the lobby at its spawn 3, (320, 127), labelled from generator.
            levelBP.lxZoningFields.Add(new Level.ZoningField(new Rectangle(300, 728, 49, 13), Level.ZoneEnum.FlyingTemple_Lobby, 3));
            levelBP.lxZoningFields.Add(new Level.ZoningField(new Rectangle(253, 220, 141, 16), Level.ZoneEnum.FlyingTemple_BossRoom, 0));

			// Six spawn points, two per room, indexed 0 to 5 by other zones; for example, the
			// right hub lobby's generator field passes 3 and arrives at (10297, 311), just above
			// this room's hub exit at y 329.
			levelBP.av2SpawnPoint = new Vector2[6];
            levelBP.av2SpawnPoint[0] = new Vector2(324, 712); //from lobby
            levelBP.av2SpawnPoint[1] = new Vector2(323, 250); //from boss room
            levelBP.av2SpawnPoint[2] = new Vector2(10513, 179); //from miniboss zone
            levelBP.av2SpawnPoint[3] = new Vector2(10297, 311); //from right hub
            levelBP.av2SpawnPoint[4] = new Vector2(20315, 157); //from left hub top route
            levelBP.av2SpawnPoint[5] = new Vector2(20316, 498); //from left hub bottom route

            // All three collider files go into the one wall list, each shifted by its room's
            // offset; righthub_generator.col is the file
            // GetZone_FlyingTemple_RightHub_GeneratorRoom loads at zero, so here its walls land
            // 10000 further right.
            LoadCollidersFromFile("Bkg/Zone009_FlyingTemple/Inside/maingenerator.col", lxInvisibleWalls, Vector2.Zero, 0);
            LoadCollidersFromFile("Bkg/Zone009_FlyingTemple/Inside/righthub_generator.col", lxInvisibleWalls, new Vector2(10000, 0), 0);
            LoadCollidersFromFile("Bkg/Zone009_FlyingTemple/Inside/lefthub_generator.col", lxInvisibleWalls, new Vector2(20000, 0), 0);

            // Height layers 0 and 70, copied to floats the same way as in the lobby.
            int[] aiLayerDefaultHeight;
            levelBP.aiLayerDefaultHeight = aiLayerDefaultHeight = new int[] { 0, 70 };
            float[] level;
            afCurrentHeightLayers = level = new float[aiLayerDefaultHeight.Length];
            for (int i = 0; i < aiLayerDefaultHeight.Length; i++)
            {
                level[i] = aiLayerDefaultHeight[i];
            }
            levelBP.aiSpawnColliderLayer = new int[] { 1, 1, 1, 1, 1, 1 };

            levelBP.lxStaticLevelObjects = lxStaticLevelObjectBlueprint;
            levelBP.lxDynamicLevelObjects = lxDynamicLevelObjectBlueprint;
            return levelBP;
        }

        /// <summary>
        /// Right outside bridge: a single 1512 by 900 area with the lobby exit on its left edge and
        /// exits to the right hub lobby and Tannie's course inside the area.
        /// </summary>
        public static LevelBlueprint GetZone_FlyingTemple_RightBridge()
        {
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;
            LevelBlueprint levelBP = new LevelBlueprint();

            List<LevelBlueprint.LevelObjectBlueprint> lxStaticLevelObjectBlueprint = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> lxDynamicLevelObjectBlueprint = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<Collider> lxInvisibleWalls = new List<Collider>();

            lxCurrentSC = lxInvisibleWalls;
            levelBP.enZone = Level.ZoneEnum.FlyingTemple_RightHub_OutsideBridge;
            levelBP.sDialogueFiles = "FlyingTemple";
            levelBP.enRegion = Level.WorldRegion.FlyingFortress;
            levelBP.sMenuBackground = "bg06_flyingfortress";
            levelBP.sDefaultMusic = "FlyingFortress";
            levelBP.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();

            levelBP.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone009_FlyingTemple/Inside/BG", new Vector2(0, 0), new Vector2(.2f, .2f)));

            levelBP.lrecBattleBoxes.Add(new Rectangle(300, 326, 215, 91));

            levelBP.lxInvisibleWalls = lxInvisibleWalls;
            levelBP.recLevelBounds = new Rectangle(0, 0, 1512, 900); 
            levelBP.lxZoningFields.Add(new Level.ZoningField(new Rectangle(903, 253, 63, 14), Level.ZoneEnum.FlyingTemple_RightHub_Lobby, 0));
            // The field at x 0, 11 wide, lies on the left edge and passes 1, matching the lobby's
            // spawn 1 at (547, 249), labelled from right hub.
            levelBP.lxZoningFields.Add(new Level.ZoningField(new Rectangle(0, 330, 11, 45), Level.ZoneEnum.FlyingTemple_Lobby, 1));
            levelBP.lxZoningFields.Add(new Level.ZoningField(new Rectangle(1397, 286, 40, 7), Level.ZoneEnum.FlyingTemple_TanniesCourse, 0));

            // Spawn 0 at x 18 is just right of the lobby field ending at x 11; spawn 1 at (934,
            // 279) sits just below the hub field spanning y 253 to 267, and the right hub lobby's
            // bridge field passes 1 to land there.
            levelBP.av2SpawnPoint = new Vector2[3];
            levelBP.av2SpawnPoint[0] = new Vector2(18, 349); //from lobby
            levelBP.av2SpawnPoint[1] = new Vector2(934, 279); //from right hub
            levelBP.av2SpawnPoint[2] = new Vector2(1418, 300); //from tannie's course

            LoadCollidersFromFile("Bkg/Zone009_FlyingTemple/Inside/rightbridge.col", lxInvisibleWalls, Vector2.Zero, 0);

            levelBP.dsv2ElmevoWaypointFiles["Bkg/Zone009_FlyingTemple/Inside/rightbridge.wpt"] = Vector2.Zero;
            int[] aiLayerDefaultHeight;
            // The second height layer is 60 here, where the lobby uses 70.
            levelBP.aiLayerDefaultHeight = aiLayerDefaultHeight = new int[] { 0, 60 };
            float[] level;
            afCurrentHeightLayers = level = new float[aiLayerDefaultHeight.Length];
            for (int i = 0; i < aiLayerDefaultHeight.Length; i++)
            {
                level[i] = aiLayerDefaultHeight[i];
            }
            // The second entry is 2 and the rest are 1; the left bridge uses the same pattern.
            levelBP.aiSpawnColliderLayer = new int[] { 1, 2, 1, 1, 1, 1 };

            levelBP.lxStaticLevelObjects = lxStaticLevelObjectBlueprint;
            levelBP.lxDynamicLevelObjects = lxDynamicLevelObjectBlueprint;
            return levelBP;
        }

        /// <summary>
        /// Right hub lobby zone holding three rooms: the lobby at the origin, a hallway at x 2000
        /// and the pre-miniboss room at x 5000. The rooms are joined by phasing fields whose paired
        /// points all lie in this zone's own rooms, while zoning fields name another zone.
        /// </summary>
        public static LevelBlueprint GetZone_FlyingTemple_RightHub_Lobby()
        {
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;
            LevelBlueprint levelBP = new LevelBlueprint();

            List<LevelBlueprint.LevelObjectBlueprint> lxStaticLevelObjectBlueprint = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> lxDynamicLevelObjectBlueprint = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<Collider> lxInvisibleWalls = new List<Collider>();

            lxCurrentSC = lxInvisibleWalls;
            levelBP.enZone = Level.ZoneEnum.FlyingTemple_RightHub_Lobby;
            levelBP.sDialogueFiles = "FlyingTemple";
            levelBP.enRegion = Level.WorldRegion.FlyingFortress;
            levelBP.sMenuBackground = "bg06_flyingfortress";
            levelBP.sDefaultMusic = "FlyingFortress";
            levelBP.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();

            // The shared background art is placed at x 600 here, where the other zones place it at
            // 0.
            levelBP.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone009_FlyingTemple/Inside/BG", new Vector2(600, 0), new Vector2(.2f, .2f)));
            levelBP.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone009_FlyingTemple/Inside/F2Lobby", new Vector2(0, 0)));
            levelBP.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone009_FlyingTemple/Inside/F2PreMiniboss", new Vector2(5000, 0)));

            // The second battle box, 776 by 278 at (2050, 134), lies in the hallway room; the
            // miniboss zone uses a box of the same size at x 50.
            levelBP.lrecBattleBoxes.Add(new Rectangle(284, 338, 442, 110));
            levelBP.lrecBattleBoxes.Add(new Rectangle(2050, 134, 776, 278));

            levelBP.lxInvisibleWalls = lxInvisibleWalls;
            // The bounds cover just the lobby room; the hallway partition is 822 by 440 and the
            // pre-miniboss one 800 by 360.
            levelBP.recLevelBounds = new Rectangle(0, 0, 640, 360);
            levelBP.lxLevelPartitions.Add(new Level.LevelPartition(levelBP.recLevelBounds, false, Level.LevelPartition.ReverbSetting.Normal));
            levelBP.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(2000, 0, 822, 440), false, Level.LevelPartition.ReverbSetting.Normal));
            levelBP.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(5000, 0, 800, 360), false, Level.LevelPartition.ReverbSetting.Normal));

            // Each phasing field pairs a rectangle with a point built as room offset plus local
            // position. This lobby field at (531, 156) gives (2000, 0) + (69, 286) = (2069, 286)
            // in the hallway. The next field, at the hallway's left end, gives (512, 131) + (7,
            // 47) = (519, 178) back in the lobby. Each point lies just outside the field at the
            // other end: 2069 is right of the hallway field ending at 2048, and 519 is left of
            // this one at 531.
            levelBP.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(531,156,11,45), new Vector2(2000,0) + new Vector2(69,286), 1));
            levelBP.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(2035, 261, 13, 45), new Vector2(512, 131) + new Vector2(7, 47), 1));
            // The hallway's right-end field at x 2778 pairs with (5138, 215), just right of the
            // pre-miniboss field ending at 5124, and that field pairs with (2758, 285), just left
            // of the hallway field at 2778.
            levelBP.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(2778, 264, 12, 40), new Vector2(5000, 0) + new Vector2(138, 215), 1));
            levelBP.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(5113, 191, 11, 42), new Vector2(2000, 0) + new Vector2(758, 285), 1));

            // Passes 3, matching the main generator's spawn 3 at (10297, 311), labelled from right
            // hub.
            levelBP.lxZoningFields.Add(new Level.ZoningField(new Rectangle(307, 108, 39, 9), Level.ZoneEnum.FlyingTemple_MainGenerator, 3));
            levelBP.lxZoningFields.Add(new Level.ZoningField(new Rectangle(303, 329, 47, 11), Level.ZoneEnum.FlyingTemple_RightHub_OutsideBridge, 1));
            // This exit is in the pre-miniboss room at x 5274 and passes 0, the miniboss zone's
            // spawn labelled from lobby.
            levelBP.lxZoningFields.Add(new Level.ZoningField(new Rectangle(5274, 141, 39, 8), Level.ZoneEnum.FlyingTemple_RightHub_MinibossZone,0));

            // Spawn 1 at (324, 123) is just below the generator exit spanning y 108 to 117. Spawn
            // 2 at (5294, 163) is in the pre-miniboss room, just below its miniboss exit at y 141
            // to 149, and the miniboss zone's lobby field passes 2 to land there.
            levelBP.av2SpawnPoint = new Vector2[3];
            levelBP.av2SpawnPoint[0] = new Vector2(329, 313); //from bridge
            levelBP.av2SpawnPoint[1] = new Vector2(324, 123); //from generator room
            levelBP.av2SpawnPoint[2] = new Vector2(5294, 163); //from prebossroom

            LoadCollidersFromFile("Bkg/Zone009_FlyingTemple/Inside/righthub_lobby.col", lxInvisibleWalls, Vector2.Zero, 0);
            // The hallway colliders are shifted by (2000, 40), 40 further in y than the hallway's
            // art and partition origin at (2000, 0); the other two files use the plain room
            // offsets.
            LoadCollidersFromFile("Bkg/Zone009_FlyingTemple/Inside/righthub_hallway.col", lxInvisibleWalls, new Vector2(2000, 40), 0);
            LoadCollidersFromFile("Bkg/Zone009_FlyingTemple/Inside/righthub_preboss.col", lxInvisibleWalls, new Vector2(5000, 0), 0);

            int[] aiLayerDefaultHeight;
            levelBP.aiLayerDefaultHeight = aiLayerDefaultHeight = new int[] { 0, 60 };
            float[] level;
            afCurrentHeightLayers = level = new float[aiLayerDefaultHeight.Length];
            for (int i = 0; i < aiLayerDefaultHeight.Length; i++)
            {
                level[i] = aiLayerDefaultHeight[i];
            }
            levelBP.aiSpawnColliderLayer = new int[] { 1, 1, 1, 1, 1, 1 };

            levelBP.lxStaticLevelObjects = lxStaticLevelObjectBlueprint;
            levelBP.lxDynamicLevelObjects = lxDynamicLevelObjectBlueprint;
            return levelBP;
        }

        /// <summary>
        /// Right hub miniboss zone: a single 1594 by 618 area with exits to the right hub lobby and
        /// the main generator. It sets no height layers, so afCurrentHeightLayers stays null after
        /// this method, and it assigns no waypoint file or collider-layer array.
        /// </summary>
        public static LevelBlueprint GetZone_FlyingTemple_RightHub_MinibossZone()
        {
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;
            LevelBlueprint levelBP = new LevelBlueprint();

            List<LevelBlueprint.LevelObjectBlueprint> lxStaticLevelObjectBlueprint = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> lxDynamicLevelObjectBlueprint = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<Collider> lxInvisibleWalls = new List<Collider>();

            lxCurrentSC = lxInvisibleWalls;
            levelBP.enZone = Level.ZoneEnum.FlyingTemple_RightHub_MinibossZone;
            levelBP.sDialogueFiles = "FlyingTemple";
            levelBP.enRegion = Level.WorldRegion.FlyingFortress;
            levelBP.sMenuBackground = "bg06_flyingfortress";
            levelBP.sDefaultMusic = "FlyingFortress";
            levelBP.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
            levelBP.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone009_FlyingTemple/Inside/BG", new Vector2(0, 0), new Vector2(.2f, .2f)));
            levelBP.lrecBattleBoxes.Add(new Rectangle(50, 134, 776, 278));

            levelBP.lxInvisibleWalls = lxInvisibleWalls;
			levelBP.recLevelBounds = new Rectangle(0, 0, 1594, 618);

			// Passes 2, landing on the right hub lobby's spawn 2 in its pre-miniboss room.
			levelBP.lxZoningFields.Add(new Level.ZoningField(new Rectangle(987, 580, 61, 12), Level.ZoneEnum.FlyingTemple_RightHub_Lobby, 2));
			// This field uses a constructor that takes a second rectangle, here equal to the
			// first; it passes 2, matching the main generator's spawn 2 at (10513, 179), labelled
			// from miniboss zone.
			levelBP.lxZoningFields.Add(new Level.ZoningField(new Rectangle(0, 306, 12, 76), new Rectangle(0,306,12,76), Level.ZoneEnum.FlyingTemple_MainGenerator, 2));

			// Spawn 0 at (1015, 570) sits just above the lobby exit at y 580; spawn 1 at x 25 is
			// just right of the generator exit ending at x 12.
			levelBP.av2SpawnPoint = new Vector2[2];
            levelBP.av2SpawnPoint[0] = new Vector2(1015, 570); //from lobby
            levelBP.av2SpawnPoint[1] = new Vector2(25, 341); //from generator room
            // The collider set is loaded at the origin, the single room's only offset.
            LoadCollidersFromFile("Bkg/Zone009_FlyingTemple/Inside/righthub_miniboss.col", lxInvisibleWalls, Vector2.Zero, 0);
            levelBP.lxStaticLevelObjects = lxStaticLevelObjectBlueprint;
            levelBP.lxDynamicLevelObjects = lxDynamicLevelObjectBlueprint;
            return levelBP;
        }

        /// <summary>
        /// Separate zone for the right hub's generator room, with the same art, collider file,
        /// fields and spawn points that the main generator places at x 10000, here at the origin;
        /// it sets no height layers.
        /// </summary>
        public static LevelBlueprint GetZone_FlyingTemple_RightHub_GeneratorRoom()
        {
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;
            LevelBlueprint levelBP = new LevelBlueprint();
            List<LevelBlueprint.LevelObjectBlueprint> lxStaticLevelObjectBlueprint = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> lxDynamicLevelObjectBlueprint = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<Collider> lxInvisibleWalls = new List<Collider>();

            lxCurrentSC = lxInvisibleWalls;
            levelBP.enZone = Level.ZoneEnum.FlyingTemple_RightHub_GeneratorRoom;
            levelBP.sDialogueFiles = "FlyingTemple";
            levelBP.enRegion = Level.WorldRegion.FlyingFortress;
            levelBP.sMenuBackground = "bg06_flyingfortress";
            levelBP.sDefaultMusic = "FlyingFortress";
            levelBP.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
            levelBP.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone009_FlyingTemple/Inside/F2Generator", new Vector2(0, 0)));

            levelBP.lrecBattleBoxes.Add(new Rectangle(150, 113, 339, 194));

            levelBP.lxInvisibleWalls = lxInvisibleWalls;
            levelBP.recLevelBounds = new Rectangle(0, 0, 640, 360);
            // Both fields pass 1: the miniboss zone's spawn 1 is labelled from generator room, and
            // so is the right hub lobby's spawn 1.
            levelBP.lxZoningFields.Add(new Level.ZoningField(new Rectangle(530, 159, 12, 40), Level.ZoneEnum.FlyingTemple_RightHub_MinibossZone, 1));
            levelBP.lxZoningFields.Add(new Level.ZoningField(new Rectangle(273, 329, 50, 12), Level.ZoneEnum.FlyingTemple_RightHub_Lobby, 1));

            // Spawn 0 at x 513 sits just left of the miniboss exit starting at x 530; spawn 1 at y
            // 311 is just above the hub exit at y 329.
            levelBP.av2SpawnPoint = new Vector2[2];
            levelBP.av2SpawnPoint[0] = new Vector2(513, 179); //from miniboss room
            levelBP.av2SpawnPoint[1] = new Vector2(297, 311); //from hallway

            LoadCollidersFromFile("Bkg/Zone009_FlyingTemple/Inside/righthub_generator.col", lxInvisibleWalls, Vector2.Zero, 0);

            levelBP.lxStaticLevelObjects = lxStaticLevelObjectBlueprint;
            levelBP.lxDynamicLevelObjects = lxDynamicLevelObjectBlueprint;
            return levelBP;
        }

        /// <summary>
        /// Left outside bridge: a 1607 by 980 area with the lobby exit on its right edge and the
        /// left hub entrance inside the area.
        /// </summary>
        public static LevelBlueprint GetZone_FlyingTemple_LeftBridge()
        {
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;
            LevelBlueprint levelBP = new LevelBlueprint();
            List<LevelBlueprint.LevelObjectBlueprint> lxStaticLevelObjectBlueprint = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> lxDynamicLevelObjectBlueprint = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<Collider> lxInvisibleWalls = new List<Collider>();

            lxCurrentSC = lxInvisibleWalls;
            levelBP.enZone = Level.ZoneEnum.FlyingTemple_LeftHub_OutsideBridge;
            levelBP.sDialogueFiles = "FlyingTemple";
            levelBP.enRegion = Level.WorldRegion.FlyingFortress;
            levelBP.sMenuBackground = "bg06_flyingfortress";
            levelBP.sDefaultMusic = "FlyingFortress";
            levelBP.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();

            levelBP.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone009_FlyingTemple/Inside/BG", new Vector2(0, 0), new Vector2(.2f, .2f)));

            levelBP.lrecBattleBoxes.Add(new Rectangle(1085, 480, 295, 199));

            levelBP.lxInvisibleWalls = lxInvisibleWalls;
            levelBP.recLevelBounds = new Rectangle(0, 0, 1607, 980);
            // This field ends exactly on the right edge (1596 + 11 = 1607) and passes 2, the
            // lobby's spawn labelled from left hub at (97, 250).
            levelBP.lxZoningFields.Add(new Level.ZoningField(new Rectangle(1596, 264, 11, 48), Level.ZoneEnum.FlyingTemple_Lobby, 2));
            levelBP.lxZoningFields.Add(new Level.ZoningField(new Rectangle(645, 191, 63, 12), Level.ZoneEnum.FlyingTemple_LeftHub_Lobby, 0));

            levelBP.av2SpawnPoint = new Vector2[2];
            // Spawn 0 at x 1578 is just left of the lobby exit at 1596; spawn 1 at (677, 219) sits
            // just below the hub field spanning y 191 to 203.
            levelBP.av2SpawnPoint[0] = new Vector2(1578, 281); //from lobby
            levelBP.av2SpawnPoint[1] = new Vector2(677, 219); //from left hub

            LoadCollidersFromFile("Bkg/Zone009_FlyingTemple/Inside/leftbridge.col", lxInvisibleWalls, new Vector2(0, 0), 0);

            // The waypoint file is registered at zero, matching the collider offset above.
            levelBP.dsv2ElmevoWaypointFiles["Bkg/Zone009_FlyingTemple/Inside/leftbridge.wpt"] = Vector2.Zero;
            int[] aiLayerDefaultHeight;
            // Height layers 0 and 70, as in the lobby and main generator.
            levelBP.aiLayerDefaultHeight = aiLayerDefaultHeight = new int[] { 0, 70 };
            float[] level;
            afCurrentHeightLayers = level = new float[aiLayerDefaultHeight.Length];
            for (int i = 0; i < aiLayerDefaultHeight.Length; i++)
            {
                level[i] = aiLayerDefaultHeight[i];
            }
            levelBP.aiSpawnColliderLayer = new int[] { 1, 2, 1, 1, 1, 1 };

            // Like every method here, this one returns the blueprint with empty object lists.
            levelBP.lxStaticLevelObjects = lxStaticLevelObjectBlueprint;
            levelBP.lxDynamicLevelObjects = lxDynamicLevelObjectBlueprint;
            return levelBP;
        }
        #endregion
    }
}
