/*
 * Builds level blueprints for a ghost-ship version of Startington: one large outdoor map and four
 * small interiors (a cave and three houses) that each have a single exit back to it. Each builder
 * clears the loader's shared static state (height layers, collider offset, current collider list)
 * and creates a fresh blueprint. It then fills in music, names, bounds, partitions, zoning and
 * phasing fields, spawn points, layer heights and colliders read from .col files into a list that
 * is also the blueprint's invisible walls. Story flags choose the music and, outside, the map
 * height, one door's destination and which painted overlays load. The outdoor map also places
 * indoor rooms far to the right of its playable area, each with its own partition, and links them
 * with phasing fields.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace LevelLoading
{
    public partial class Loader
    {
        /// <summary>
        /// Outside map. It counts how many of the three Spookington story flags are set, and that
        /// count picks the music, the map height, where the boy-room door leads and the top
        /// overlay. The sword and shield flags on their own pick two other overlays. A new
        /// blueprint is returned on each call.
        /// </summary>
        public static SoG.LevelBlueprint GetZone_GhostShip_FXStartingtonOutside()
        {
            // Static loader state is cleared first, so height layers or an offset left by the
            // previously built zone never carry into this one.
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;
            SoG.LevelBlueprint bp = new SoG.LevelBlueprint();
            List<SoG.LevelBlueprint.LevelObjectBlueprint> lxStatics = new List<SoG.LevelBlueprint.LevelObjectBlueprint>();
            List<SoG.LevelBlueprint.LevelObjectBlueprint> lxDynamics = new List<SoG.LevelBlueprint.LevelObjectBlueprint>();
            List<SoG.Collider> lxSC = new List<SoG.Collider>();
            // lxCurrentSC is pointed at this zone's collider list. lxSC is the same object later
            // assigned to bp.lxInvisibleWalls, so every collider loaded below ends up as an
            // invisible wall of this level.
            lxCurrentSC = lxSC;
            
            //Music
            int iVictoryCount = 0;
            // Each set flag adds one, so iVictoryCount ranges from 0 to 3; for example, card and
            // sword without shield gives 2.
            if (SoG.CAS.Flags.Contains(SoG.FlagCodex.FlagID._MainStory_GhostShip_SpookingtonGotCard)) { iVictoryCount++; }
            if (SoG.CAS.Flags.Contains(SoG.FlagCodex.FlagID._MainStory_GhostShip_SpookingtonGotShield)) { iVictoryCount++; }
            if (SoG.CAS.Flags.Contains(SoG.FlagCodex.FlagID._MainStory_GhostShip_SpookingtonGotSword)) { iVictoryCount++; }
            // With 0 victories the choice depends on a session string flag; 1 gives
            // StartingtonGhost2; 2 or 3 give StartingtonGhostVar.
            if (iVictoryCount == 0)
            {
                // HashSet.Add returns true only when the string was not yet present. The first
                // build in a session with 0 victories inserts it and gets "Stop"; every later
                // build finds it present and gets StartingtonGhost1. The Add runs even when the
                // piano check below then replaces the music.
                if (!SoG.Program.game.xGameSessionData.hsActiveStringFlags.Add(")8558#"))
                    bp.sDefaultMusic = "StartingtonGhost1";
                else
                    bp.sDefaultMusic = "Stop"; //don't change


            }
            else if (iVictoryCount == 1)
                bp.sDefaultMusic = "StartingtonGhost2";
            else
                bp.sDefaultMusic = "StartingtonGhostVar";
            // This check comes last, so the piano track overrides every choice above, whatever the
            // victory count.
            if (SoG.Program.game.xGameSessionData.hsActiveStringFlags.Contains("gopia_no+"))
                bp.sDefaultMusic = "GhostShipPiano";


            bp.sDialogueFiles = "GhostShip";
            bp.sZoneName = "Bkg/StartVillage/zonetitle_startington";
            bp.sZoneNameTranslationHandle = "zt_sgt";
            bp.enRegion = SoG.Level.WorldRegion.GhostShip;
            bp.sMenuBackground = "bg01_mountainvillage";
            bp.enZone = SoG.Level.ZoneEnum.GhostShip_FXStartingtonOutside;
            bp.lxBackgroundSprites = new List<SoG.LevelBlueprint.BackgroundSpriteBP>();

            // Below 3 victories the map is 1450 by 800 with four parallax layers. Each layer gets
            // a position and a second vector that differs per layer (0.2, 0.5, 0.8).
            if (iVictoryCount < 3)
            {
                bp.recLevelBounds = new Rectangle(0, 0, 1450, 800);
                bp.lxBackgroundSprites.Add(new SoG.LevelBlueprint.BackgroundSpriteBP("Bkg/StartVillage/Paralaxie", new Vector2(0f, 0f), new Vector2(0.2f, 0.2f)));
                bp.lxBackgroundSprites.Add(new SoG.LevelBlueprint.BackgroundSpriteBP("Bkg/StartVillage/Paral05", new Vector2(33, 159), new Vector2(0.5f, 0.5f)));
                bp.lxBackgroundSprites.Add(new SoG.LevelBlueprint.BackgroundSpriteBP("Bkg/StartVillage/Paral08", new Vector2(1100, 305), new Vector2(0.8f, 0.8f)));
                bp.lxBackgroundSprites.Add(new SoG.LevelBlueprint.BackgroundSpriteBP("Bkg/StartVillage/paralparal-oxy", new Vector2(621f, 63f), new Vector2(0.8f, 0.8f)));
            }
            else
                bp.recLevelBounds = new Rectangle(0, 0, 1450, 950); //big height, so we can fly off in the sky

            // Added in both branches, after any parallax layers, so it always follows them in the
            // sprite list.
            bp.lxBackgroundSprites.Add(new SoG.LevelBlueprint.BackgroundSpriteBP("Bkg/Zone018_GhostShip/ZoneX/Fint/mainbkg", new Vector2(314, 194)));

            // Indoor rooms sit at x 13840, 15120, 34000 and 35000, far right of the 1450-wide
            // outdoor bounds, each with a matching 640 by 360 partition below. The base01 rooms
            // (13840, 35000) get PlayerHomeBase colliders and the base02 rooms (15120, 34000) get
            // Boyroom colliders.
            bp.lxBackgroundSprites.Add(new SoG.LevelBlueprint.BackgroundSpriteBP("Bkg/StartVillage/Hus03/base01", new Vector2(13840, 0)));
            bp.lxBackgroundSprites.Add(new SoG.LevelBlueprint.BackgroundSpriteBP("Bkg/StartVillage/Hus03/base02", new Vector2(15120, 0)));
            bp.lxBackgroundSprites.Add(new SoG.LevelBlueprint.BackgroundSpriteBP("Bkg/StartVillage/Hus03/base02", new Vector2(34000, 0)));
            bp.lxBackgroundSprites.Add(new SoG.LevelBlueprint.BackgroundSpriteBP("Bkg/StartVillage/Hus03/base01", new Vector2(35000, 0)));


            // The first partition covers the whole outdoor bounds, including the extra 150 height
            // when all three flags are set, and is the only one passed false. Each indoor room
            // gets its own partition passed true; the 13840 room starts at y -20 rather than 0.
            bp.lxLevelPartitions.Add(new SoG.Level.LevelPartition(bp.recLevelBounds, false, SoG.Level.LevelPartition.ReverbSetting.Normal));
            bp.lxLevelPartitions.Add(new SoG.Level.LevelPartition(new Rectangle(13840 , -20, 640, 360), true, SoG.Level.LevelPartition.ReverbSetting.Normal));
            bp.lxLevelPartitions.Add(new SoG.Level.LevelPartition(new Rectangle(15120, 0, 640, 360), true, SoG.Level.LevelPartition.ReverbSetting.Normal));
            bp.lxLevelPartitions.Add(new SoG.Level.LevelPartition(new Rectangle(34000, 0, 640, 360), true, SoG.Level.LevelPartition.ReverbSetting.Normal));
            bp.lxLevelPartitions.Add(new SoG.Level.LevelPartition(new Rectangle(35000, 0, 640, 360), true, SoG.Level.LevelPartition.ReverbSetting.Normal));
            // Assigned before any collider is loaded; because it is the same list object,
            // colliders added afterwards still appear here.
            bp.lxInvisibleWalls = lxSC;



            // Doors from outside into the three houses. The final 0 matches index 0 of each
            // house's spawn array, its entry point; the houses' exits pass 1, 2 and 3, matching
            // the outside spawns commented top left, bot left and bot right.
            bp.lxZoningFields.Add(new SoG.Level.ZoningField(new Rectangle(412, 353, 25, 7), SoG.Level.ZoneEnum.GhostShip_FXTopLeftHouse, 0));
            bp.lxZoningFields.Add(new SoG.Level.ZoningField(new Rectangle(541, 546, 27, 6), SoG.Level.ZoneEnum.GhostShip_FXBotLeftHouse, 0));
            bp.lxZoningFields.Add(new SoG.Level.ZoningField(new Rectangle(894, 554, 7, 26), SoG.Level.ZoneEnum.GhostShip_FXBotRightHouse, 0));

            // A phasing field pairs a trigger rectangle with a target written as room origin plus
            // local offset. This one, inside the 13840 room, sends to (15400, 270) in the 15120
            // room.
            bp.lxPhasingFields.Add(new SoG.Level.PhasingField(new Rectangle(14164, 69, 28, 8), new Vector2(15120f, 0f) + new Vector2(280, 270), 1));//player home
            // Exit from the 13840 room back outside to (725, 305), next to the outdoor door
            // rectangle at (712, 287).
            bp.lxPhasingFields.Add(new SoG.Level.PhasingField(new Rectangle(14145, 308, 46, 9), new Vector2(725, 305) , 1));
            // From the 15120 room back into the 13840 room at (14178, 86).
            bp.lxPhasingFields.Add(new SoG.Level.PhasingField(new Rectangle(15376, 280, 47, 9), new Vector2(13840f, 0f) + new Vector2(338, 86), 1));

            // The 13840 room's first field shifted by 21160 to the 35000 room (14164 becomes
            // 35324); it leads to the 34000 room at (34280, 270).
            bp.lxPhasingFields.Add(new SoG.Level.PhasingField(new Rectangle(35324, 69, 28, 8), new Vector2(34000f, 0f) + new Vector2(280, 270), 1));//player home
            // The outdoor door at (712, 287) lands in the 13840 room at (14169, 300) below 3
            // victories, otherwise in the 35000 room at (35329, 300). Both rooms load the same
            // PlayerHomeBase colliders.
            if (iVictoryCount < 3)
                bp.lxPhasingFields.Add(new SoG.Level.PhasingField(new Rectangle(712, 287, 28, 11), new Vector2(13840f, 0f) + new Vector2(329, 300), 1));//boy room
            else
                bp.lxPhasingFields.Add(new SoG.Level.PhasingField(new Rectangle(712, 287, 28, 11), new Vector2(35000f, 0f) + new Vector2(329, 300), 1));//boy room
            
            // paking spare rooms
            for (int i = 0; i < 7; i++)
            {
                // Seven more base01 rooms start at x 20000 and step by 640, so i from 0 to 6 gives
                // origins 20000 to 23840, placed edge to edge.
                bp.lxBackgroundSprites.Add(new SoG.LevelBlueprint.BackgroundSpriteBP("Bkg/StartVillage/Hus03/base01", new Vector2(20000 + i *640, 0)));

                // Each packed room gets its own partition, starting at y -20 like the 13840 room.
                bp.lxLevelPartitions.Add(new SoG.Level.LevelPartition(new Rectangle(20000 + i * 640  , -20, 640, 360), true, SoG.Level.LevelPartition.ReverbSetting.Normal));
                // The lower exit of each packed room leads back into the same room at local (338,
                // 86). For i = 2 the trigger starts at x 21585 and the target is (21618, 86).
                bp.lxPhasingFields.Add(new SoG.Level.PhasingField(new Rectangle(20000 + i * 640+305, 308, 46, 9), new Vector2(20000 + i * 640,0) + new Vector2(338, 86), 1));
                // The upper exit chains forward: room i leads to room i+1 at local (329, 300), so
                // i = 0 goes to (20969, 300). Room 6 (origin 23840) instead leads to the 34000
                // room at (34280, 270), the same target as the field at 35324.
                if (i < 6)
                    bp.lxPhasingFields.Add(new SoG.Level.PhasingField(new Rectangle(20000 + i * 640 + 324, 69, 28, 8), new Vector2(20000 + (i+1) * 640, 0) + new Vector2(329, 300), 1));
                else
                    bp.lxPhasingFields.Add(new SoG.Level.PhasingField(new Rectangle(20000 + i * 640 + 324, 69, 28, 8), new Vector2(34000f, 0f) + new Vector2(280, 270), 1));
                // Each packed room loads a copy of the PlayerHomeBase colliders shifted by its own
                // origin into the shared lxSC.
                LoadCollidersFromFile("Bkg/Zone018_GhostShip/ZoneX/FloorX_PlayerHomeBase.col", lxSC, new Vector2(20000 + i * 640, 0), 0);
            }

            //spawns
            bp.av2SpawnPoint = new Vector2[6];
            // Index 0 lies inside the 15120 room at (15400, 260), ten units above that room's
            // phasing target. Indexes 1 to 3 sit beside the three house doors and are the ones the
            // house exits select.
            bp.av2SpawnPoint[0] = new Vector2(15120, 0) + new Vector2(280, 260);//player home
            bp.av2SpawnPoint[1] = new Vector2(425, 364);              //zoning top left
            bp.av2SpawnPoint[2] = new Vector2(555, 557);              //zoning bot left
            bp.av2SpawnPoint[3] = new Vector2(890, 565);              //zoning bot right
            // (14178, 92), six units below the target of the phasing field from the 15120 room.
            bp.av2SpawnPoint[4] = new Vector2(13840, 0) + new Vector2(338, 92);    //boy room
            bp.av2SpawnPoint[5] = new Vector2(720, 546);    // painter office


            // One collider layer per spawn point, all set to 1; aiLayerDefaultHeight below gives
            // layer 1 a default height of 40 outdoors.
            bp.aiSpawnColliderLayer = new int[6];
            bp.aiSpawnColliderLayer[0] = 1;
            bp.aiSpawnColliderLayer[1] = 1;
            bp.aiSpawnColliderLayer[2] = 1;
            bp.aiSpawnColliderLayer[3] = 1;
            bp.aiSpawnColliderLayer[4] = 1;
            bp.aiSpawnColliderLayer[5] = 1;

            //heights
            bp.aiLayerDefaultHeight = new int[2]{0,40};
            // The int heights are copied one by one into a new float array because
            // afCurrentHeightLayers is float[]; the blueprint keeps its own int array.
            float[] adummy = new float[bp.aiLayerDefaultHeight.Length];
            for (int i = 0;i<bp.aiLayerDefaultHeight.Length; i++)
		            adummy[i] = bp.aiLayerDefaultHeight[i];
            // The static height layers are assigned before the main collider file and the four
            // room files below are loaded.
            afCurrentHeightLayers =  adummy;

            //Collision Data
            v2CurrentColliderOffset = Vector2.Zero;
            // The main outdoor collision loads with no offset. Each room file after it is shifted
            // by its room origin so it lines up with the matching sprite and partition.
            LoadCollidersFromFile("Bkg/Zone018_GhostShip/ZoneX/Psykosington.col", lxSC, Vector2.Zero, 0);


            //== FX House Zoning mask. 
            LoadCollidersFromFile("Bkg/Zone018_GhostShip/ZoneX/FloorX_PlayerHomeBase.col", lxSC, new Vector2(13840, 0), 0);
            // The 35000 room reuses the file of the 13840 room, so both get the same collision
            // layout.
            LoadCollidersFromFile("Bkg/Zone018_GhostShip/ZoneX/FloorX_PlayerHomeBase.col", lxSC, new Vector2(35000, 0), 0);
            LoadCollidersFromFile("Bkg/Zone018_GhostShip/ZoneX/FloorX_Boyroom.col", lxSC, new Vector2(34000, 0), 0);
            // The Boyroom file for the 15120 room; with the 34000 load, all four hand-placed rooms
            // now have colliders.
            LoadCollidersFromFile("Bkg/Zone018_GhostShip/ZoneX/FloorX_Boyroom.col", lxSC, new Vector2(15120, 0), 0);

            // ris or nice?
            if (!SoG.CAS.Flags.Contains(SoG.FlagCodex.FlagID._MainStory_GhostShip_SpookingtonGotSword))
                bp.dsv2ElmevoSpriteFiles["Bkg/Zone018_GhostShip/ZoneX/Psykosington_botleft_nice.gsf"] = Vector2.Zero;
            else
                bp.dsv2ElmevoSpriteFiles["Bkg/Zone018_GhostShip/ZoneX/Psykosington_botleft_ris.gsf"] = Vector2.Zero;
            // Each overlay chooses its nice or ris file by one condition: bottom-left by the sword
            // flag, right by the shield flag, top by all three victories. Keys are file paths, so
            // each file appears once, with a Zero offset.
            if (!SoG.CAS.Flags.Contains(SoG.FlagCodex.FlagID._MainStory_GhostShip_SpookingtonGotShield))
                bp.dsv2ElmevoSpriteFiles["Bkg/Zone018_GhostShip/ZoneX/Psykosington_right_nice.gsf"] = Vector2.Zero;
            else
                bp.dsv2ElmevoSpriteFiles["Bkg/Zone018_GhostShip/ZoneX/Psykosington_right_ris.gsf"] = Vector2.Zero;
            // The top overlay switches only at three victories, the same condition that makes the
            // bounds taller and sends the boy-room door to the 35000 room.
            if (iVictoryCount < 3)
                bp.dsv2ElmevoSpriteFiles["Bkg/Zone018_GhostShip/ZoneX/Psykosington_top_nice.gsf"] = Vector2.Zero;
            else
                bp.dsv2ElmevoSpriteFiles["Bkg/Zone018_GhostShip/ZoneX/Psykosington_top_ris.gsf"] = Vector2.Zero;

            // Both object lists were created empty at the start, and nothing is added to them
            // before they are attached here.
            bp.lxStaticLevelObjects = lxStatics;
            bp.lxDynamicLevelObjects = lxDynamics;

            //Clean up
            v2CurrentColliderOffset = Vector2.Zero;

	        // When this returns, afCurrentHeightLayers and lxCurrentSC still refer to this zone's
	        // arrays; only the collider offset was zeroed.
	        return bp;

        }
        /// <summary>
        /// Cave interior: fixed GhostShip music with no flag checks, one 640 by 360 room and a
        /// single exit outside. Unlike the houses it sets no zone name or translation handle.
        /// </summary>
        public static SoG.LevelBlueprint GetZone_GhostShip_FXCave()
        {
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;
            SoG.LevelBlueprint bp = new SoG.LevelBlueprint();
            List<SoG.LevelBlueprint.LevelObjectBlueprint> lxStatics = new List<SoG.LevelBlueprint.LevelObjectBlueprint>();
            List<SoG.LevelBlueprint.LevelObjectBlueprint> lxDynamics = new List<SoG.LevelBlueprint.LevelObjectBlueprint>();
            List<SoG.Collider> lxSC = new List<SoG.Collider>();
            // Same shared-state reset and collider-list wiring as the outdoor builder, so the
            // loaded cave colliders become this blueprint's invisible walls.
            lxCurrentSC = lxSC;

            bp.enZone = SoG.Level.ZoneEnum.GhostShip_FXCave;


            bp.sDialogueFiles = "GhostShip";
            bp.enRegion = SoG.Level.WorldRegion.GhostShip;
            bp.sMenuBackground = "bg14_ghostshipA";
            bp.sDefaultMusic = "GhostShip";
            bp.lxBackgroundSprites = new List<SoG.LevelBlueprint.BackgroundSpriteBP>();
	        bp.lxBackgroundSprites.Add(new SoG.LevelBlueprint.BackgroundSpriteBP("Bkg/StartVillage/Storagecave/minigrottan_rasad", new Vector2(0, 0)));

            bp.lxInvisibleWalls = lxSC;
            // The bounds and the single partition are the same 640 by 360 rectangle at the origin.
            bp.recLevelBounds = new Rectangle(0,0, 640, 360);
            bp.lxLevelPartitions.Add(new SoG.Level.LevelPartition(bp.recLevelBounds, true, SoG.Level.LevelPartition.ReverbSetting.Normal));

            // The exit passes 1, the same as the top-left house, so it lands at the outside spawn
            // (425, 364).
            bp.lxZoningFields.Add(new SoG.Level.ZoningField(new Rectangle(283, 352, 51, 8), SoG.Level.ZoneEnum.GhostShip_FXStartingtonOutside, 1));

            // Five slots, but only 0 and 1 are assigned; slots 2 to 4 keep the default
            // Vector2.Zero.
            bp.av2SpawnPoint = new Vector2[5];
            bp.av2SpawnPoint[0] = new Vector2(320, 334);

            // Index 1 at (319, 147) is the same in all four interiors.
            bp.av2SpawnPoint[1] = new Vector2(319, 147);

            LoadCollidersFromFile("Bkg/Zone018_GhostShip/FloorX_Cave.col", lxSC, Vector2.Zero, 0);

            // Layer 1 defaults to a height of 400 here, against 40 outdoors; it is copied into the
            // float static the same way.
            bp.aiLayerDefaultHeight = new int[2] { 0, 400 };
            float[] adummy = new float[bp.aiLayerDefaultHeight.Length];
            for (int i = 0; i < bp.aiLayerDefaultHeight.Length; i++)
                adummy[i] = bp.aiLayerDefaultHeight[i];
            afCurrentHeightLayers = adummy;

            //spawnpoints for the whole level(indeeeed)
            bp.aiSpawnColliderLayer = new int[6];
            // Six layer entries against five spawn points; every entry is 1.
            bp.aiSpawnColliderLayer[0] = 1;
            bp.aiSpawnColliderLayer[1] = 1;
            bp.aiSpawnColliderLayer[2] = 1;
            bp.aiSpawnColliderLayer[3] = 1;
            bp.aiSpawnColliderLayer[4] = 1;
            bp.aiSpawnColliderLayer[5] = 1;

            bp.lxStaticLevelObjects = lxStatics;
            bp.lxDynamicLevelObjects = lxDynamics;
	        return bp;
        }
        /// <summary>
        /// Top-left house: the same victory-count music as outside, but without the session
        /// string-flag step, so zero victories always gives StartingtonGhost1. The piano flag still
        /// overrides.
        /// </summary>
        public static SoG.LevelBlueprint GetZone_GhostShip_FXTopLeftHouse()
        {
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;
            SoG.LevelBlueprint bp = new SoG.LevelBlueprint();
            List<SoG.LevelBlueprint.LevelObjectBlueprint> lxStatics = new List<SoG.LevelBlueprint.LevelObjectBlueprint>();
            List<SoG.LevelBlueprint.LevelObjectBlueprint> lxDynamics = new List<SoG.LevelBlueprint.LevelObjectBlueprint>();
            List<SoG.Collider> lxSC = new List<SoG.Collider>();
            lxCurrentSC = lxSC;

            bp.enZone = SoG.Level.ZoneEnum.GhostShip_FXTopLeftHouse;

            //Music
            int iVictoryCount = 0;
            // The flags are counted again here, separately from the outdoor builder, so the music
            // reflects the flags at the time this house is built.
            if (SoG.CAS.Flags.Contains(SoG.FlagCodex.FlagID._MainStory_GhostShip_SpookingtonGotCard)) { iVictoryCount++; }
            if (SoG.CAS.Flags.Contains(SoG.FlagCodex.FlagID._MainStory_GhostShip_SpookingtonGotShield)) { iVictoryCount++; }
            if (SoG.CAS.Flags.Contains(SoG.FlagCodex.FlagID._MainStory_GhostShip_SpookingtonGotSword)) { iVictoryCount++; }
            if (iVictoryCount == 0)
                bp.sDefaultMusic = "StartingtonGhost1";
            else if (iVictoryCount == 1)
                bp.sDefaultMusic = "StartingtonGhost2";
            else
                bp.sDefaultMusic = "StartingtonGhostVar";
            if (SoG.Program.game.xGameSessionData.hsActiveStringFlags.Contains("gopia_no+"))
                bp.sDefaultMusic = "GhostShipPiano";

            bp.sDialogueFiles = "GhostShip";
            bp.sZoneName = "Bkg/StartVillage/zonetitle_startington";
            bp.sZoneNameTranslationHandle = "zt_sgt";
            bp.enRegion = SoG.Level.WorldRegion.GhostShip;
            bp.sMenuBackground = "bg14_ghostshipA";
            bp.lxBackgroundSprites = new List<SoG.LevelBlueprint.BackgroundSpriteBP>();
            bp.lxInvisibleWalls = lxSC;
            bp.recLevelBounds = new Rectangle(0, 0, 640, 360);
            bp.lxLevelPartitions.Add(new SoG.Level.LevelPartition(bp.recLevelBounds, true, SoG.Level.LevelPartition.ReverbSetting.Normal));

            // The exit passes 1, selecting the outside spawn (425, 364) next to this house's
            // outdoor door at (412, 353).
            bp.lxZoningFields.Add(new SoG.Level.ZoningField(new Rectangle(267, 309, 48, 9), SoG.Level.ZoneEnum.GhostShip_FXStartingtonOutside, 1));

            bp.av2SpawnPoint = new Vector2[5];
            // The entry point (292, 294) is 15 units above the exit rectangle's top edge at y 309.
            bp.av2SpawnPoint[0] = new Vector2(292, 294);

            bp.av2SpawnPoint[1] = new Vector2(319, 147);

            LoadCollidersFromFile("Bkg/Zone018_GhostShip/FloorX_TopLeft.col", lxSC, Vector2.Zero, 0);

            bp.aiLayerDefaultHeight = new int[2] { 0, 400 };
            float[] adummy = new float[bp.aiLayerDefaultHeight.Length];
            for (int i = 0; i < bp.aiLayerDefaultHeight.Length; i++)
                adummy[i] = bp.aiLayerDefaultHeight[i];
            afCurrentHeightLayers = adummy;

            //spawnpoints for the whole level(indeeeed)
            bp.aiSpawnColliderLayer = new int[6];
            bp.aiSpawnColliderLayer[0] = 1;
            bp.aiSpawnColliderLayer[1] = 1;
            bp.aiSpawnColliderLayer[2] = 1;
            bp.aiSpawnColliderLayer[3] = 1;
            bp.aiSpawnColliderLayer[4] = 1;
            bp.aiSpawnColliderLayer[5] = 1;

	        bp.lxStaticLevelObjects = lxStatics;
	        bp.lxDynamicLevelObjects = lxDynamics;
	        return bp;

        }
        /// <summary>
        /// Bottom-left house: the same music and layer setup as the top-left house. It differs only
        /// in its exit rectangle, spawn, collider file and exit argument 2.
        /// </summary>
        public static SoG.LevelBlueprint GetZone_GhostShip_FXBotLeftHouse()
        {
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;
            SoG.LevelBlueprint bp = new SoG.LevelBlueprint();
            List<SoG.LevelBlueprint.LevelObjectBlueprint> lxStatics = new List<SoG.LevelBlueprint.LevelObjectBlueprint>();
            List<SoG.LevelBlueprint.LevelObjectBlueprint> lxDynamics = new List<SoG.LevelBlueprint.LevelObjectBlueprint>();
            List<SoG.Collider> lxSC = new List<SoG.Collider>();
            lxCurrentSC = lxSC;

            bp.enZone = SoG.Level.ZoneEnum.GhostShip_FXBotLeftHouse;
            //Music
            int iVictoryCount = 0;
            if (SoG.CAS.Flags.Contains(SoG.FlagCodex.FlagID._MainStory_GhostShip_SpookingtonGotCard)) { iVictoryCount++; }
            if (SoG.CAS.Flags.Contains(SoG.FlagCodex.FlagID._MainStory_GhostShip_SpookingtonGotShield)) { iVictoryCount++; }
            if (SoG.CAS.Flags.Contains(SoG.FlagCodex.FlagID._MainStory_GhostShip_SpookingtonGotSword)) { iVictoryCount++; }
            if (iVictoryCount == 0)
                bp.sDefaultMusic = "StartingtonGhost1";
            else if (iVictoryCount == 1)
                bp.sDefaultMusic = "StartingtonGhost2";
            else
                bp.sDefaultMusic = "StartingtonGhostVar";
            if (SoG.Program.game.xGameSessionData.hsActiveStringFlags.Contains("gopia_no+"))
                bp.sDefaultMusic = "GhostShipPiano";


            bp.sDialogueFiles = "GhostShip";
            bp.sZoneName = "Bkg/StartVillage/zonetitle_startington";
            bp.sZoneNameTranslationHandle = "zt_sgt";
            bp.enRegion = SoG.Level.WorldRegion.GhostShip;
            bp.sMenuBackground = "bg14_ghostshipA";
            bp.lxBackgroundSprites = new List<SoG.LevelBlueprint.BackgroundSpriteBP>();
            bp.lxInvisibleWalls = lxSC;
            bp.recLevelBounds = new Rectangle(0, 0, 640, 360);
	        bp.lxLevelPartitions.Add(new SoG.Level.LevelPartition(bp.recLevelBounds, true, SoG.Level.LevelPartition.ReverbSetting.Normal));
            
            // Argument 2 selects the outside spawn (555, 557), beside that house's outdoor door at
            // (541, 546).
            bp.lxZoningFields.Add(new SoG.Level.ZoningField(new Rectangle(332, 294, 48, 7), SoG.Level.ZoneEnum.GhostShip_FXStartingtonOutside, 2));

            bp.av2SpawnPoint = new Vector2[5];
            // The spawn (355, 285) is 9 units above the exit's top edge at y 294.
            bp.av2SpawnPoint[0] = new Vector2(355, 285);

            bp.av2SpawnPoint[1] = new Vector2(319, 147);

            LoadCollidersFromFile("Bkg/Zone018_GhostShip/FloorX_BotLeft.col", lxSC, Vector2.Zero, 0);

            bp.aiLayerDefaultHeight = new int[2] { 0, 400 };
            float[] adummy = new float[bp.aiLayerDefaultHeight.Length];
            for (int i = 0; i < bp.aiLayerDefaultHeight.Length; i++)
                adummy[i] = bp.aiLayerDefaultHeight[i];
            afCurrentHeightLayers = adummy;

            //spawnpoints for the whole level(indeeeed)
            bp.aiSpawnColliderLayer = new int[6];
            bp.aiSpawnColliderLayer[0] = 1;
            bp.aiSpawnColliderLayer[1] = 1;
            bp.aiSpawnColliderLayer[2] = 1;
            bp.aiSpawnColliderLayer[3] = 1;
            bp.aiSpawnColliderLayer[4] = 1;
            bp.aiSpawnColliderLayer[5] = 1;

            bp.lxStaticLevelObjects = lxStatics;
            bp.lxDynamicLevelObjects = lxDynamics;
	        return bp;

        }
        /// <summary>
        /// Bottom-right house: the same pattern, with bounds offset to (-30, -26) and a tall,
        /// narrow exit.
        /// </summary>
        public static SoG.LevelBlueprint GetZone_GhostShip_FXBotRightHouse()
        {
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;
            SoG.LevelBlueprint bp = new SoG.LevelBlueprint();
            List<SoG.LevelBlueprint.LevelObjectBlueprint> lxStatics = new List<SoG.LevelBlueprint.LevelObjectBlueprint>();
            List<SoG.LevelBlueprint.LevelObjectBlueprint> lxDynamics = new List<SoG.LevelBlueprint.LevelObjectBlueprint>();
            List<SoG.Collider> lxSC = new List<SoG.Collider>();
            lxCurrentSC = lxSC;

            bp.enZone = SoG.Level.ZoneEnum.GhostShip_FXBotRightHouse;
            //Music
            int iVictoryCount = 0;
            if (SoG.CAS.Flags.Contains(SoG.FlagCodex.FlagID._MainStory_GhostShip_SpookingtonGotCard)) { iVictoryCount++; }
            if (SoG.CAS.Flags.Contains(SoG.FlagCodex.FlagID._MainStory_GhostShip_SpookingtonGotShield)) { iVictoryCount++; }
            if (SoG.CAS.Flags.Contains(SoG.FlagCodex.FlagID._MainStory_GhostShip_SpookingtonGotSword)) { iVictoryCount++; }
            if (iVictoryCount == 0)
                bp.sDefaultMusic = "StartingtonGhost1";
            else if (iVictoryCount == 1)
                bp.sDefaultMusic = "StartingtonGhost2";
            else
                bp.sDefaultMusic = "StartingtonGhostVar";
            if (SoG.Program.game.xGameSessionData.hsActiveStringFlags.Contains("gopia_no+"))
                bp.sDefaultMusic = "GhostShipPiano";

            bp.sDialogueFiles = "GhostShip";
            bp.sZoneName = "Bkg/StartVillage/zonetitle_startington";
            bp.sZoneNameTranslationHandle = "zt_sgt";
            bp.enRegion = SoG.Level.WorldRegion.GhostShip;
            bp.sMenuBackground = "bg14_ghostshipA";
            bp.lxBackgroundSprites = new List<SoG.LevelBlueprint.BackgroundSpriteBP>();
            bp.lxInvisibleWalls = lxSC;
            // The bounds start at (-30, -26), so the room spans x -30 to 610 and y -26 to 334; the
            // partition uses the same rectangle.
            bp.recLevelBounds = new Rectangle(-30, -26, 640, 360);
	        bp.lxLevelPartitions.Add(new SoG.Level.LevelPartition(bp.recLevelBounds, true, SoG.Level.LevelPartition.ReverbSetting.Normal));
            
            // A vertical 6 by 35 exit, like the vertical door outside at (894, 554, 7, 26);
            // argument 3 picks the outside spawn (890, 565).
            bp.lxZoningFields.Add(new SoG.Level.ZoningField(new Rectangle(143, 152, 6, 35), SoG.Level.ZoneEnum.GhostShip_FXStartingtonOutside, 3));
            bp.av2SpawnPoint = new Vector2[5];
            // The spawn (155, 170) lies six units right of the exit's right edge at x 149, within
            // its y range of 152 to 187.
            bp.av2SpawnPoint[0] = new Vector2(155, 170);

            bp.av2SpawnPoint[1] = new Vector2(319, 147);

            // The collider file for this house, loaded unshifted into the list that is this
            // blueprint's invisible walls.
            LoadCollidersFromFile("Bkg/Zone018_GhostShip/FloorX_BotRight.col", lxSC, Vector2.Zero, 0);

            bp.aiLayerDefaultHeight = new int[2] { 0, 400 };
            float[] adummy = new float[bp.aiLayerDefaultHeight.Length];
            for (int i = 0; i < bp.aiLayerDefaultHeight.Length; i++)
                adummy[i] = bp.aiLayerDefaultHeight[i];
            afCurrentHeightLayers = adummy;

            //spawnpoints for the whole level(indeeeed)
            bp.aiSpawnColliderLayer = new int[6];
            bp.aiSpawnColliderLayer[0] = 1;
            bp.aiSpawnColliderLayer[1] = 1;
            bp.aiSpawnColliderLayer[2] = 1;
            bp.aiSpawnColliderLayer[3] = 1;
            bp.aiSpawnColliderLayer[4] = 1;
            bp.aiSpawnColliderLayer[5] = 1;

	        bp.lxStaticLevelObjects = lxStatics;
	        bp.lxDynamicLevelObjects = lxDynamics;
	        // Like the other interiors, this returns with afCurrentHeightLayers and lxCurrentSC
	        // still set to this zone's data; the next builder's reset replaces them.
	        return bp;

        }
    }
}
