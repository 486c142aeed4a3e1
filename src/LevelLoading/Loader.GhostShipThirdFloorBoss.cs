/*
 * Builds the level blueprints for seven Ghost Ship rooms, each static method returning a new
 * LevelBlueprint with a background, bounds, one partition, zoning fields, spawn points, colliders,
 * height layers and empty object lists. Each method first resets the shared statics
 * afCurrentHeightLayers and v2CurrentColliderOffset and points lxCurrentSC at its new collider
 * list, then fills that list through LoadCollidersFromFile and only afterwards stores the float
 * height layers. After a call, those statics therefore describe the room just built. Rooms link
 * through zoning fields whose last argument matches a spawn point index in the destination room,
 * and two methods read CAS.Flags so the same room can be built with different exits or sprites.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SoG;
using Microsoft.Xna.Framework;



namespace LevelLoading
{
    public partial class Loader
    {
        /// <summary>
        /// Builds the 640 by 360 cabin with one exit to GhostShip_F3Corridor and one to
        /// GhostShip_F3Cabin04; it places no level objects.
        /// </summary>
        public static LevelBlueprint GetZone_GhostShip_F3Cabin05()
        {
            // Resetting the shared statics first keeps the previous room's height layers and
            // collider offset from carrying into this build; the layers stay null until the end of
            // the method.
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;
            //------------
            LevelBlueprint levelBP = new LevelBlueprint();
            // Nothing is added to either list in this method, but both are still assigned at the
            // end, so the blueprint carries these two new empty lists.
            List<LevelBlueprint.LevelObjectBlueprint> lxStaticLevelObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> lxDynamicLevelObjects = new List<LevelBlueprint.LevelObjectBlueprint>();

            // lxCurrentSC is set to this same list object, so colliders added through the static
            // field or through lxSC below end up in one list.
            List<Collider> lxSC = new List<Collider>();
            lxCurrentSC = lxSC;
            //---------

            levelBP.enZone = SoG.Level.ZoneEnum.GhostShip_F3Cabin05;
            levelBP.sDialogueFiles = "GhostShip";

            levelBP.enRegion = Level.WorldRegion.GhostShip;

			levelBP.sMenuBackground = "bg14_ghostshipA";
            levelBP.sDefaultMusic = "GhostShip";

            levelBP.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
            // A single full-room background is drawn from the origin, matching the 640 by 360
            // bounds below.
            levelBP.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone018_GhostShip/Floor03_Room02Hytt05", new Vector2(0, 0)));
                
            

            // The list is attached before LoadCollidersFromFile fills it; because it is the same
            // object, the colliders loaded later still appear in the blueprint.
            levelBP.lxInvisibleWalls = lxSC;
            levelBP.recLevelBounds = new Rectangle(0, 0, 640, 360); //Rooms should  be 360. So 640 x 360, no need for this.

            // One partition covers exactly the level bounds, so the whole room shares one reverb
            // setting.
            levelBP.lxLevelPartitions.Add(new Level.LevelPartition(levelBP.recLevelBounds, false, Level.LevelPartition.ReverbSetting.Normal));



            // Rectangle arguments are x, y, width and height, so this field covers x 311 to 328
            // and y 144 to 149; spawn point 1 at (320, 156) sits just below it.
            levelBP.lxZoningFields.Add(new Level.ZoningField(new Rectangle(311, 144, 18, 6), Level.ZoneEnum.GhostShip_F3Corridor, 2));

            // This thin vertical field on the left wall covers y 177 to 211, and spawn point 0 at
            // (158, 190) lies just inside the room from it.
            levelBP.lxZoningFields.Add(new Level.ZoningField(new Rectangle(139, 177, 7, 35), Level.ZoneEnum.GhostShip_F3Cabin04, 1));

            // Five slots are allocated but only indices 0 and 1 are set; slots 2 to 4 keep the
            // Vector2 default of (0, 0).
            levelBP.av2SpawnPoint = new Vector2[5];
            levelBP.av2SpawnPoint[0] = new Vector2(158, 190);
            levelBP.av2SpawnPoint[1] = new Vector2(320, 156);

            // No third argument is passed here, unlike the bridge room, which shifts one collider
            // file by an extra vector.
            LoadCollidersFromFile("Bkg/Zone018_GhostShip/Floor03_Room02Hytt05.col", lxSC);
            // The same two-entry layer table appears in every method of this file.
            int[] aiLayer = { 0, 400 };


            // The blueprint keeps a reference to this int array, while the loop below builds a
            // separate float copy.
            levelBP.aiLayerDefaultHeight = aiLayer;
            // Element-wise int to float copy, so { 0, 400 } becomes { 0f, 400f }; it is published
            // to afCurrentHeightLayers only after the colliders have loaded.
            float[] afLayer = new float[aiLayer.Length]; for (int i = 0; i < aiLayer.Length; i++) { afLayer[i] = aiLayer[i]; } afCurrentHeightLayers = afLayer;


            // Six entries are allocated even though av2SpawnPoint has five slots; every entry here
            // is 1.
            levelBP.aiSpawnColliderLayer = new int[6];
            levelBP.aiSpawnColliderLayer[0] = 1;
            levelBP.aiSpawnColliderLayer[1] = 1;
            levelBP.aiSpawnColliderLayer[2] = 1;
            levelBP.aiSpawnColliderLayer[3] = 1;
            levelBP.aiSpawnColliderLayer[4] = 1;
            levelBP.aiSpawnColliderLayer[5] = 1;

            //--------------------

            levelBP.lxStaticLevelObjects = lxStaticLevelObjects;
            levelBP.lxDynamicLevelObjects = lxDynamicLevelObjects;

            return levelBP;
        }

        /// <summary>
        /// Builds the 640 by 360 cabin linking the corridor to GhostShip_F3RightPuzzle.
        /// </summary>
        public static LevelBlueprint GetZone_GhostShip_F3Cabin06()
        {
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;
            //------------
            LevelBlueprint levelBP = new LevelBlueprint();
            List<LevelBlueprint.LevelObjectBlueprint> lxStaticLevelObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> lxDynamicLevelObjects = new List<LevelBlueprint.LevelObjectBlueprint>();

            List<Collider> lxSC = new List<Collider>();
            lxCurrentSC = lxSC;
            //---------

            levelBP.enZone = SoG.Level.ZoneEnum.GhostShip_F3Cabin06;
            levelBP.sDialogueFiles = "GhostShip";

            levelBP.enRegion = Level.WorldRegion.GhostShip;

			levelBP.sMenuBackground = "bg14_ghostshipA";

            levelBP.sDefaultMusic = "GhostShip";


            levelBP.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
            // Floor03_Room02Hytt06 is also the background used by the locked room and its mirrored
            // copy below, though each of those loads a different collider file.
            levelBP.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone018_GhostShip/Floor03_Room02Hytt06", new Vector2(0, 0)));



            levelBP.lxInvisibleWalls = lxSC;
            levelBP.recLevelBounds = new Rectangle(0, 0, 640, 360); //Rooms should  be 360. So 640 x 360, no need for this.

            levelBP.lxLevelPartitions.Add(new Level.LevelPartition(levelBP.recLevelBounds, false, Level.LevelPartition.ReverbSetting.Normal));



            //x327 || x475
            levelBP.lxZoningFields.Add(new Level.ZoningField(new Rectangle(315, 143, 24, 5), Level.ZoneEnum.GhostShip_F3Corridor, 6));

            // The last argument 0 matches GhostShip_F3RightPuzzle's spawn point 0 at (52, 648),
            // which sits beside that room's field back here at (39, 635, 7, 27); that field in
            // turn passes 1, matching spawn point 1 here at (475, 172).
            levelBP.lxZoningFields.Add(new Level.ZoningField(new Rectangle(487, 158, 8, 28), Level.ZoneEnum.GhostShip_F3RightPuzzle, 0));

            levelBP.av2SpawnPoint = new Vector2[5];
            // Both spawn points lie just inside their matching fields: (327, 154) below the
            // corridor field and (475, 172) left of the puzzle-room field.
            levelBP.av2SpawnPoint[0] = new Vector2(327, 154);
            levelBP.av2SpawnPoint[1] = new Vector2(475, 172);

            LoadCollidersFromFile("Bkg/Zone018_GhostShip/Floor03_Room02Hytt06.col", lxSC);
            int[] aiLayer = { 0, 400 };


            levelBP.aiLayerDefaultHeight = aiLayer;
            float[] afLayer = new float[aiLayer.Length]; for (int i = 0; i < aiLayer.Length; i++) { afLayer[i] = aiLayer[i]; } afCurrentHeightLayers = afLayer;


            levelBP.aiSpawnColliderLayer = new int[6];
            levelBP.aiSpawnColliderLayer[0] = 1;
            // Entry 1 is 2 here, while every other entry in this file is 1.
            levelBP.aiSpawnColliderLayer[1] = 2;
            levelBP.aiSpawnColliderLayer[2] = 1;
            levelBP.aiSpawnColliderLayer[3] = 1;
            levelBP.aiSpawnColliderLayer[4] = 1;
            levelBP.aiSpawnColliderLayer[5] = 1;

            //--------------------

            levelBP.lxStaticLevelObjects = lxStaticLevelObjects;
            levelBP.lxDynamicLevelObjects = lxDynamicLevelObjects;

            return levelBP;
        }

        /// <summary>
        /// Builds the tall puzzle room that joins GhostShip_F3Cabin06 at its lower left to
        /// GhostShip_F3Boss at its top.
        /// </summary>
        public static LevelBlueprint GetZone_GhostShip_F3RightPuzzle()
        {
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;
            //------------
            LevelBlueprint levelBP = new LevelBlueprint();
            List<LevelBlueprint.LevelObjectBlueprint> lxStaticLevelObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> lxDynamicLevelObjects = new List<LevelBlueprint.LevelObjectBlueprint>();

            List<Collider> lxSC = new List<Collider>();
            lxCurrentSC = lxSC;
            //---------

            levelBP.enZone = SoG.Level.ZoneEnum.GhostShip_F3RightPuzzle;
            levelBP.sDialogueFiles = "GhostShip";

            levelBP.enRegion = Level.WorldRegion.GhostShip;

			levelBP.sMenuBackground = "bg14_ghostshipA";

            levelBP.sDefaultMusic = "GhostShip";


            levelBP.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
            levelBP.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone018_GhostShip/Floor03_Room03Puzzle", new Vector2(0, 0)));



            levelBP.lxInvisibleWalls = lxSC;
            // Height 777 instead of 360, so the bounds span y 0 to 776 and the partition below
            // grows with them.
            levelBP.recLevelBounds = new Rectangle(0, 0, 640, 777);

            levelBP.lxLevelPartitions.Add(new Level.LevelPartition(levelBP.recLevelBounds, false, Level.LevelPartition.ReverbSetting.Normal));

            //x52 || x329
            levelBP.lxZoningFields.Add(new Level.ZoningField(new Rectangle(39, 635, 7, 27), Level.ZoneEnum.GhostShip_F3Cabin06, 1));

            // The last argument 0 matches GhostShip_F3Boss spawn point 0 at (297, 325), next to
            // the boss room's bottom field that leads back here with index 1.
            levelBP.lxZoningFields.Add(new Level.ZoningField(new Rectangle(318, 113, 22, 6), Level.ZoneEnum.GhostShip_F3Boss, 0));

            levelBP.av2SpawnPoint = new Vector2[5];
            levelBP.av2SpawnPoint[0] = new Vector2(52, 648);
            // Spawn 0 sits low in the room by the cabin exit, and spawn 1 at the top by the
            // boss-room exit.
            levelBP.av2SpawnPoint[1] = new Vector2(329, 126);

            LoadCollidersFromFile("Bkg/Zone018_GhostShip/Floor03_Room03Puzzle.col", lxSC);
            int[] aiLayer = { 0, 400 };


            levelBP.aiLayerDefaultHeight = aiLayer;
            float[] afLayer = new float[aiLayer.Length]; for (int i = 0; i < aiLayer.Length; i++) { afLayer[i] = aiLayer[i]; } afCurrentHeightLayers = afLayer;


            levelBP.aiSpawnColliderLayer = new int[6];
            levelBP.aiSpawnColliderLayer[0] = 1;
            levelBP.aiSpawnColliderLayer[1] = 1;
            levelBP.aiSpawnColliderLayer[2] = 1;
            levelBP.aiSpawnColliderLayer[3] = 1;
            levelBP.aiSpawnColliderLayer[4] = 1;
            levelBP.aiSpawnColliderLayer[5] = 1;

            //--------------------

            levelBP.lxStaticLevelObjects = lxStaticLevelObjects;
            levelBP.lxDynamicLevelObjects = lxDynamicLevelObjects;

            return levelBP;
        }

        /// <summary>
        /// Builds the eye room; its overlay sprite depends on the CaptainAwakenedFromDream flag.
        /// </summary>
        public static LevelBlueprint GetZone_GhostShip_F3Boss()
        {
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;
            //------------
            LevelBlueprint levelBP = new LevelBlueprint();
            List<LevelBlueprint.LevelObjectBlueprint> lxStaticLevelObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> lxDynamicLevelObjects = new List<LevelBlueprint.LevelObjectBlueprint>();

            List<Collider> lxSC = new List<Collider>();
            lxCurrentSC = lxSC;
            //---------

            levelBP.enZone = SoG.Level.ZoneEnum.GhostShip_F3Boss;
            levelBP.sDialogueFiles = "GhostShip";

            levelBP.enRegion = Level.WorldRegion.GhostShip;

			levelBP.sMenuBackground = "bg14_ghostshipA";

            levelBP.sDefaultMusic = "GhostShip";

            levelBP.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
            levelBP.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone018_GhostShip/Floor03_EyeRoom", new Vector2(0, 0)));


            levelBP.lxInvisibleWalls = lxSC;
            // Top edge at -100 with height 460, so the bounds span y -100 to 359 and keep the
            // usual 360 bottom edge.
            levelBP.recLevelBounds = new Rectangle(0, -100, 640, 360+100);

            levelBP.lxLevelPartitions.Add(new Level.LevelPartition(levelBP.recLevelBounds, false, Level.LevelPartition.ReverbSetting.Normal));



            // A wide field, 56 pixels across, at the bottom edge; its index 1 matches
            // GhostShip_F3RightPuzzle spawn point 1 at (329, 126).
            levelBP.lxZoningFields.Add(new Level.ZoningField(new Rectangle(271, 331, 56, 9), Level.ZoneEnum.GhostShip_F3RightPuzzle, 1));

            // Leads to GhostShip_F3Cabin03 through the left wall; spawn point 1 at (87, 214) is
            // just right of this field.
            levelBP.lxZoningFields.Add(new Level.ZoningField(new Rectangle(68, 197, 14, 34), Level.ZoneEnum.GhostShip_F3Cabin03, 0));

            levelBP.av2SpawnPoint = new Vector2[5];
            levelBP.av2SpawnPoint[0] = new Vector2(297, 325);
            levelBP.av2SpawnPoint[1] = new Vector2(87, 214);

            LoadCollidersFromFile("Bkg/Zone018_GhostShip/Floor03_EyeRoom.col", lxSC);
            int[] aiLayer = { 0, 400 };

            // The if has no braces, so only the next statement depends on the flag. It uses the
            // dictionary indexer, so a second assignment with the same path replaces the value
            // instead of throwing.
            if (!CAS.Flags.Contains(FlagCodex.FlagID.CaptainAwakenedFromDream))//682
            levelBP.dsv2ElmevoSpriteFiles["Bkg/Zone018_GhostShip/Floor03_EyeRoom_C.gsf"] = new Vector2(0, 0);

            levelBP.aiLayerDefaultHeight = aiLayer;
            float[] afLayer = new float[aiLayer.Length]; for (int i = 0; i < aiLayer.Length; i++) { afLayer[i] = aiLayer[i]; } afCurrentHeightLayers = afLayer;


            levelBP.aiSpawnColliderLayer = new int[6];
            levelBP.aiSpawnColliderLayer[0] = 1;
            levelBP.aiSpawnColliderLayer[1] = 1;
            levelBP.aiSpawnColliderLayer[2] = 1;
            levelBP.aiSpawnColliderLayer[3] = 1;
            levelBP.aiSpawnColliderLayer[4] = 1;
            levelBP.aiSpawnColliderLayer[5] = 1;

            //--------------------

            levelBP.lxStaticLevelObjects = lxStaticLevelObjects;
            levelBP.lxDynamicLevelObjects = lxDynamicLevelObjects;

            return levelBP;
        }
        
        /// <summary>
        /// Builds the locked-door room; both exits change destination with the
        /// CaptainPassedCorridor and E019_CaptainKeyTalk flags.
        /// </summary>
        public static LevelBlueprint GetZone_GhostShip_F3LockedRoom()
        {
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;
            //------------
            LevelBlueprint levelBP = new LevelBlueprint();
            List<LevelBlueprint.LevelObjectBlueprint> lxStaticLevelObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> lxDynamicLevelObjects = new List<LevelBlueprint.LevelObjectBlueprint>();

            List<Collider> lxSC = new List<Collider>();
            lxCurrentSC = lxSC;
            //---------

            levelBP.enZone = SoG.Level.ZoneEnum.GhostShip_F3LockedRoom;
            levelBP.sDialogueFiles = "GhostShip";

            // Of the rooms in this file, only this one sets a zone title and translation handle.
            levelBP.sZoneName = "Bkg/Zone018_GhostShip/zonetitle";
            levelBP.sZoneNameTranslationHandle = "zt_ls";

            levelBP.enRegion = Level.WorldRegion.GhostShip;

			levelBP.sMenuBackground = "bg14_ghostshipA";

            // Set explicitly, like the mirrored room, rather than to "GhostShip" as the other
            // rooms do.
            levelBP.sDefaultMusic = "";

            levelBP.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
            levelBP.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone018_GhostShip/Floor03_Room02Hytt06", new Vector2(0, 0)));

            levelBP.lxInvisibleWalls = lxSC;
            // Top edge at -25, so the bounds span y -25 to 334.
            levelBP.recLevelBounds = new Rectangle(0, 0-25, 640, 360); //Rooms should  be 360. So 640 x 360, no need for this.

            levelBP.lxLevelPartitions.Add(new Level.LevelPartition(levelBP.recLevelBounds, false, Level.LevelPartition.ReverbSetting.Normal));



            // The east field leads to GhostShip_F3LockedRoomMirrored only when the corridor flag
            // is set and the key-talk flag is not; in every other case it leads to
            // GhostShip_F3EntranceHub. The rectangle is the same in both branches, so only the
            // destination changes.
            if (!CAS.Flags.Contains(FlagCodex.FlagID.CaptainPassedCorridor) || CAS.Flags.Contains(FlagCodex.FlagID.E019_CaptainKeyTalk))
            levelBP.lxZoningFields.Add(new Level.ZoningField(new Rectangle(543, 176, 7, 45), Level.ZoneEnum.GhostShip_F3EntranceHub, 1));
            else
            levelBP.lxZoningFields.Add(new Level.ZoningField(new Rectangle(543, 176, 7, 45), Level.ZoneEnum.GhostShip_F3LockedRoomMirrored, 0));

            // Without the key-talk flag the north field leads to the bridge at spawn 0; with it,
            // to GhostShip_F4CaptainQuarters. Again the rectangle does not change.
            if (!CAS.Flags.Contains(FlagCodex.FlagID.E019_CaptainKeyTalk))
            levelBP.lxZoningFields.Add(new Level.ZoningField(new Rectangle(309, 128, 20, 7), Level.ZoneEnum.GhostShip_FXPsychadelicBridge, 0));
            else
            levelBP.lxZoningFields.Add(new Level.ZoningField(new Rectangle(309, 128, 20, 7), Level.ZoneEnum.GhostShip_F4CaptainQuarters, 0));

            levelBP.av2SpawnPoint = new Vector2[5];
            // 540 - 6 gives x = 534, just left of the east field that starts at x 543.
            levelBP.av2SpawnPoint[0] = new Vector2(540-6, 192);
            levelBP.av2SpawnPoint[1] = new Vector2(320, 141);

            // The collider file name differs from the background name above, so walls come from
            // Floor03_Room04LockedDoor while the art is Floor03_Room02Hytt06.
            LoadCollidersFromFile("Bkg/Zone018_GhostShip/Floor03_Room04LockedDoor.col", lxSC);
            int[] aiLayer = { 0, 400 };


            levelBP.aiLayerDefaultHeight = aiLayer;
            float[] afLayer = new float[aiLayer.Length]; for (int i = 0; i < aiLayer.Length; i++) { afLayer[i] = aiLayer[i]; } afCurrentHeightLayers = afLayer;


            levelBP.aiSpawnColliderLayer = new int[6];
            levelBP.aiSpawnColliderLayer[0] = 1;
            levelBP.aiSpawnColliderLayer[1] = 1;
            levelBP.aiSpawnColliderLayer[2] = 1;
            levelBP.aiSpawnColliderLayer[3] = 1;
            levelBP.aiSpawnColliderLayer[4] = 1;
            levelBP.aiSpawnColliderLayer[5] = 1;

            //--------------------

            levelBP.lxStaticLevelObjects = lxStaticLevelObjects;
            levelBP.lxDynamicLevelObjects = lxDynamicLevelObjects;

            return levelBP;
        }

        /// <summary>
        /// Builds the mirrored locked room; its exits do not depend on flags and lead back to
        /// GhostShip_F3LockedRoom and on to the bridge.
        /// </summary>
        public static LevelBlueprint GetZone_GhostShip_F3LockedRoomMirrored()
        {
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;
            //------------
            LevelBlueprint levelBP = new LevelBlueprint();
            List<LevelBlueprint.LevelObjectBlueprint> lxStaticLevelObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> lxDynamicLevelObjects = new List<LevelBlueprint.LevelObjectBlueprint>();

            List<Collider> lxSC = new List<Collider>();
            lxCurrentSC = lxSC;
            //---------

            levelBP.enZone = SoG.Level.ZoneEnum.GhostShip_F3LockedRoomMirrored;
            levelBP.sDialogueFiles = "GhostShip";

            levelBP.enRegion = Level.WorldRegion.GhostShip;

			levelBP.sMenuBackground = "bg14_ghostshipA";

            levelBP.sDefaultMusic = "";

            levelBP.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
            levelBP.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone018_GhostShip/Floor03_Room02Hytt06", new Vector2(0, 0)));



            levelBP.lxInvisibleWalls = lxSC;
            levelBP.recLevelBounds = new Rectangle(0, 0 - 25, 640, 360); //Rooms should  be 360. So 640 x 360, no need for this.

            levelBP.lxLevelPartitions.Add(new Level.LevelPartition(levelBP.recLevelBounds, false, Level.LevelPartition.ReverbSetting.Normal));



            // Index 0 matches GhostShip_F3LockedRoom spawn point 0 at (534, 192), beside that
            // room's east field that sends players here with index 0 to spawn (114, 191).
            levelBP.lxZoningFields.Add(new Level.ZoningField(new Rectangle(91, 175, 10, 42), Level.ZoneEnum.GhostShip_F3LockedRoom, 0));

            levelBP.lxZoningFields.Add(new Level.ZoningField(new Rectangle(312, 128, 17, 7), Level.ZoneEnum.GhostShip_FXPsychadelicBridge, 0));

            levelBP.av2SpawnPoint = new Vector2[5];
            levelBP.av2SpawnPoint[0] = new Vector2(114, 191);
            levelBP.av2SpawnPoint[1] = new Vector2(320, 140);

            // Uses the flipped collider file with the same background as the locked room, so the
            // walls mirror while the background sprite is unchanged.
            LoadCollidersFromFile("Bkg/Zone018_GhostShip/Floor03_Room04LockedDoorFlipped.col", lxSC);
            int[] aiLayer = { 0, 400 };


            levelBP.aiLayerDefaultHeight = aiLayer;
            float[] afLayer = new float[aiLayer.Length]; for (int i = 0; i < aiLayer.Length; i++) { afLayer[i] = aiLayer[i]; } afCurrentHeightLayers = afLayer;


            levelBP.aiSpawnColliderLayer = new int[6];
            levelBP.aiSpawnColliderLayer[0] = 1;
            levelBP.aiSpawnColliderLayer[1] = 1;
            levelBP.aiSpawnColliderLayer[2] = 1;
            levelBP.aiSpawnColliderLayer[3] = 1;
            levelBP.aiSpawnColliderLayer[4] = 1;
            levelBP.aiSpawnColliderLayer[5] = 1;

            //--------------------

            levelBP.lxStaticLevelObjects = lxStaticLevelObjects;
            levelBP.lxDynamicLevelObjects = lxDynamicLevelObjects;

            return levelBP;
        }

        /// <summary>
        /// Builds the long bridge room, which is 2100 pixels taller than its background file. The
        /// top collider file stays at the origin, and the bottom collider file, bottom exit and
        /// bottom spawn all move down by that height.
        /// </summary>
        public static LevelBlueprint GetZone_GhostShip_FXPsychadelicBridge()
        {
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;

            //------------
            LevelBlueprint levelBP = new LevelBlueprint();
            List<LevelBlueprint.LevelObjectBlueprint> lxStaticLevelObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> lxDynamicLevelObjects = new List<LevelBlueprint.LevelObjectBlueprint>();

            List<Collider> lxSC = new List<Collider>();
            lxCurrentSC = lxSC;
            //---------


            levelBP.enZone = SoG.Level.ZoneEnum.GhostShip_FXPsychadelicBridge;
            levelBP.sDialogueFiles = "GhostShip";

            levelBP.enRegion = Level.WorldRegion.GhostShip;

			levelBP.sMenuBackground = "bg14_ghostshipA";

            levelBP.sDefaultMusic = "GhostShip";

            levelBP.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
            levelBP.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone018_GhostShip/Floor03_Room05Bridge", new Vector2(0, 0)));

            // Every bottom-of-room coordinate below adds this value; changing it moves the bottom
            // exit, spawn 0, the bounds and the shifted collider file together.
            int iAdditionalHeight = 2100;


            levelBP.lxInvisibleWalls = lxSC;
            // The top edge at -50 and height 484 + 2100 + 50 = 2634 make the bounds span y -50 to
            // 2583.
            levelBP.recLevelBounds = new Rectangle(0, 0-50, 640, 484 + iAdditionalHeight + 50);

            levelBP.lxLevelPartitions.Add(new Level.LevelPartition(levelBP.recLevelBounds, false, Level.LevelPartition.ReverbSetting.Normal));



            // With the shift, this field covers y 2517 to 2524, and spawn 0 at y 2512 sits just
            // above it.
            levelBP.lxZoningFields.Add(new Level.ZoningField(new Rectangle(296, 417 + iAdditionalHeight, 50, 8), Level.ZoneEnum.GhostShip_FXStartingtonOutside, 4));

            //START
            levelBP.lxZoningFields.Add(new Level.ZoningField(new Rectangle(306, 88, 28, 7), Level.ZoneEnum.GhostShip_FXStartingtonOutside, 0));

            levelBP.av2SpawnPoint = new Vector2[5];
            // 412 + 2100 gives y = 2512; the rooms that lead here with index 0 put players at this
            // bottom spawn.
            levelBP.av2SpawnPoint[0] = new Vector2(319, 412 + iAdditionalHeight);
            levelBP.av2SpawnPoint[1] = new Vector2(319, 147);

            // The third argument (0, 2100) shifts this collider file by the same amount added to
            // the bottom exit and spawn 0.
            LoadCollidersFromFile("Bkg/Zone018_GhostShip/Floor03_Room05Bridge.col", lxSC, Vector2.Zero + new Vector2(0, iAdditionalHeight));
            // Both files load into the same lxSC list, so the bridge ends up with the colliders
            // from both.
            LoadCollidersFromFile("Bkg/Zone018_GhostShip/Floor03_Room05BridgeTop.col", lxSC, Vector2.Zero);
            int[] aiLayer = { 0, 400 };


            levelBP.aiLayerDefaultHeight = aiLayer;
            float[] afLayer = new float[aiLayer.Length]; for (int i = 0; i < aiLayer.Length; i++) { afLayer[i] = aiLayer[i]; } afCurrentHeightLayers = afLayer;


            levelBP.aiSpawnColliderLayer = new int[6];
            levelBP.aiSpawnColliderLayer[0] = 1;
            levelBP.aiSpawnColliderLayer[1] = 1;
            levelBP.aiSpawnColliderLayer[2] = 1;
            levelBP.aiSpawnColliderLayer[3] = 1;
            levelBP.aiSpawnColliderLayer[4] = 1;
            levelBP.aiSpawnColliderLayer[5] = 1;

            //--------------------

            levelBP.lxStaticLevelObjects = lxStaticLevelObjects;
            levelBP.lxDynamicLevelObjects = lxDynamicLevelObjects;

            return levelBP;
        }
    }
}
