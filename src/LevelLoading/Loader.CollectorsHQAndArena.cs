/*
 * Four static factories on the partial Loader class each build and return a fresh LevelBlueprint
 * for one zone: the HQ main hall, the arena, the arena waiting room and the arena reception. Each
 * one first resets the shared statics afCurrentHeightLayers and v2CurrentColliderOffset and points
 * the shared lxCurrentSC at a new wall list. It then fills in zone metadata, background sprites,
 * bounds, transition fields, spawn points, colliders and static objects, and attaches the lists to
 * the blueprint. Colliders come from .col files through LoadCollidersFromFile with a per-room
 * offset, and in the arena also from AddAdvancedCollider, which is passed no list and so runs
 * against whatever shared state the method has set up by then. Only the HQ main hall reads story
 * flags, which switch its music, dialogue, sprites, colliders and doors.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SoG;

namespace LevelLoading
{
    public partial class Loader
    {
        /// <summary>
        /// Builds the HQ as several rooms on one coordinate plane, each shifted along x (main hall
        /// at 0, lab at 3000, conference room at 6000, master room at 10000, maracas room at
        /// 12000). A room's sprite, partition, collider file and door targets all use the same
        /// offset, so moving a room means changing every one of these together.
        /// </summary>
        public static LevelBlueprint GetZone_HQ_MainHall()
        {
            // Clears state that an earlier loader call may have left behind; the height layers
            // stay null until they are assigned further down.
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;

            // Basic
            SoG.LevelBlueprint levelBP = new SoG.LevelBlueprint();
            List<SoG.LevelBlueprint.LevelObjectBlueprint> lxStaticLevelObjects = new List<SoG.LevelBlueprint.LevelObjectBlueprint>();
            List<SoG.LevelBlueprint.LevelObjectBlueprint> lxDynamicLevelObjects = new List<SoG.LevelBlueprint.LevelObjectBlueprint>();
            List<SoG.Collider> lxInvisibleWalls = new List<Collider>();
            // lxCurrentSC and levelBP.lxInvisibleWalls end up referring to this same list, so
            // walls added through either one reach the returned blueprint.
            lxCurrentSC = lxInvisibleWalls;

            levelBP.enZone = SoG.Level.ZoneEnum.CollectorsHQ_MainHall;
            // True only inside the festival window: the begin flag is set and the over flag is
            // not. With both flags set, or with neither, it is false.
            bool bFestival = Program.game.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._MainStory_PostSeasonChange_BeginFestival) && !Program.game.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._MainStory_PostSeasonChange_FestivalOver);
            // Same window pattern: true after the return flag is set and before the
            // talk-with-father flag is set. It only adds the cave background below.
            bool bSeeTheDragon = Program.game.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._MainStory_PostSeasonChange_ReturnToSantaFae) && !Program.game.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._MainStory_PostSeasonChange_TalkWithFather);
            
            // Default dialogue set, which the festival replaces.
            levelBP.sDialogueFiles = "HQ";
            if (bFestival)
            {
                levelBP.sDialogueFiles = "EvergrindCity_Festival";
            }
            levelBP.enRegion = SoG.Level.WorldRegion.EvergrindHQ;
            levelBP.sMenuBackground = "bg04b_HQ";
            levelBP.sDefaultMusic = "HQ";
            // Music priority: the festival's "Stop" wins, and the tower-appeared flag, read from
            // CAS.Flags rather than the session flag set, is checked only when there is no
            // festival. If both hold, the result is "Stop".
            if (bFestival)
            {
                levelBP.sDefaultMusic = "Stop";
            }
            else if(CAS.Flags.Contains(FlagCodex.FlagID._MainStory_EndGame_TowerAppeared))
            {
                levelBP.sDefaultMusic = "HQ_LastDefense";
            }

            // Each sprite is drawn at its room's offset. The masterroom variant is chosen by
            // bFestival, and the cave sprite at (3000, 1000) is present only while bSeeTheDragon
            // holds.
            levelBP.lxBackgroundSprites = new List<SoG.LevelBlueprint.BackgroundSpriteBP>();
            levelBP.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone010_CollectorsHQ/insidehq", new Vector2(0, 0)));
            levelBP.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone010_CollectorsHQ/Lab/bkg_basic", new Vector2(3000, 0)));
            if (bSeeTheDragon)
            {
                levelBP.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone010_CollectorsHQ/DragonCutscene/cavebkg", new Vector2(3000, 1000)));
            }
            levelBP.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone010_CollectorsHQ/conferenceroom", new Vector2(6000, 0)));
            levelBP.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP(bFestival ? "Bkg/Zone010_CollectorsHQ/masterroom_messy" : "Bkg/Zone010_CollectorsHQ/masterroom", new Vector2(10000, 0)));
            levelBP.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone010_CollectorsHQ/maracasroom", new Vector2(12000, 0)));

            // The waypoint file is keyed by path and placed at the origin, matching the main hall
            // sprite and collider offset.
            levelBP.dsv2ElmevoWaypointFiles["Bkg/Zone010_CollectorsHQ/insidehq.wpt"] = Vector2.Zero;

            levelBP.lxInvisibleWalls = lxInvisibleWalls;

            // Covers only the main hall (772 by 625). The other rooms get no bounds here, only the
            // partitions below.
            levelBP.recLevelBounds = new Rectangle(0, 0, 772, 625);

            // One partition per region of the plane, each rectangle starting at the offset used
            // for that region.
            levelBP.lxLevelPartitions.Add(new Level.LevelPartition(levelBP.recLevelBounds, false, Level.LevelPartition.ReverbSetting.Normal)); // Main Hall
            levelBP.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(3000, 0, 640, 360), false, Level.LevelPartition.ReverbSetting.Normal)); // Lab
            levelBP.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(4000, 0, 1027, 360), false, Level.LevelPartition.ReverbSetting.Normal));
            levelBP.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(5940, 0, 815, 360), false, Level.LevelPartition.ReverbSetting.Normal)); // Conference room
            levelBP.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(10000, 0, 640, 517), false, Level.LevelPartition.ReverbSetting.Normal)); // Master Room
            levelBP.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(30000, 0, 640, 496), false, Level.LevelPartition.ReverbSetting.Normal));
            levelBP.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(12000, 0, 640, 360), false, Level.LevelPartition.ReverbSetting.Normal)); // Maracas room

            // The first rectangle is the 7-pixel strip along the bottom edge (y 618 to 625) of the
            // 625-high bounds; the second, 14 high, extends 7 pixels further up. Leads to
            // EvergrindCity_Main with index 2.
            levelBP.lxZoningFields.Add(new Level.ZoningField(new Rectangle(331, 618, 111, 7), new Rectangle(331, 611, 111, 14), Level.ZoneEnum.EvergrindCity_Main, 2)); // To map Start 2
            // Doors come in pairs: a trigger rectangle in one room and a target point in another.
            // The hall's trigger at x 701..710 sends to (3158, 234) in the lab. The lab's trigger
            // at x 3136..3145 sends back to (690, 184), which lies outside the hall trigger, and
            // (3158, 234) likewise lies outside the lab trigger.
            levelBP.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(701, 157, 9, 54), new Vector2(3000, 0) + new Vector2(158, 234), 1)); // To lab
            levelBP.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(3136, 210, 9, 53), new Vector2(690, 184), 1)); // To main hall
            // Same pairing for the maracas room: hall trigger at (495, 316) to (12320, 277), and
            // room trigger at x 12294..12346 back to (522, 329), below the hall trigger's 6-pixel
            // height.
            levelBP.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(495, 316, 54, 6), new Vector2(12000, 0) + new Vector2(320, 277), 1)); // to maracas room
            levelBP.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(12294, 284, 52, 7), new Vector2(522, 329), 1)); // to main hall
            // The west door at x 66 leads to (6603, 217) in the conference room. The return
            // trigger at x 6610..6618 lands at (84, 183), just right of the west door's x 66..75.
            levelBP.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(66, 157, 9, 54), new Vector2(6000, 0) + new Vector2(603, 217), 1)); // To conferenceroom
            levelBP.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(6610, 190, 8, 54), new Vector2(84, 183), 1)); // To main hall

            // The master room is reachable only once this flag is set. Both directions are added
            // together, so the room is never entered without a way back.
            if (CAS.Flags.Contains(FlagCodex.FlagID._MainStory_GhostShip_DalbedexDefeated))
            {
                levelBP.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(361, 123, 53, 7), new Vector2(10000, 0) + new Vector2(324, 440), 1)); // To master room
                levelBP.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(10258, 447, 125, 8), new Vector2(388, 136), 1)); // To main hall
            }

            // Spawn indices: 0 is near the hall's bottom exit, 1 to 3 fall inside the partition at
            // x 4000..5027, and 4 falls inside the lab partition at x 3000..3640.
            levelBP.av2SpawnPoint = new Vector2[6];
            levelBP.av2SpawnPoint[0] = new Vector2(380, 600);
            levelBP.av2SpawnPoint[1] = new Vector2(4777, 165);
            levelBP.av2SpawnPoint[2] = new Vector2(4583, 162);
            levelBP.av2SpawnPoint[3] = new Vector2(4494, 162);
            levelBP.av2SpawnPoint[4] = new Vector2(3472, 198);

            // Each collider file gets the same offset as its room's sprite, so the walls line up
            // with the art.
            LoadCollidersFromFile("Bkg/Zone010_CollectorsHQ/insidehq.col", lxInvisibleWalls, Vector2.Zero);
            LoadCollidersFromFile("Bkg/Zone010_CollectorsHQ/Lab/hq_lab_basic.col", lxInvisibleWalls, new Vector2(3000, 0));
            LoadCollidersFromFile("Bkg/Zone010_CollectorsHQ/hq_conference.col", lxInvisibleWalls, new Vector2(6000, 0));
            LoadCollidersFromFile("Bkg/Zone010_CollectorsHQ/hq_masterroom.col", lxInvisibleWalls, new Vector2(10000, 0));
            // During the festival, the messy add-on colliders are loaded on top of the base master
            // room colliders rather than replacing them.
            if(bFestival)
            {
                LoadCollidersFromFile("Bkg/Zone010_CollectorsHQ/hq_masterroom_messyadd.col", lxInvisibleWalls, new Vector2(10000, 0));
            }
            LoadCollidersFromFile("Bkg/Zone010_CollectorsHQ/hq_maracas.col", lxInvisibleWalls, new Vector2(12000, 0));

            
            // Rails around the hall. These use 16 for the fourth argument where the other objects
            // use 0.
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_HQ_RailTopLeft, new Vector2(175, 228), true, 16, 1));
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_HQ_RailBotLeft, new Vector2(105, 303), true, 16, 1));
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_HQ_RailTopRight, new Vector2(440, 228), true, 16, 1));
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_HQ_RailBotRight, new Vector2(597, 303), true, 16, 1));
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_HQ_RailMid, new Vector2(261, 379), true, 16, 1));


            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_HQ_CandleStand, new Vector2(291, 558), true, 0, 1));
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_HQ_CandleStand, new Vector2(475, 558), true, 0, 1));

            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_HQ_CandleStand, new Vector2(169, 135), true, 0, 1));
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_HQ_CandleStand, new Vector2(606, 135), true, 0, 1));

            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Misc_PottedPalmWhiteLeft, new Vector2(172, 471), true, 0, 1));
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Misc_PottedPalmWhiteRight, new Vector2(268, 471), true, 0, 1));
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Misc_PottedPalmWhiteLeft, new Vector2(506, 471), true, 0, 1));
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Misc_PottedPalmWhiteRight, new Vector2(602, 471), true, 0, 1));

            // Two height layers, 0 and 60. afCurrentHeightLayers gets a float copy {0f, 60f} only
            // here, after the collider files above were loaded while it was still null.
            int[] aiLayerDefaultHeight = new int[] { 0, 60 };
            levelBP.aiLayerDefaultHeight = aiLayerDefaultHeight;
            afCurrentHeightLayers = Array.ConvertAll(aiLayerDefaultHeight, x => (float)x);

            // Six entries, one per slot of av2SpawnPoint, all set to layer 1.
            levelBP.aiSpawnColliderLayer = new int[] { 1, 1, 1, 1, 1, 1 };


            // Hands over the object lists; nothing in this method adds to the dynamic list, so it
            // stays empty.
            levelBP.lxStaticLevelObjects = lxStaticLevelObjects;
            levelBP.lxDynamicLevelObjects = lxDynamicLevelObjects;
            return levelBP;
        }


        /// <summary>
        /// Arena zone: one background at the origin, one spawn point and one height layer. The
        /// walls combine the arena .col file with hand-placed rotated boxes.
        /// </summary>
        public static LevelBlueprint GetZone_EvergrindCity_Arena()
        {
            // afCurrentHeightLayers is never reassigned in this method, so every collider call
            // below runs with it null.
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;

            // Basic
            SoG.LevelBlueprint levelBP = new SoG.LevelBlueprint();
            List<SoG.LevelBlueprint.LevelObjectBlueprint> lxStaticLevelObjects = new List<SoG.LevelBlueprint.LevelObjectBlueprint>();
            List<SoG.LevelBlueprint.LevelObjectBlueprint> lxDynamicLevelObjects = new List<SoG.LevelBlueprint.LevelObjectBlueprint>();
            List<SoG.Collider> lxInvisibleWalls = new List<Collider>();
            // The wall list is shared through lxCurrentSC before any collider is created.
            lxCurrentSC = lxInvisibleWalls;

            levelBP.enZone = SoG.Level.ZoneEnum.EvergrindArena01;
            levelBP.sDialogueFiles = "EvergrindArena";
            levelBP.enRegion = SoG.Level.WorldRegion.EvergrindCity;
            levelBP.sMenuBackground = "bg04_evergrind";
            levelBP.sDefaultMusic = "ArenaBattle";

            levelBP.lxBackgroundSprites = new List<SoG.LevelBlueprint.BackgroundSpriteBP>();
            // Vector2.Zero plus (0, 0) is simply the origin.
            levelBP.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone006_Arena/arena", Vector2.Zero + new Vector2(0, 0)));

            levelBP.lxInvisibleWalls = lxInvisibleWalls;

            levelBP.recLevelBounds = new Rectangle(0, 0, 1017, 806);

            // One spawn point paired with one spawn collider layer.
            levelBP.av2SpawnPoint = new Vector2[] { new Vector2(515, 428) };
            levelBP.aiSpawnColliderLayer = new int[] { 1 };
            int[] aiLayerDefaultHeight = new int[] { 0 };
            levelBP.aiLayerDefaultHeight = aiLayerDefaultHeight;

            // Base walls from file at no offset, since the arena sprite sits at the origin.
            LoadCollidersFromFile("Bkg/Zone006_Arena/arena.col", lxInvisibleWalls, Vector2.Zero);

            // Extra boxes given as rectangle plus angle in degrees, converted to radians, each
            // with a mask built from layer list {1}. Together they surround the spawn point at
            // (515, 428), from the upper-left slope at 210 across to the right side near 900.
            AddAdvancedCollider(new BoxCollider(new Rectangle(210, 209, 266, 76), MathHelper.ToRadians(-23.0f)), Utility.CreateIntMask(new int[] { 1 }), false, true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(365, 189, 127, 56), MathHelper.ToRadians(+00.0f)), Utility.CreateIntMask(new int[] { 1 }), false, true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(540, 189, 127, 56), MathHelper.ToRadians(+00.0f)), Utility.CreateIntMask(new int[] { 1 }), false, true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(465, 171, 094, 59), MathHelper.ToRadians(+00.0f)), Utility.CreateIntMask(new int[] { 1 }), false, true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(210, 248, 064, 129), MathHelper.ToRadians(+44.0f)), Utility.CreateIntMask(new int[] { 1 }), false, true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(098, 363, 179, 070), MathHelper.ToRadians(-65.0f)), Utility.CreateIntMask(new int[] { 1 }), false, true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(114, 383, 100, 195), MathHelper.ToRadians(+00.0f)), Utility.CreateIntMask(new int[] { 1 }), false, true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(194, 525, 067, 191), MathHelper.ToRadians(-38.0f)), Utility.CreateIntMask(new int[] { 1 }), false, true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(287, 537, 055, 273), MathHelper.ToRadians(-60.0f)), Utility.CreateIntMask(new int[] { 1 }), false, true);
            // Two unrotated boxes in this list (the one here and the one at x 818) sit between
            // angled ones. They use +00.0f, which leaves the rectangle axis-aligned.
            AddAdvancedCollider(new BoxCollider(new Rectangle(337, 680, 355, 084), MathHelper.ToRadians(+00.0f)), Utility.CreateIntMask(new int[] { 1 }), false, true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(561, 634, 354, 084), MathHelper.ToRadians(-25.0f)), Utility.CreateIntMask(new int[] { 1 }), false, true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(788, 458, 091, 256), MathHelper.ToRadians(+36.0f)), Utility.CreateIntMask(new int[] { 1 }), false, true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(818, 317, 082, 237), MathHelper.ToRadians(+00.0f)), Utility.CreateIntMask(new int[] { 1 }), false, true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(777, 228, 076, 229), MathHelper.ToRadians(-29.0f)), Utility.CreateIntMask(new int[] { 1 }), false, true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(506, 211, 421, 085), MathHelper.ToRadians(+22.0f)), Utility.CreateIntMask(new int[] { 1 }), false, true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(721, 263, 148, 082), MathHelper.ToRadians(+45.0f)), Utility.CreateIntMask(new int[] { 1 }), false, true);

            // A bottom wall object at y 755, inside the 806-high bounds.
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Unique_EvergrindCityArena_BottomWall, new Vector2(501, 755), true, 0, 1));

            levelBP.lxStaticLevelObjects = lxStaticLevelObjects;
            levelBP.lxDynamicLevelObjects = lxDynamicLevelObjects;
            return levelBP;
        }



        /// <summary>
        /// Arena waiting room: a 640 by 360 space with the room art offset to (129, 44), one exit
        /// back to reception and two weapon stands.
        /// </summary>
        public static LevelBlueprint GetZone_EvergrindCityArenaWaitingRoom()
        {
            // Reset of the shared statics, as in the other zones.
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;

            
            SoG.LevelBlueprint levelBP = new SoG.LevelBlueprint();
            List<SoG.LevelBlueprint.LevelObjectBlueprint> lxStaticLevelObjects = new List<SoG.LevelBlueprint.LevelObjectBlueprint>();
            List<SoG.LevelBlueprint.LevelObjectBlueprint> lxDynamicLevelObjects = new List<SoG.LevelBlueprint.LevelObjectBlueprint>();
            List<SoG.Collider> lxInvisibleWalls = new List<Collider>();
            // The wall list is shared before the collider file is loaded into it.
            lxCurrentSC = lxInvisibleWalls;

            levelBP.enZone = SoG.Level.ZoneEnum.EvergrindArenaWaitingRoom;
            levelBP.sDialogueFiles = "EvergrindArena";
            levelBP.enRegion = SoG.Level.WorldRegion.EvergrindCity;
            levelBP.sMenuBackground = "bg04_evergrind";
            levelBP.sDefaultMusic = "ArenaBattle";

            levelBP.lxBackgroundSprites = new List<SoG.LevelBlueprint.BackgroundSpriteBP>();
            // The offset (129, 44) is repeated for the collider file and the objects below;
            // changing it in one place only would misalign them.
            levelBP.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone006_Arena/waitingroom", new Vector2(129, 044)));

            levelBP.lxInvisibleWalls = lxInvisibleWalls;

            levelBP.recLevelBounds = new Rectangle(0, 0, 640, 360);

            // The trigger is the 7-wide strip at x 140..147 and leads to reception with index 1.
            // Reception's spawn point 1, at (505, 198), lies just left of reception's matching
            // door strip at x 518.
            levelBP.lxZoningFields.Add(new Level.ZoningField(new Rectangle(140, 177, 7, 50), new Rectangle(140, 177, 14, 50), Level.ZoneEnum.EvergrindArenaReception, 1)); // To receptionROom

            // Spawn 1 at (157, 206) lies just right of this room's exit strip at x 140..147.
            levelBP.av2SpawnPoint = new Vector2[] { new Vector2(309, 130), new Vector2(157, 206) };

            // Three layers, all at height 0; afCurrentHeightLayers becomes {0f, 0f, 0f} before the
            // collider file loads.
            int[] aiLayerDefaultHeight = new int[] { 0, 0, 0 };
            levelBP.aiLayerDefaultHeight = aiLayerDefaultHeight;
            afCurrentHeightLayers = Array.ConvertAll(aiLayerDefaultHeight, x => (float)x);

            levelBP.aiSpawnColliderLayer = new int[] { 1, 1, 0 };

            // Loaded after afCurrentHeightLayers is set, unlike the HQ main hall where the files
            // load first.
            LoadCollidersFromFile("Bkg/Zone006_Arena/waitingroom.col", lxInvisibleWalls, new Vector2(129, 044));

            // Positions are written as room offset plus local point, for example (129, 44) + (298,
            // 140) = (427, 184).
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Arena_WeaponStand1H_Nallad, new Vector2(129, 044) + new Vector2(298, 140), true, 0, 1));
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Arena_WeaponStand2H, new Vector2(129, 044) + new Vector2(298, 203), true, 0, 1));
            


            levelBP.lxStaticLevelObjects = lxStaticLevelObjects;
            levelBP.lxDynamicLevelObjects = lxDynamicLevelObjects;
            return levelBP;
        }


        /// <summary>
        /// Arena reception: room art at (111, 45) within 640 by 360 bounds. It has exits to the
        /// city and to the waiting room, and decorative statues and palms.
        /// </summary>
        public static LevelBlueprint GetZone_EvergrindCityArenaReception()
        {
            // Reset of the shared statics, as in the other zones.
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;

            
            SoG.LevelBlueprint levelBP = new SoG.LevelBlueprint();
            List<SoG.LevelBlueprint.LevelObjectBlueprint> lxStaticLevelObjects = new List<SoG.LevelBlueprint.LevelObjectBlueprint>();
            List<SoG.LevelBlueprint.LevelObjectBlueprint> lxDynamicLevelObjects = new List<SoG.LevelBlueprint.LevelObjectBlueprint>();
            List<SoG.Collider> lxInvisibleWalls = new List<Collider>();
            // The wall list is shared before the collider file is loaded into it.
            lxCurrentSC = lxInvisibleWalls;

            levelBP.enZone = SoG.Level.ZoneEnum.EvergrindArenaReception;
            levelBP.sDialogueFiles = "EvergrindArena";
            levelBP.enRegion = SoG.Level.WorldRegion.EvergrindCity;
            levelBP.sMenuBackground = "bg04_evergrind";
            levelBP.sDefaultMusic = "ArenaBattle";

            levelBP.lxBackgroundSprites = new List<SoG.LevelBlueprint.BackgroundSpriteBP>();
            // The same (111, 45) offset is reused for the collider file. The statues and palms
            // below use absolute coordinates instead.
            levelBP.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone006_Arena/reception", new Vector2(111, 45)));

            levelBP.lxInvisibleWalls = lxInvisibleWalls;

            levelBP.recLevelBounds = new Rectangle(0, 0, 640, 360);

            // The city exit's first rectangle is a 12-high strip at y 286; the second starts 7
            // higher and is 20 high. Both lead to EvergrindCity_Main with index 1.
            levelBP.lxZoningFields.Add(new Level.ZoningField(new Rectangle(277, 286, 72, 12), new Rectangle(277, 279, 72, 20), Level.ZoneEnum.EvergrindCity_Main, 1)); // To map
            // The trigger is the strip at x 518..525. The second rectangle extends 7 pixels left,
            // to x 511, and leads to the waiting room with index 1. The waiting room's spawn 1
            // lies beside its own door.
            levelBP.lxZoningFields.Add(new Level.ZoningField(new Rectangle(518, 178, 7, 50), new Rectangle(511, 178, 14, 50), Level.ZoneEnum.EvergrindArenaWaitingRoom, 1)); // To waitingROom

            // Spawn 0 is just above the city exit at y 286, spawn 1 is beside the waiting room
            // door, and spawn 2 is near the room's center.
            levelBP.av2SpawnPoint = new Vector2[] { new Vector2(312, 268), new Vector2(505, 198), new Vector2(311, 182) };

            // A single height layer at 0, copied to afCurrentHeightLayers as {0f} before the
            // collider file loads.
            int[] aiLayerDefaultHeight = new int[] { 0 };
            levelBP.aiLayerDefaultHeight = aiLayerDefaultHeight;
            afCurrentHeightLayers = Array.ConvertAll(aiLayerDefaultHeight, x => (float)x);

            // Three entries to match the three spawn points, all layer 1.
            levelBP.aiSpawnColliderLayer = new int[] { 1, 1, 1 };

            LoadCollidersFromFile("Bkg/Zone006_Arena/reception.col", lxInvisibleWalls, new Vector2(111, 45));

            // Statues in mirrored pairs: the right-facing ones at x 171..172 on the left side, the
            // left-facing ones at x 478..479 on the right side, with two rows at y 171 and 235.
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Misc_StatueRight, new Vector2(172, 171), true, 0, 1));
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Misc_StatueRight, new Vector2(171, 235), true, 0, 1));
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Misc_StatueLeft, new Vector2(478, 171), true, 0, 1));
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Misc_StatueLeft, new Vector2(479, 235), true, 0, 1));
            // The palms flank the city exit, at x 253 and 369 around the exit's x 277..349.
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Misc_PottedPalmRight, new Vector2(253, 263), true, 0, 1));
            lxStaticLevelObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._City_Misc_PottedPalmLeft, new Vector2(369, 263), true, 0, 1));



            // The dynamic list is attached empty, as in the other zones.
            levelBP.lxStaticLevelObjects = lxStaticLevelObjects;
            levelBP.lxDynamicLevelObjects = lxDynamicLevelObjects;
            return levelBP;
        }
    }
}
