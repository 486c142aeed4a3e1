/*
 * Builds two roguelike level blueprints: a one-screen transfer stage shown between floors, and the
 * Arcadia hub with its building interiors. Both methods follow the same order. They clear the
 * shared height-layer and collider-offset caches, create fresh object and collider lists, and
 * point the shared lxCurrentSC at that collider list. They then fill in zone, region, backgrounds,
 * bounds, spawn points and layer heights before returning the blueprint. The transfer stage takes
 * its zone and optional sprite file from the session's current floor, and places its spawn points
 * from the current room's size. Arcadia adds one interior for each improvement flag found in
 * global data, each with phasing fields, a sprite and colliders offset to a far-away partition.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SoG;
using System.Windows.Forms;
using System.Xml.Schema;

namespace LevelLoading
{
    public partial class Loader
    {
        /// <summary>
        /// Returns a fresh blueprint on every call. It reads the roguelike session's current floor
        /// and current room, so both must already be set up before this is called.
        /// </summary>
        public static LevelBlueprint GetZone_RogueLike_Transfer()
        {
            // The log line is written only when both debug checks pass, so normal builds skip it.
            if (CAS.DebugAssert() && CAS.IsDebugFlagSet_Release("ArcadeRun"))
            {
                Log.AddLine("New Floor!");
            }
            #region Caches for loaded maps
            // Both caches are cleared before anything is built. afCurrentHeightLayers is set again
            // near the end from this level's default heights, so a failure in between leaves it
            // null rather than holding the previous level's values.
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;
            #endregion
            LevelBlueprint xLevelReturn = new LevelBlueprint();

            List<LevelBlueprint.LevelObjectBlueprint> lxStaticLayer = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> lxSpecialLayer = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<Collider> lxStaticColliders = new List<Collider>();

            // lxCurrentSC and lxInvisibleWalls end up referring to this same list instance, so any
            // collider added through either one reaches the returned blueprint.
            lxCurrentSC = lxStaticColliders;

            // Floors 1 to 8 each pick their own mid-path zone, but only floors 1 to 3 also
            // register a sprite file. Any other value, including 0 or anything above 8, falls
            // through to PillarToPillar. For example, floor 4 gives MidPathFlyingToFlying with
            // only the sky background.
            if (Program.game.xGameSessionData.xRogueLikeSession.iCurrentFloor == 1)
            {
                xLevelReturn.enZone = Level.ZoneEnum.RogueLike_MidPathPillarToEGF;
                // The dictionary maps a sprite file path to a Vector2 offset. Zero places the
                // file's content at the level origin.
                xLevelReturn.dsv2ElmevoSpriteFiles["Bkg/ZoneX_RogueLike/Pillar Mountains/Transfer.gsf"] = Vector2.Zero;
            }
            else if (Program.game.xGameSessionData.xRogueLikeSession.iCurrentFloor == 2)
            {
                xLevelReturn.enZone = Level.ZoneEnum.RogueLike_MidPathEGFToPumpkin;
                xLevelReturn.dsv2ElmevoSpriteFiles["Bkg/ZoneX_RogueLike/EGFields/Transfer2.gsf"] = Vector2.Zero;
            }
            else if (Program.game.xGameSessionData.xRogueLikeSession.iCurrentFloor == 3)
            {
                xLevelReturn.enZone = Level.ZoneEnum.RogueLike_MidPathPumpkinToFlying;
                xLevelReturn.dsv2ElmevoSpriteFiles["Bkg/ZoneX_RogueLike/Pumpkin/Halloween-FlyingFortress.gsf"] = Vector2.Zero;
            }
            else if (Program.game.xGameSessionData.xRogueLikeSession.iCurrentFloor == 4)
            {
                xLevelReturn.enZone = Level.ZoneEnum.RogueLike_MidPathFlyingToFlying;
            }
            else if (Program.game.xGameSessionData.xRogueLikeSession.iCurrentFloor == 5)
            {
                xLevelReturn.enZone = Level.ZoneEnum.RogueLike_MidPathIceToSeasonChange;
            }
            else if (Program.game.xGameSessionData.xRogueLikeSession.iCurrentFloor == 6)
            {
                xLevelReturn.enZone = Level.ZoneEnum.RogueLike_MidPathSeasonChangeToMtBloom;
            }
            else if (Program.game.xGameSessionData.xRogueLikeSession.iCurrentFloor == 7)
            {
                xLevelReturn.enZone = Level.ZoneEnum.RogueLike_MidPathMtBloomToTaiMing;
            }
            else if (Program.game.xGameSessionData.xRogueLikeSession.iCurrentFloor == 8)
            {
                xLevelReturn.enZone = Level.ZoneEnum.RogueLike_MidPathTaiMingToTaiMing;
            }
            else
            {
                xLevelReturn.enZone = Level.ZoneEnum.RogueLike_MidPathPillarToPillar;
            }
            // Region, menu background and sky sprite stay the same whatever floor is chosen above.
            xLevelReturn.sDialogueFiles = "RogueLike";
            xLevelReturn.enRegion = Level.WorldRegion.PillarMountains;

            xLevelReturn.sMenuBackground = "bg01_mountainvillage";
            xLevelReturn.sDefaultMusic = "";

            xLevelReturn.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
            xLevelReturn.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/ZoneX_RogueLike/Pillar Mountains/sky", new Vector2(0, 0)));
            xLevelReturn.lxInvisibleWalls = lxStaticColliders;

            // The bounds are one 640x360 screen. The spawn points below are centred on x = 320
            // within it.
            xLevelReturn.recLevelBounds = new Rectangle(0, 0, 640, 360);

            // Index 0 sits at the bottom centre. Indexes 1 to 4 sit half a room height or width
            // from the point (320, 200), going north, east, south and west. For example, a room
            // 200 wide and 100 high gives (320,150), (420,200), (320,250) and (220,200).
            xLevelReturn.av2SpawnPoint = new Vector2[5];
            xLevelReturn.av2SpawnPoint[0] = new Vector2(320, 342);
            // iRoomHeight / 2 is integer division, so an odd size rounds down: a height of 101
            // puts this point at y 150.
            xLevelReturn.av2SpawnPoint[1] = new Vector2(320, 200 - Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.iRoomHeight / 2);
            xLevelReturn.av2SpawnPoint[2] = new Vector2(320 + Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.iRoomWidth / 2, 200);
            xLevelReturn.av2SpawnPoint[3] = new Vector2(320, 200 + Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.iRoomHeight / 2);
            xLevelReturn.av2SpawnPoint[4] = new Vector2(320 - Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.iRoomWidth / 2, 200);

            // Two height layers, 0 and 60. The blueprint keeps the int array, while the loader
            // cache gets a float copy of it.
            int[] aiLayerDefaultHeight = new int[]{0, 60}; float[] afLayerDefaultHeight;
            xLevelReturn.aiLayerDefaultHeight = aiLayerDefaultHeight;
            afLayerDefaultHeight = new float[aiLayerDefaultHeight.Length];
            // Copies each layer height into the float array, one element per layer, in the same
            // order.
            for (int i = 0; i < aiLayerDefaultHeight.Length; ++i)
            {
                afLayerDefaultHeight[i] = aiLayerDefaultHeight[i];
            }
            afCurrentHeightLayers = afLayerDefaultHeight;

            // Each of the six entries selects collider layer 1, the layer whose default height is
            // 60.
            xLevelReturn.aiSpawnColliderLayer = new int[] { 1, 1, 1, 1, 1, 1 };

            // Both object lists are returned empty. Static colliders come only through
            // lxInvisibleWalls.
            xLevelReturn.lxStaticLevelObjects = lxStaticLayer;
            xLevelReturn.lxDynamicLevelObjects = lxSpecialLayer;

            return xLevelReturn;
        }
        /// <summary>
        /// Returns a fresh Arcadia blueprint. Which interiors it contains depends on the
        /// improvement flags active in global data at the moment of the call.
        /// </summary>
        public static LevelBlueprint GetZone_RogueLike_Arcadia()
        {
            #region Caches for loaded maps
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;
            #endregion
            LevelBlueprint xLevelReturn = new LevelBlueprint();

            List<LevelBlueprint.LevelObjectBlueprint> lxStaticLayer = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> lxSpecialLayer = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<Collider> lxStaticColliders = new List<Collider>();

            lxCurrentSC = lxStaticColliders;

            // The zone is fixed here, unlike the floor-driven choice in the transfer stage.
            // sZoneName holds a content path, and sZoneNameTranslationHandle holds the key for the
            // displayed name.
            xLevelReturn.enZone = Level.ZoneEnum.RogueLike_NewArcadia;
            xLevelReturn.sDialogueFiles = "RogueLike";
            xLevelReturn.enRegion = Level.WorldRegion.PillarMountains;

            xLevelReturn.sMenuBackground = "bg01_mountainvillage";
            xLevelReturn.sDefaultMusic = "";
            xLevelReturn.sZoneName = "Bkg/ZoneX_RogueLike/Village/arcadia";
            xLevelReturn.sZoneNameTranslationHandle = "zt_arc";

            // Six layers are listed in order: ArcadiaParallax, Paral4, Paral3, Paral2, Paral1,
            // then ArcadiaBase. The second Vector2's x goes up 0, .06, .12, .15, .28 while its y
            // stays 0.91. The base uses the two-argument form.
            xLevelReturn.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
            xLevelReturn.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/ZoneX_RogueLike/Arcadia/ArcadiaParallax", new Vector2(0,0), new Vector2(0,0.91f)));
            xLevelReturn.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/ZoneX_RogueLike/Arcadia/Paral4", new Vector2(-40,0), new Vector2(.06f,0.91f)));
            xLevelReturn.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/ZoneX_RogueLike/Arcadia/Paral3", new Vector2(-20, 0), new Vector2(.12f, 0.91f)));
            xLevelReturn.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/ZoneX_RogueLike/Arcadia/Paral2", new Vector2(0, 0), new Vector2(.15f, 0.91f)));
            xLevelReturn.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/ZoneX_RogueLike/Arcadia/Paral1", new Vector2(80, -10), new Vector2(.28f, 0.91f)));
            xLevelReturn.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/ZoneX_RogueLike/Arcadia/ArcadiaBase", new Vector2(0, 0)));
            xLevelReturn.lxInvisibleWalls = lxStaticColliders;

            // The main town is 1660x914. The first partition covers exactly these bounds with the
            // flag set to false, while every later partition passes true.
            xLevelReturn.recLevelBounds = new Rectangle(0, 0, 1660, 914);
            xLevelReturn.lxLevelPartitions.Add(new Level.LevelPartition(xLevelReturn.recLevelBounds, false, Level.LevelPartition.ReverbSetting.Normal));
            // These partitions sit at the same far-off origins that the interior blocks below use
            // for their sprites and colliders, for example (3000,3000) for the Tavern. They are
            // added whether or not their improvement flag is set.
            xLevelReturn.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(3000, 3000, 640, 360), true, Level.LevelPartition.ReverbSetting.Normal));
            xLevelReturn.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(4000, 4000, 640, 360), true, Level.LevelPartition.ReverbSetting.Normal));
            xLevelReturn.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(5000, 5000, 640, 360), true, Level.LevelPartition.ReverbSetting.Normal));
            xLevelReturn.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(6000, 6027, 640, 360), true, Level.LevelPartition.ReverbSetting.Normal));
            xLevelReturn.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(7000, 6920, 640, 480), true, Level.LevelPartition.ReverbSetting.Normal));
            xLevelReturn.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(8000, 8000, 640, 440), true, Level.LevelPartition.ReverbSetting.Normal));
            xLevelReturn.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(9000, 9000, 640, 631), true, Level.LevelPartition.ReverbSetting.Normal));
            xLevelReturn.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(10000, 9000, 640, 631), true, Level.LevelPartition.ReverbSetting.Normal));
            xLevelReturn.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(11000, 9000, 640, 631), true, Level.LevelPartition.ReverbSetting.Normal));
            xLevelReturn.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(12000, 9000, 640, 631), true, Level.LevelPartition.ReverbSetting.Normal));
            xLevelReturn.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(13000, 9000, 640, 631), true, Level.LevelPartition.ReverbSetting.Normal));
            // This partition spans x 9925 to 10715 and y 10015 to 10375, an area near the Farm
            // interior placed at (10000,10000).
            xLevelReturn.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(9925, 10015, 790, 360), true, Level.LevelPartition.ReverbSetting.Normal));
            xLevelReturn.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(11000, 11000, 640, 360), true, Level.LevelPartition.ReverbSetting.Normal));
            Color recolor = new Color(29, 55, 237) * 0.55f; // blue
            recolor = Color.White;
            // The four 4000x4000 partitions are stacked at y 10000, 15000, 20000 and 25000. Each
            // one receives recolor, which is Color.White at this point.
            xLevelReturn.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(0, 10000, 4000, 4000), true, Level.LevelPartition.ReverbSetting.Normal, recolor));
            xLevelReturn.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(0, 15000, 4000, 4000), true, Level.LevelPartition.ReverbSetting.Normal, recolor));
            xLevelReturn.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(0, 20000, 4000, 4000), true, Level.LevelPartition.ReverbSetting.Normal, recolor));
            xLevelReturn.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(0, 25000, 4000, 4000), true, Level.LevelPartition.ReverbSetting.Normal, recolor));
            // Each improvement block follows the same pattern. One phasing field covers the door
            // rectangle in town and leads to the partition origin plus a local offset. A second
            // field covers an exit strip inside and leads back to a point just below the door. For
            // the Tavern, the door at (1109,463,30,5) leads to (3320,3302), and the exit returns
            // to (1124,471), which is x 1109 + 15 at the door's centre.
            if (Program.game.xGlobalData.WorldRelevantData.henActiveFlags.Contains(FlagCodex.FlagID._Roguelike_Improvement_Tavern))
            { // Tavern
                xLevelReturn.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(1109, 463, 30, 5), new Vector2(3000, 3000) + new Vector2(320, 302), 1));
                xLevelReturn.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(3294, 3308, 52, 6), new Vector2(1124, 471), 1));
                xLevelReturn.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/ZoneX_RogueLike/Arcadia/Tavern", new Vector2(3000, 3000)));
                // The collider file is loaded with the same (3000,3000) offset as the sprite, and
                // its colliders are appended to lxStaticColliders.
                LoadCollidersFromFile("Bkg/ZoneX_RogueLike/Arcadia/Moseditor/Inside/Tavern.col", lxStaticColliders, new Vector2(3000, 3000));
            }
            if (Program.game.xGlobalData.WorldRelevantData.henActiveFlags.Contains(FlagCodex.FlagID._Roguelike_Improvement_ClockTower))
            { // Clock Tower
                xLevelReturn.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(1175, 257, 33, 4), new Vector2(4000, 4000) + new Vector2(320, 320), 1));
                xLevelReturn.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(4293, 4329, 53, 5), new Vector2(1192, 264), 1));
                xLevelReturn.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/ZoneX_RogueLike/Arcadia/ClockTower", new Vector2(4000, 4000)));
                LoadCollidersFromFile("Bkg/ZoneX_RogueLike/Arcadia/Moseditor/Inside/ClockTower.col", lxStaticColliders, new Vector2(4000, 4000));
            }
            if (Program.game.xGlobalData.WorldRelevantData.henActiveFlags.Contains(FlagCodex.FlagID._Roguelike_Improvement_Arena))
            { // Reception
                xLevelReturn.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(1374, 330, 29, 7), new Vector2(5000, 5000) + new Vector2(320, 284), 1));
                xLevelReturn.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(5294, 5294, 52, 6), new Vector2(1389, 339), 1));
                xLevelReturn.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/ZoneX_RogueLike/Arcadia/Reception", new Vector2(5000, 5000)));
                LoadCollidersFromFile("Bkg/ZoneX_RogueLike/Arcadia/Moseditor/Inside/Reception.col", lxStaticColliders, new Vector2(5000, 5000));
            }
            if (Program.game.xGlobalData.WorldRelevantData.henActiveFlags.Contains(FlagCodex.FlagID._Roguelike_Improvement_Bank))
            { // Bank
                // The Bank door is tall and narrow (12x20), and its exit strip is 6x43, so this
                // entrance is crossed sideways rather than from below.
                xLevelReturn.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(1332, 683, 12, 20), new Vector2(6000, 6000) + new Vector2(448, 209), 1));
                xLevelReturn.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(6460, 6187, 6, 43), new Vector2(1350, 691), 1));
                xLevelReturn.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/ZoneX_RogueLike/Arcadia/Banken", new Vector2(6000, 6000)));
                LoadCollidersFromFile("Bkg/ZoneX_RogueLike/Arcadia/Moseditor/Inside/Bank.col", lxStaticColliders, new Vector2(6000, 6000));
            }
            if (Program.game.xGlobalData.WorldRelevantData.henActiveFlags.Contains(FlagCodex.FlagID._Roguelike_Improvement_Aquarium))
            { // Aquarium
                xLevelReturn.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(1072, 692, 23, 20), new Vector2(7000, 7000) + new Vector2(187, 246), 1));
                xLevelReturn.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(7174, 7219, 7, 51), new Vector2(1060, 701), 1));
                // The Aquarium sprite is placed at y 6960, while its colliders and entry point use
                // y 7000. Its partition starts at y 6920 and is 480 high.
                xLevelReturn.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/ZoneX_RogueLike/Arcadia/Aquarium", new Vector2(7000, 6960)));
                LoadCollidersFromFile("Bkg/ZoneX_RogueLike/Arcadia/Moseditor/Inside/Aquarium.col", lxStaticColliders, new Vector2(7000, 7000));
            }
            if (Program.game.xGlobalData.WorldRelevantData.henActiveFlags.Contains(FlagCodex.FlagID._Roguelike_Improvement_Cinema))
            { // Cinema
                xLevelReturn.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(1383, 523, 24, 5), new Vector2(8000, 8000) + new Vector2(320, 334), 1));
                xLevelReturn.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(8294, 8342, 53, 6), new Vector2(1394, 536), 1));
                xLevelReturn.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/ZoneX_RogueLike/Arcadia/Cinema2", new Vector2(8000, 8000)));
                LoadCollidersFromFile("Bkg/ZoneX_RogueLike/Arcadia/Moseditor/Inside/Cinema2.col", lxStaticColliders, new Vector2(8000, 8000));
            }
            if (Program.game.xGlobalData.WorldRelevantData.henActiveFlags.Contains(FlagCodex.FlagID._Roguelike_Improvement_Dojo))
            { // Huge dojo
                // Only the first dojo at (9000,9000) gets a pair of phasing fields. The same Dojo
                // sprite is repeated at x 10000 to 13000, each with Dojo_Empty colliders, and each
                // copy matches one of the partitions at y 9000.
                xLevelReturn.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(441, 656, 17, 5), new Vector2(9000, 9000) + new Vector2(320, 534), 1));
                xLevelReturn.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(9293, 9542, 52, 10), new Vector2(449, 664), 1));
                // dojo 1
                xLevelReturn.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/ZoneX_RogueLike/Arcadia/Dojo", new Vector2(9000, 9000)));
                LoadCollidersFromFile("Bkg/ZoneX_RogueLike/Arcadia/Moseditor/Inside/Dojo.col", lxStaticColliders, new Vector2(9000, 9000));
                // dojo 2
                xLevelReturn.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/ZoneX_RogueLike/Arcadia/Dojo", new Vector2(10000, 9000)));
                LoadCollidersFromFile("Bkg/ZoneX_RogueLike/Arcadia/Moseditor/Inside/Dojo_Empty.col", lxStaticColliders, new Vector2(10000, 9000));
                // dojo 3
                xLevelReturn.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/ZoneX_RogueLike/Arcadia/Dojo", new Vector2(11000, 9000)));
                LoadCollidersFromFile("Bkg/ZoneX_RogueLike/Arcadia/Moseditor/Inside/Dojo_Empty.col", lxStaticColliders, new Vector2(11000, 9000));
                // dojo 4
                xLevelReturn.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/ZoneX_RogueLike/Arcadia/Dojo", new Vector2(12000, 9000)));
                LoadCollidersFromFile("Bkg/ZoneX_RogueLike/Arcadia/Moseditor/Inside/Dojo_Empty.col", lxStaticColliders, new Vector2(12000, 9000));
                // dojo 5
                xLevelReturn.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/ZoneX_RogueLike/Arcadia/Dojo", new Vector2(13000, 9000)));
                LoadCollidersFromFile("Bkg/ZoneX_RogueLike/Arcadia/Moseditor/Inside/Dojo_Empty.col", lxStaticColliders, new Vector2(13000, 9000));
            }
            if (Program.game.xGlobalData.WorldRelevantData.henActiveFlags.Contains(FlagCodex.FlagID._Roguelike_Improvement_Farm))
            { // Farm
                // The Farm has two entrances. Each one gets its own in/out pair: town (890,762)
                // leads to local (442,300), and town (784,678) leads to local (208,244).
                xLevelReturn.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(890, 762, 29, 5), new Vector2(10000, 10000) + new Vector2(442, 300), 1));
                xLevelReturn.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(10417, 10307, 52, 6), new Vector2(904, 772), 1));
                xLevelReturn.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(784, 678, 31, 4), new Vector2(10000, 10000) + new Vector2(208, 244), 1));
                xLevelReturn.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(10182, 10251, 52, 6), new Vector2(800, 686), 1));
                xLevelReturn.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/ZoneX_RogueLike/Arcadia/Farmen", new Vector2(10000, 10000)));
                LoadCollidersFromFile("Bkg/ZoneX_RogueLike/Arcadia/Moseditor/Inside/Farm.col", lxStaticColliders, new Vector2(10000, 10000)); // Colliders
                // The Farm is the only interior that also registers a sprite file, at the same
                // offset as its colliders.
                xLevelReturn.dsv2ElmevoSpriteFiles["Bkg/ZoneX_RogueLike/Arcadia/Moseditor/Inside/Farm.gsf"] = new Vector2(10000, 10000);
            }
            // The base town sprite file and colliders are added after all the flagged interiors,
            // and regardless of them. Interior colliders therefore come first in
            // lxStaticColliders.
            xLevelReturn.dsv2ElmevoSpriteFiles["Bkg/ZoneX_RogueLike/Arcadia/Moseditor/arcadiarework.gsf"] = Vector2.Zero;
            LoadCollidersFromFile("Bkg/ZoneX_RogueLike/Arcadia/Moseditor/Basecolliders.col", lxStaticColliders, new Vector2(0, 0));

            // The array has five slots but only three are filled, so indexes 3 and 4 keep the
            // default Vector2.Zero. Index 1 at (5320,5188) lies inside the partition at
            // (5000,5000), and index 2 at (8240,8236) lies inside the one at (8000,8000).
            xLevelReturn.av2SpawnPoint = new Vector2[5];
            xLevelReturn.av2SpawnPoint[0] = new Vector2(961, 231);
            xLevelReturn.av2SpawnPoint[1] = new Vector2(5320, 5188); // Tavern
            xLevelReturn.av2SpawnPoint[2] = new Vector2(8240, 8236); // Cinema
            
            // Uses the same two layer heights, 0 and 60, and the same float cache copy as the
            // transfer stage.
            int[] aiLayerDefaultHeight = new int[] { 0, 60 }; float[] afLayerDefaultHeight;
            xLevelReturn.aiLayerDefaultHeight = aiLayerDefaultHeight;
            afLayerDefaultHeight = new float[aiLayerDefaultHeight.Length];
            for (int i = 0; i < aiLayerDefaultHeight.Length; ++i)
            {
                afLayerDefaultHeight[i] = aiLayerDefaultHeight[i];
            }
            afCurrentHeightLayers = afLayerDefaultHeight;

            xLevelReturn.aiSpawnColliderLayer = new int[] { 1, 1, 1, 1, 1, 1 };

            // The object lists are returned empty. All of the built content travels through the
            // sprites, the partitions, the phasing fields and lxInvisibleWalls.
            xLevelReturn.lxStaticLevelObjects = lxStaticLayer;
            xLevelReturn.lxDynamicLevelObjects = lxSpecialLayer;

            return xLevelReturn;
        }
    }
    
}
