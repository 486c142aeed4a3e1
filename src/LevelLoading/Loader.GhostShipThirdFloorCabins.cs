/*
 * Builds the blueprints for eight ghost-ship zones: the second-floor kitchen and exit room, and
 * the third-floor entrance hub, corridor and first four cabins. Each method runs the same
 * sequence. It resets the shared static fields, creates empty object and collider lists and points
 * lxCurrentSC at the collider list, then fills in zone metadata, background sprites, bounds and
 * camera partitions, zoning fields and spawn points. It then calls LoadCollidersFromFile and sets
 * the height and spawn-layer arrays before returning. The static fields afCurrentHeightLayers,
 * v2CurrentColliderOffset and lxCurrentSC are shared across calls, so each call overwrites what
 * the previous one left. Zoning fields link the zones: the exit room joins the F2 corridor to the
 * F3 hub, the hub leads to the corridor, and the corridor leads to the cabins.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using SoG;

namespace LevelLoading
{
    public partial class Loader
    {
        /// <summary>
        /// Builds a single-screen 640x360 kitchen whose only exit is a zoning field along the
        /// bottom edge into GhostShip_F2MessHall.
        /// </summary>
        public static SoG.LevelBlueprint GetZone_GhostShip_F2Kitchen()
        {
            // Cleared first so the value left by the previously built zone is not present while
            // this zone's colliders are loaded; it is only given this zone's layers after
            // LoadCollidersFromFile returns.
            afCurrentHeightLayers = null;

            // Reset to zero because the field is static and shared by every zone method; this
            // zone's collider file is loaded without a separate offset.
            v2CurrentColliderOffset = Vector2.Zero;

            LevelBlueprint lbReturn = new LevelBlueprint();

            //First, define all the level objects.
            List<LevelBlueprint.LevelObjectBlueprint> lxBackgroundLOBP = new List<LevelBlueprint.LevelObjectBlueprint>();
            // No level objects are added to either list in this method, so both are returned empty
            // as the static and dynamic object lists.
            List<LevelBlueprint.LevelObjectBlueprint> lxDynamicLOBP = new List<LevelBlueprint.LevelObjectBlueprint>();
            //Second, make a similar system for the colliders.
            List<Collider> lxColliders = new List<Collider>();
            // lxCurrentSC is a shared static reference, and it now points at the same list object
            // that becomes lbReturn.lxInvisibleWalls, so anything added through either name
            // appears in both.
            lxCurrentSC = lxColliders;

            //Third, create the new LevelBlueprint.
            lbReturn.enZone = Level.ZoneEnum.GhostShip_F2Kitchen;
            lbReturn.sDialogueFiles = "GhostShip";
            lbReturn.enRegion = Level.WorldRegion.GhostShip;
            lbReturn.sMenuBackground = "bg14_ghostshipA";
            lbReturn.sDefaultMusic = "GhostShip";
            lbReturn.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();

            // The sprite is placed at (0,0), which is the top-left corner of the 640x360 bounds
            // set below.
            lbReturn.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone018_GhostShip/Floor02_Room02Kitchen", new Vector2(0, 0)));

            //Collider
            lbReturn.lxInvisibleWalls = lxColliders;

            //Rectangle bounds
            lbReturn.recLevelBounds = new Rectangle(
                0,  //Room bounds start at
                0,
                640,
                360);

            //This is how the camera scrolls:
            lbReturn.lxLevelPartitions.Add(
                new Level.LevelPartition(lbReturn.recLevelBounds, false, Level.LevelPartition.ReverbSetting.Normal));


            //Zoning
            lbReturn.lxZoningFields.Add(new Level.ZoningField(
                new Rectangle(293, 334, 54, 9), //X, Y, Width, Height
                Level.ZoneEnum.GhostShip_F2MessHall, 1));

            //Spawn point and colliders:
            lbReturn.av2SpawnPoint = new Vector2[5];
            // Spawn 0 at (321,325) sits just above the mess-hall field, which spans x 293–347 and
            // y 334–343, so a player placed here starts beside that exit. Indices 2 to 4 are never
            // set and keep the Vector2 default of (0,0).
            lbReturn.av2SpawnPoint[0] = new Vector2(
                321, 325);
            lbReturn.av2SpawnPoint[1] = new Vector2(
                313, 150);

            // The call comes after lxInvisibleWalls has been assigned, because the list it
            // receives is the one the blueprint returns.
            LoadCollidersFromFile(@"Bkg/Zone018_GhostShip/kitchen.col", lbReturn.lxInvisibleWalls);

            // The height layers and aiLayerDefaultHeight below use the same two values, 0 and 400.
            afCurrentHeightLayers = new float[2] {
                0, 400
            };

            lbReturn.aiLayerDefaultHeight = new int[2] {
                0, 400
            };

            // Six entries, all 1. Index i of this array lines up with index i of av2SpawnPoint.
            lbReturn.aiSpawnColliderLayer = new int[6]{ 
                1, 1, 1, 1, 1, 1
            };


            // The two lists created at the top are attached only here, just before returning, and
            // they are still empty.
            lbReturn.lxStaticLevelObjects = lxBackgroundLOBP;
            lbReturn.lxDynamicLevelObjects = lxDynamicLOBP;

            return lbReturn;
        }

        /// <summary>
        /// Builds the 728x563 exit room, which links GhostShip_F2Corridor, through the upper-right
        /// field, to GhostShip_F3EntranceHub through the lower-left field.
        /// </summary>
        public static SoG.LevelBlueprint GetZone_GhostShip_F2ExitRoom()
        {
            afCurrentHeightLayers = null;

            v2CurrentColliderOffset = Vector2.Zero;

            LevelBlueprint lbReturn = new LevelBlueprint();

            //First, define all the level objects.
            List<LevelBlueprint.LevelObjectBlueprint> lxBackgroundLOBP = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> lxDynamicLOBP = new List<LevelBlueprint.LevelObjectBlueprint>();
            //Second, make a similar system for the colliders.
            List<Collider> lxColliders = new List<Collider>();
            lxCurrentSC = lxColliders;

            //Third, create the new LevelBlueprint.
            lbReturn.enZone = Level.ZoneEnum.GhostShip_F2ExitRoom;
            lbReturn.sDialogueFiles = "GhostShip";
            lbReturn.enRegion = Level.WorldRegion.GhostShip;
            lbReturn.sMenuBackground = "bg14_ghostshipA";
            lbReturn.sDefaultMusic = "GhostShip";
            lbReturn.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();

            lbReturn.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone018_GhostShip/Floor02_Room08Exit", new Vector2(0, 0)));

            //Collider
            lbReturn.lxInvisibleWalls = lxColliders;

            //Rectangle bounds
            lbReturn.recLevelBounds = new Rectangle(
                0,  //Room bounds start at
                0,
                728,
                563);

            //This is how the camera scrolls:
            lbReturn.lxLevelPartitions.Add(
                new Level.LevelPartition(lbReturn.recLevelBounds, false, Level.LevelPartition.ReverbSetting.Normal));


            //Zoning
            lbReturn.lxZoningFields.Add(new Level.ZoningField(
                new Rectangle(542, 277, 57, 6), //X, Y, Width, Height
                Level.ZoneEnum.GhostShip_F2Corridor, 3));
            // The trailing 0 matches the hub's av2SpawnPoint[0] at (312,643), which sits just
            // above the hub's own field back to this room at (284,649,56,7).
            lbReturn.lxZoningFields.Add(new Level.ZoningField(
                new Rectangle(96, 435, 22, 6), //X, Y, Width, Height
                Level.ZoneEnum.GhostShip_F3EntranceHub, 0));

            //Spawn point and colliders:
            lbReturn.av2SpawnPoint = new Vector2[5];
            // The X coordinate is derived from the bounds: 0 + 640 - 70 = 570, which gives
            // (570,267). That point lies just above the corridor field spanning x 542–599 at y
            // 277.
            lbReturn.av2SpawnPoint[0] = new Vector2(
                lbReturn.recLevelBounds.X + 640 - 70, 267);
            // (107,450) is just below the lower-left field to the F3 hub at (96,435,22,6); the
            // hub's field back here passes 1, which is this index.
            lbReturn.av2SpawnPoint[1] = new Vector2(
                107, 450);

            // The collider file is named after the background sprite, unlike the kitchen, whose
            // file is kitchen.col.
            LoadCollidersFromFile(@"Bkg/Zone018_GhostShip/Floor02_Room08Exit.col", lbReturn.lxInvisibleWalls);

            afCurrentHeightLayers = new float[2] {
                0, 400
            };

            lbReturn.aiLayerDefaultHeight = new int[2] {
                0, 400
            };

            lbReturn.aiSpawnColliderLayer = new int[6]{ 
                1, 1, 1, 1, 1, 1
            };


            lbReturn.lxStaticLevelObjects = lxBackgroundLOBP;
            lbReturn.lxDynamicLevelObjects = lxDynamicLOBP;

            return lbReturn;
        }

        /// <summary>
        /// Builds the third-floor hub, with exits to the corridor on the right, the locked room on
        /// the left and the F2 exit room at the bottom. It is the only zone here whose music
        /// depends on game progress.
        /// </summary>
        public static SoG.LevelBlueprint GetZone_GhostShip_F3EntranceHub()
        {
            afCurrentHeightLayers = null;

            v2CurrentColliderOffset = Vector2.Zero;

            LevelBlueprint lbReturn = new LevelBlueprint();

            //First, define all the level objects.
            List<LevelBlueprint.LevelObjectBlueprint> lxBackgroundLOBP = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> lxDynamicLOBP = new List<LevelBlueprint.LevelObjectBlueprint>();
            //Second, make a similar system for the colliders.
            List<Collider> lxColliders = new List<Collider>();
            lxCurrentSC = lxColliders;

            //Third, create the new LevelBlueprint.
            lbReturn.enZone = Level.ZoneEnum.GhostShip_F3EntranceHub;
            lbReturn.sDialogueFiles = "GhostShip";
            // Among these zones, only the hub sets a zone-title sprite and a translation handle.
            lbReturn.sZoneName = "Bkg/Zone018_GhostShip/zonetitle";
            lbReturn.sZoneNameTranslationHandle = "zt_ls";
            lbReturn.enRegion = Level.WorldRegion.GhostShip;
            lbReturn.sMenuBackground = "bg14_ghostshipA";
            lbReturn.sDefaultMusic = "GhostShip";

            // The ghost count is checked first, so it wins even when the HelpedGhostOwners flag is
            // also set. The test is for exactly 10: a count of 9 falls through to the flag check.
            // If neither condition holds, the GhostShip track assigned above stays.
            if (Bagmen.GhostShip_F3_EntranceBagman.SavedGhosts() == 10)
            {
                lbReturn.sDefaultMusic = "GhostShipParty";
            }
            else if (CAS.Flags.Contains(FlagCodex.FlagID.HelpedGhostOwners))
            {
                lbReturn.sDefaultMusic = "GhostShipBar";
            }
            lbReturn.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
            lbReturn.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone018_GhostShip/Floor03_Room01Hub", new Vector2(0, 0)));
            // Unlike most methods here, the hub sets the wall list right after the sprites and
            // without the section comments, but the assignment still happens before
            // LoadCollidersFromFile.
            lbReturn.lxInvisibleWalls = lxColliders;

            // Y starts at -30 with a height of 747, so the bounds run from y -30 to 717; the
            // bottom exit field at y 649–656 lies inside them.
            lbReturn.recLevelBounds = new Rectangle(
                0,  //Room bounds start at
                -30,
                640,
                747);

            // One partition covers the whole bounds, so the camera treats the tall room as a
            // single area.
            lbReturn.lxLevelPartitions.Add(
                new Level.LevelPartition(lbReturn.recLevelBounds, false, Level.LevelPartition.ReverbSetting.Normal));

            //Zoning
            lbReturn.lxZoningFields.Add(new Level.ZoningField(
                new Rectangle(596, 260, 8, 50), //X, Y, Width, Height
                Level.ZoneEnum.GhostShip_F3Corridor, 0));
            // Spawn index 1 at (47,430) sits just to the right of this field, which spans x 31–39
            // and y 414–464.
            lbReturn.lxZoningFields.Add(new Level.ZoningField(
                new Rectangle(31, 414, 8, 50), //X, Y, Width, Height
                Level.ZoneEnum.GhostShip_F3LockedRoom, 0));
            // The 1 matches ExitRoom's av2SpawnPoint[1] at (107,450), next to that room's field
            // leading here.
            lbReturn.lxZoningFields.Add(new Level.ZoningField(
                new Rectangle(284, 649, 56, 7), //X, Y, Width, Height
                Level.ZoneEnum.GhostShip_F2ExitRoom, 1));


            //Spawn point and colliders:
            lbReturn.av2SpawnPoint = new Vector2[5];
            // Indices 0 to 2 each sit beside one exit field: (312,643) by the bottom exit,
            // (47,430) by the left exit and (586,277) by the right exit. Index 3 is placed near
            // the middle of the room.
            lbReturn.av2SpawnPoint[0] = new Vector2(
                312, 643);
            lbReturn.av2SpawnPoint[1] = new Vector2(
                47, 430);
            lbReturn.av2SpawnPoint[2] = new Vector2(
                586, 277);
            lbReturn.av2SpawnPoint[3] = new Vector2(
                319, 326);

            // As in every method here, this call comes after the wall list is attached and before
            // afCurrentHeightLayers is set.
            LoadCollidersFromFile(@"Bkg/Zone018_GhostShip/Floor03_Hub01.col", lbReturn.lxInvisibleWalls);

            afCurrentHeightLayers = new float[2] {
                0, 400
            };

            lbReturn.aiLayerDefaultHeight = new int[2] {
                0, 400
            };

            lbReturn.aiSpawnColliderLayer = new int[6]{ 
                1, 1, 1, 1, 1, 1
            };

            lbReturn.lxStaticLevelObjects = lxBackgroundLOBP;
            lbReturn.lxDynamicLevelObjects = lxDynamicLOBP;

            return lbReturn;
        }

        /// <summary>
        /// Builds the wide corridor that links the hub to the six cabins, with three cabin doors
        /// along the top wall and three along the bottom wall.
        /// </summary>
        public static SoG.LevelBlueprint GetZone_GhostShip_F3Corridor()
        {
            afCurrentHeightLayers = null;

            v2CurrentColliderOffset = Vector2.Zero;

            LevelBlueprint lbReturn = new LevelBlueprint();

            //First, define all the level objects.
            List<LevelBlueprint.LevelObjectBlueprint> lxBackgroundLOBP = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> lxDynamicLOBP = new List<LevelBlueprint.LevelObjectBlueprint>();
            //Second, make a similar system for the colliders.
            List<Collider> lxColliders = new List<Collider>();
            lxCurrentSC = lxColliders;

            //Third, create the new LevelBlueprint.
            lbReturn.enZone = Level.ZoneEnum.GhostShip_F3Corridor;
            lbReturn.sDialogueFiles = "GhostShip";
            lbReturn.enRegion = Level.WorldRegion.GhostShip;
            lbReturn.sMenuBackground = "bg14_ghostshipA";
            lbReturn.sDefaultMusic = "GhostShip";
            lbReturn.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
            lbReturn.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone018_GhostShip/Floor03_Room02Corridor", new Vector2(0, 0)));
            lbReturn.lxInvisibleWalls = lxColliders;

            // X starts at -100 with a width of 997, so the bounds span x -100 to 897 and y -12 to
            // 348, which is wider than the 640-pixel rooms.
            lbReturn.recLevelBounds = new Rectangle(
                -100,  //Room bounds start at
                -12,
                997,
                360);

            lbReturn.lxLevelPartitions.Add(
                new Level.LevelPartition(lbReturn.recLevelBounds, false, Level.LevelPartition.ReverbSetting.Normal));

            //Zoning
            lbReturn.lxZoningFields.Add(new Level.ZoningField(
                new Rectangle(95, 178, 10, 33), //X, Y, Width, Height
                Level.ZoneEnum.GhostShip_F3EntranceHub, 2));
            // The upper doors are 20x7 strips at y 128, spaced at x 242, 458 and 669. The lower
            // doors are 53x7 strips at y 285, at x 222, 443 and 657.
            lbReturn.lxZoningFields.Add(new Level.ZoningField(
                new Rectangle(242, 128, 20, 7), //X, Y, Width, Height
                Level.ZoneEnum.GhostShip_F3Cabin01, 0));
            // The 1 lands on Cabin02's av2SpawnPoint[1] at (320,287), just above that cabin's exit
            // field back to this corridor.
            lbReturn.lxZoningFields.Add(new Level.ZoningField(
                new Rectangle(458, 128, 20, 7), //X, Y, Width, Height
                Level.ZoneEnum.GhostShip_F3Cabin02, 1));
            lbReturn.lxZoningFields.Add(new Level.ZoningField(
                new Rectangle(669, 128, 20, 7), //X, Y, Width, Height
                Level.ZoneEnum.GhostShip_F3Cabin03, 1));
            // The 0 lands on Cabin04's av2SpawnPoint[0] at (320,157), just below that cabin's
            // field back here at (310,143,20,7).
            lbReturn.lxZoningFields.Add(new Level.ZoningField(
                new Rectangle(222, 285, 53, 7), //X, Y, Width, Height
                Level.ZoneEnum.GhostShip_F3Cabin04, 0));
            lbReturn.lxZoningFields.Add(new Level.ZoningField(
                new Rectangle(443, 285, 53, 7), //X, Y, Width, Height
                Level.ZoneEnum.GhostShip_F3Cabin05, 1));
            lbReturn.lxZoningFields.Add(new Level.ZoningField(
                new Rectangle(657, 285, 53, 7), //X, Y, Width, Height
                Level.ZoneEnum.GhostShip_F3Cabin06, 0));

            //Spawn point and colliders:
            lbReturn.av2SpawnPoint = new Vector2[7];
            lbReturn.av2SpawnPoint[0] = new Vector2(
                123, 194);
            lbReturn.av2SpawnPoint[1] = new Vector2(
                247, 275);
            lbReturn.av2SpawnPoint[2] = new Vector2(
                468, 275);
            // (252,141) lies just below the Cabin01 door, which spans x 242–262 and y 128–135, so
            // arriving from Cabin01 with index 3 places the player outside that door.
            lbReturn.av2SpawnPoint[3] = new Vector2(
                252, 141);
            lbReturn.av2SpawnPoint[4] = new Vector2(
                469, 141);
            lbReturn.av2SpawnPoint[5] = new Vector2(
                679, 145);
            lbReturn.av2SpawnPoint[6] = new Vector2(
                679, 275);

            LoadCollidersFromFile(@"Bkg/Zone018_GhostShip/Floor03_Room02Corridor.col", lbReturn.lxInvisibleWalls);

            afCurrentHeightLayers = new float[2] {
                0, 400
            };

            lbReturn.aiLayerDefaultHeight = new int[2] {
                0, 400
            };

            // Seven entries here, one per spawn point, where the other zones in this file use six.
            lbReturn.aiSpawnColliderLayer = new int[7]{ 
                1, 1, 1, 1, 1, 1, 1
            };

            lbReturn.lxStaticLevelObjects = lxBackgroundLOBP;
            lbReturn.lxDynamicLevelObjects = lxDynamicLOBP;

            return lbReturn;
        }

        /// <summary>
        /// Builds Cabin01, with its exit to the corridor at the bottom and a side opening on the
        /// right into Cabin02.
        /// </summary>
        public static SoG.LevelBlueprint GetZone_GhostShip_F3Cabin01()
        {
            afCurrentHeightLayers = null;

            v2CurrentColliderOffset = Vector2.Zero;

            LevelBlueprint lbReturn = new LevelBlueprint();

            //First, define all the level objects.
            List<LevelBlueprint.LevelObjectBlueprint> lxBackgroundLOBP = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> lxDynamicLOBP = new List<LevelBlueprint.LevelObjectBlueprint>();
            //Second, make a similar system for the colliders.
            List<Collider> lxColliders = new List<Collider>();
            lxCurrentSC = lxColliders;

            //Third, create the new LevelBlueprint.
            lbReturn.enZone = Level.ZoneEnum.GhostShip_F3Cabin01;
            lbReturn.sDialogueFiles = "GhostShip";
            lbReturn.enRegion = Level.WorldRegion.GhostShip;
            lbReturn.sMenuBackground = "bg14_ghostshipA";
            lbReturn.sDefaultMusic = "GhostShip";
            lbReturn.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();

            lbReturn.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone018_GhostShip/Floor03_Room02Hytt01", new Vector2(0, 0)));

            //Collider
            lbReturn.lxInvisibleWalls = lxColliders;

            //Rectangle bounds
            lbReturn.recLevelBounds = new Rectangle(
                0,  //Room bounds start at
                0,
                640,
                360);

            //This is how the camera scrolls:
            lbReturn.lxLevelPartitions.Add(
                new Level.LevelPartition(lbReturn.recLevelBounds, false, Level.LevelPartition.ReverbSetting.Normal));


            //Zoning
            lbReturn.lxZoningFields.Add(new Level.ZoningField(
                new Rectangle(293, 306, 53, 9), //X, Y, Width, Height
                Level.ZoneEnum.GhostShip_F3Corridor, 3));
            // The 0 matches Cabin02's av2SpawnPoint[0] at (165,191), just right of Cabin02's field
            // back here at (142,179,7,33).
            lbReturn.lxZoningFields.Add(new Level.ZoningField(
                new Rectangle(491, 177, 8, 30), //X, Y, Width, Height
                Level.ZoneEnum.GhostShip_F3Cabin02, 0));

            //Spawn point and colliders:
            lbReturn.av2SpawnPoint = new Vector2[5];
            lbReturn.av2SpawnPoint[0] = new Vector2(
                320, 287);
            // (473,190) is just left of the Cabin02 field spanning x 491–499; Cabin02 sends
            // players here with index 1.
            lbReturn.av2SpawnPoint[1] = new Vector2(
                473, 190);

            LoadCollidersFromFile(@"Bkg/Zone018_GhostShip/Floor03_Hytt01.col", lbReturn.lxInvisibleWalls);

            afCurrentHeightLayers = new float[2] {
                0, 400
            };

            lbReturn.aiLayerDefaultHeight = new int[2] {
                0, 400
            };

            lbReturn.aiSpawnColliderLayer = new int[6]{ 
                1, 1, 1, 1, 1, 1
            };

            lbReturn.lxStaticLevelObjects = lxBackgroundLOBP;
            lbReturn.lxDynamicLevelObjects = lxDynamicLOBP;

            return lbReturn;
        }

        /// <summary>
        /// Builds Cabin02 plus a second hidden area to its right. The extra area is offset by 1000
        /// on X and reached through phasing fields rather than a zone change.
        /// </summary>
        public static SoG.LevelBlueprint GetZone_GhostShip_F3Cabin02()
        {
            afCurrentHeightLayers = null;

            v2CurrentColliderOffset = Vector2.Zero;

            LevelBlueprint lbReturn = new LevelBlueprint();

            //First, define all the level objects.
            List<LevelBlueprint.LevelObjectBlueprint> lxBackgroundLOBP = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> lxDynamicLOBP = new List<LevelBlueprint.LevelObjectBlueprint>();
            //Second, make a similar system for the colliders.
            List<Collider> lxColliders = new List<Collider>();
            lxCurrentSC = lxColliders;

            //Third, create the new LevelBlueprint.
            lbReturn.enZone = Level.ZoneEnum.GhostShip_F3Cabin02;
            lbReturn.sDialogueFiles = "GhostShip";
            lbReturn.enRegion = Level.WorldRegion.GhostShip;
            lbReturn.sMenuBackground = "bg14_ghostshipA";
            lbReturn.sDefaultMusic = "GhostShip";
            lbReturn.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();

            lbReturn.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone018_GhostShip/Floor03_Room02Hytt02", new Vector2(0, 0)));

            // The second sprite is drawn at x 1000, outside the 0–640 level bounds, behind the
            // second partition added below.
            lbReturn.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone018_GhostShip/Floor03_GhostShop_Darkness", new Vector2(1000, 0)));

            //Collider
            lbReturn.lxInvisibleWalls = lxColliders;

            //Rectangle bounds
            lbReturn.recLevelBounds = new Rectangle(
                0,  //Room bounds start at
                0,
                640,
                360);

            //This is how the camera scrolls:
            lbReturn.lxLevelPartitions.Add(
                new Level.LevelPartition(lbReturn.recLevelBounds, false, Level.LevelPartition.ReverbSetting.Normal));

            // This partition has the same 640x360 size as the main room but is shifted to x
            // 1000–1640, and it is the only one here created with true as its second argument.
            lbReturn.lxLevelPartitions.Add(
                new Level.LevelPartition(new Rectangle(1000,0,640,360), true, Level.LevelPartition.ReverbSetting.Normal));

            // The trigger spans x 338–364 and y 143–148. Its destination is (1000,0) + (320,290) =
            // (1320,290), which falls inside the shifted partition.
            lbReturn.lxPhasingFields.Add(new Level.PhasingField(
                new Rectangle(338, 143, 26, 5), //X, Y, Width, Height
                new Vector2(1000,0) + new Vector2(320, 290), 1
                ));

            // The return trigger spans x 1290–1349 at y 295–302 inside the shifted area. It sends
            // the player back to (352,155), just below the first trigger.
            lbReturn.lxPhasingFields.Add(new Level.PhasingField(
                new Rectangle(1290, 295, 59, 7), //X, Y, Width, Height
                new Vector2(352, 155), 1
                ));

            //Zoning
            lbReturn.lxZoningFields.Add(new Level.ZoningField(
                new Rectangle(293, 302, 53, 9), //X, Y, Width, Height
                Level.ZoneEnum.GhostShip_F3Corridor, 4));
            lbReturn.lxZoningFields.Add(new Level.ZoningField(
                new Rectangle(142, 179, 7, 33), //X, Y, Width, Height
                Level.ZoneEnum.GhostShip_F3Cabin01, 1));

            //Spawn point and colliders:
            lbReturn.av2SpawnPoint = new Vector2[5];
            // (165,191) is just right of the field into Cabin01 at x 142–149.
            lbReturn.av2SpawnPoint[0] = new Vector2(165, 191);
            lbReturn.av2SpawnPoint[1] = new Vector2(320, 287);

            LoadCollidersFromFile(@"Bkg/Zone018_GhostShip/Floor03_Room02Hytt02.col", lbReturn.lxInvisibleWalls);
            // The same wall list receives both collider files. The second call passes (1000,0),
            // the same offset used for that area's sprite and partition, so both files go into one
            // list.
            LoadCollidersFromFile(@"Bkg/Zone018_GhostShip/Floor03_GhostShop.col", lbReturn.lxInvisibleWalls, new Vector2(1000, 0));

            afCurrentHeightLayers = new float[2] {
                0, 400
            };

            lbReturn.aiLayerDefaultHeight = new int[2] {
                0, 400
            };

            lbReturn.aiSpawnColliderLayer = new int[6]{ 
                1, 1, 1, 1, 1, 1
            };


            lbReturn.lxStaticLevelObjects = lxBackgroundLOBP;
            lbReturn.lxDynamicLevelObjects = lxDynamicLOBP;

            return lbReturn;
        }

        /// <summary>
        /// Builds Cabin03, with its exit to the corridor at the bottom and an opening on the right
        /// into GhostShip_F3Boss.
        /// </summary>
        public static SoG.LevelBlueprint GetZone_GhostShip_F3Cabin03()
        {
            // The blank lines between these two resets are dropped here, but the same reset order
            // holds.
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;

            LevelBlueprint lbReturn = new LevelBlueprint();

            //First, define all the level objects.
            List<LevelBlueprint.LevelObjectBlueprint> lxBackgroundLOBP = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> lxDynamicLOBP = new List<LevelBlueprint.LevelObjectBlueprint>();
            //Second, make a similar system for the colliders.
            List<Collider> lxColliders = new List<Collider>();
            lxCurrentSC = lxColliders;

            //Third, create the new LevelBlueprint.
            lbReturn.enZone = Level.ZoneEnum.GhostShip_F3Cabin03;
            lbReturn.sDialogueFiles = "GhostShip";
            lbReturn.enRegion = Level.WorldRegion.GhostShip;
            lbReturn.sMenuBackground = "bg14_ghostshipA";
            lbReturn.sDefaultMusic = "GhostShip";
            lbReturn.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();

            lbReturn.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone018_GhostShip/Floor03_Room02Hytt03", new Vector2(0, 0)));

            //Collider
            lbReturn.lxInvisibleWalls = lxColliders;

            //Rectangle bounds
            lbReturn.recLevelBounds = new Rectangle(
                0,  //Room bounds start at
                0,
                640,
                360);

            //This is how the camera scrolls:
            lbReturn.lxLevelPartitions.Add(
                new Level.LevelPartition(lbReturn.recLevelBounds, false, Level.LevelPartition.ReverbSetting.Normal));


            //Zoning
            lbReturn.lxZoningFields.Add(new Level.ZoningField(
                new Rectangle(293, 300, 53, 8), //X, Y, Width, Height
                Level.ZoneEnum.GhostShip_F3Corridor, 5));
            lbReturn.lxZoningFields.Add(new Level.ZoningField(
                new Rectangle(490, 158, 8, 28), //X, Y, Width, Height
                Level.ZoneEnum.GhostShip_F3Boss, 1));

            //Spawn point and colliders:
            lbReturn.av2SpawnPoint = new Vector2[5];
            // Both coordinates are written relative to the bounds origin, which is (0,0), so the
            // result is (477,171). That point is just left of the boss field spanning x 490–498
            // and y 158–186.
            lbReturn.av2SpawnPoint[0] = new Vector2(
                lbReturn.recLevelBounds.X + 477, lbReturn.recLevelBounds.Y + 171);
            lbReturn.av2SpawnPoint[1] = new Vector2(
                320, 287);

            LoadCollidersFromFile(@"Bkg/Zone018_GhostShip/Floor03_Room02Hytt03.col", lbReturn.lxInvisibleWalls);

            afCurrentHeightLayers = new float[2] {
                0, 400
            };

            lbReturn.aiLayerDefaultHeight = new int[2] {
                0, 400
            };

            // Only index 0 differs, taking 2 instead of 1, and that index is the spawn at
            // (477,171) beside the field to GhostShip_F3Boss. Arrivals at (320,287) keep layer 1.
            lbReturn.aiSpawnColliderLayer = new int[6]{ 
                2,1,1,1,1,1
            };


            lbReturn.lxStaticLevelObjects = lxBackgroundLOBP;
            lbReturn.lxDynamicLevelObjects = lxDynamicLOBP;

            return lbReturn;
        }

        /// <summary>
        /// Builds Cabin04. Its exit to the corridor is at the top, since this cabin sits below the
        /// corridor, and a side opening on the right leads to GhostShip_F3Cabin05.
        /// </summary>
        public static SoG.LevelBlueprint GetZone_GhostShip_F3Cabin04()
        {
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;

            LevelBlueprint lbReturn = new LevelBlueprint();

            //First, define all the level objects.
            List<LevelBlueprint.LevelObjectBlueprint> lxBackgroundLOBP = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> lxDynamicLOBP = new List<LevelBlueprint.LevelObjectBlueprint>();
            //Second, make a similar system for the colliders.
            List<Collider> lxColliders = new List<Collider>();
            lxCurrentSC = lxColliders;

            //Third, create the new LevelBlueprint.
            lbReturn.enZone = Level.ZoneEnum.GhostShip_F3Cabin04;
            lbReturn.sDialogueFiles = "GhostShip";
            lbReturn.enRegion = Level.WorldRegion.GhostShip;
            lbReturn.sMenuBackground = "bg14_ghostshipA";
            lbReturn.sDefaultMusic = "GhostShip";
            lbReturn.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();

            lbReturn.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone018_GhostShip/Floor03_Room02Hytt04", new Vector2(0, 0)));

            //Collider
            lbReturn.lxInvisibleWalls = lxColliders;

            //Rectangle bounds
            lbReturn.recLevelBounds = new Rectangle(
                0,  //Room bounds start at
                0,
                640,
                360);

            //This is how the camera scrolls:
            lbReturn.lxLevelPartitions.Add(
                new Level.LevelPartition(lbReturn.recLevelBounds, false, Level.LevelPartition.ReverbSetting.Normal));


            //Zoning
            lbReturn.lxZoningFields.Add(new Level.ZoningField(
                new Rectangle(310, 143, 20, 7), //X, Y, Width, Height
                Level.ZoneEnum.GhostShip_F3Corridor, 1));
            // The field spans x 489–497 and y 180–208; spawn index 1 at (473,192) sits just left
            // of it.
            lbReturn.lxZoningFields.Add(new Level.ZoningField(
                new Rectangle(489, 180, 8, 28), //X, Y, Width, Height
                Level.ZoneEnum.GhostShip_F3Cabin05, 0));

            //Spawn point and colliders:
            lbReturn.av2SpawnPoint = new Vector2[5];
            // The result is (320,157), just below the corridor field at (310,143,20,7). The
            // corridor's lower-left door sends players here with index 0.
            lbReturn.av2SpawnPoint[0] = new Vector2(
                lbReturn.recLevelBounds.X + 320, 157);
            lbReturn.av2SpawnPoint[1] = new Vector2(
                473, 192);

            LoadCollidersFromFile(@"Bkg/Zone018_GhostShip/Floor03_Room02Hytt04.col", lbReturn.lxInvisibleWalls);

            afCurrentHeightLayers = new float[2] {
                0, 400
            };

            lbReturn.aiLayerDefaultHeight = new int[2] {
                0, 400
            };

            lbReturn.aiSpawnColliderLayer = new int[6]{ 
                1, 1, 1, 1, 1, 1
            };


            lbReturn.lxStaticLevelObjects = lxBackgroundLOBP;
            lbReturn.lxDynamicLevelObjects = lxDynamicLOBP;

            // As with every zone here, the caller receives a blueprint with empty object lists,
            // and lxCurrentSC still points at this blueprint's wall list after the method returns.
            return lbReturn;
        }
    }
}
