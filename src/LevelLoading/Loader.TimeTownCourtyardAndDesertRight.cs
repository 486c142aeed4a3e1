/*
 * Builds level blueprints for four linked Time Temple rooms and one desert zone. Each static
 * builder resets the loader's shared static state and creates a fresh blueprint and collider list.
 * It then fills in header data, partitions, zoning or phasing fields, spawn points, collider files
 * and sprite-file offsets, and returns the blueprint. Alternate versions of a room are stacked far
 * apart in world space, each with its own partition, background, collider file and sprite file at
 * the same offset. Zoning fields in the shrines, courtyard and mimic cave point at each other's
 * spawn indices, and game flags pick the mimic cave's music, background and blockade.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using XnaGame;
using SoG.Customscreens.HalloweenPortal;
using SubroutinesSpace;
using SoG;
using Lidgren.Network;
using SoG.Newspaper;
using XnaGame.ParticleEffects;
using System.Runtime;

namespace LevelLoading
{
    public partial class Loader
    {
        #region TimeTown

            //Time Temple Inner Courtyard Shrine 3
            #region GetZone_TimeTown_Map03_Shrine03
            public static LevelBlueprint GetZone_TimeTown_Map03_Shrine03()
            {
                afCurrentHeightLayers = null; //This call is mandatory if you don't specifically define the default layer heights
                // Shared static state of the loader: clearing it keeps a value left by the
                // previously built zone from carrying into this one.
                v2CurrentColliderOffset = Vector2.Zero;

                LevelBlueprint bp = new LevelBlueprint();
                // Both object lists stay empty in this builder and are only attached to the
                // blueprint at the very end, under Objects.
                List<LevelBlueprint.LevelObjectBlueprint> lxStaticObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
                List<LevelBlueprint.LevelObjectBlueprint> lxDynamicObjects = new List<LevelBlueprint.LevelObjectBlueprint>();

                List<Collider> lxStaticColliders = new List<Collider>();
                // lxCurrentSC and bp.lxInvisibleWalls (set below) both refer to this one list, so
                // colliders added through either reference end up in the returned blueprint.
                lxCurrentSC = lxStaticColliders;



                #region Header
                bp.enZone = Level.ZoneEnum.TimeTown_Map03_Shrine03;
                bp.sDialogueFiles = "TaiMingPart3";
                bp.enRegion = Level.WorldRegion.TimeTempleInner;   //for checking New/Revisited stuff.

                bp.sMenuBackground = "bg12_taiming_present";

                bp.sDefaultMusic = "";

                bp.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
                // One background at the origin, covering the same 640x360 area as recLevelBounds
                // below.
                bp.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone016_TimeTemple/Zone03_Shrine03_Present" ,
                    new Vector2(0f, 0f)) );

                bp.lxInvisibleWalls = lxStaticColliders;
                bp.recLevelBounds = new Rectangle(0, 0,
                    640, 360);

                // A single partition that reuses the level bounds rectangle, so the whole room
                // shares one music and reverb setting.
                bp.lxLevelPartitions.Add(
                    new Level.LevelPartition(bp.recLevelBounds,
                                              bLowMusicVolume: false,
                                              enReverbSetting: Level.LevelPartition.ReverbSetting.Normal));

                //Shrine3 entrance
                bp.lxZoningFields.Add(new Level.ZoningField(
                    new Rectangle(294, 345, 73, 6), Level.ZoneEnum.TimeTown_Map03_Shrine02, 1));

                // The last argument lines up with an index into the target zone's av2SpawnPoint: 0
                // leads to Shrine04's spawn 0 at (470,223), just left of Shrine04's own exit back
                // here at (480,202,6,36).
                bp.lxZoningFields.Add(new Level.ZoningField(
                    new Rectangle(56, 201, 7, 38), Level.ZoneEnum.TimeTown_Map03_Shrine04, 0));


                // Five slots are allocated but only indices 0 and 1 are set; the others keep the
                // default Vector2 value (0,0). Spawn 1 at (72,224) sits beside the Shrine04 exit
                // at (56,201,7,38), the index Shrine04 sends players to.
                bp.av2SpawnPoint = new Vector2[5];
                bp.av2SpawnPoint[0] = new Vector2(331f, 336f);
                bp.av2SpawnPoint[1] = new Vector2(72f, 224f);

                // The collider file is handed the same list that bp.lxInvisibleWalls refers to, at
                // zero offset. This load runs while afCurrentHeightLayers is still null, because
                // the layer heights are only assigned further down.
                LoadCollidersFromFile("Bkg/Zone016_TimeTemple/Zone03_Shrine03_Present.col",
                                      lxStaticColliders,
                                      Vector2.Zero,
                                      0);


                bp.aiLayerDefaultHeight =
                     new int[] { 0, 400 };
                // Two layers at heights 0 and 400; the float copy is published in the shared
                // static for anything that reads it after this builder returns.
                afCurrentHeightLayers = bp.aiLayerDefaultHeight.Select(i => (float)i).ToArray();


                // Six entries, every one 1.
                bp.aiSpawnColliderLayer = new int[] { 1, 1, 1, 1, 1, 1 };
                #endregion


                #region Objects, Dynamic Objects

                bp.lxStaticLevelObjects = lxStaticObjects;
                bp.lxDynamicLevelObjects = lxDynamicObjects;
                #endregion


                // The blueprint keeps references to the lists created in this call; the next
                // builder call makes new lists and only repoints the statics.
                return bp;
            }
            #endregion

            //Time Temple Inner Courtyard Shrine 4
            #region GetZone_TimeTown_Map03_Shrine04
            public static LevelBlueprint GetZone_TimeTown_Map03_Shrine04()
            {
                afCurrentHeightLayers = null; //This call is mandatory if you don't specifically define the default layer heights
                v2CurrentColliderOffset = Vector2.Zero;

                LevelBlueprint bp = new LevelBlueprint();
                List<LevelBlueprint.LevelObjectBlueprint> lxStaticObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
                List<LevelBlueprint.LevelObjectBlueprint> lxDynamicObjects = new List<LevelBlueprint.LevelObjectBlueprint>();

                List<Collider> lxStaticColliders = new List<Collider>();
                // Points the shared collider static at this zone's list, replacing the one from
                // the previous build.
                lxCurrentSC = lxStaticColliders;



                #region Header
                bp.enZone = Level.ZoneEnum.TimeTown_Map03_Shrine04;
                bp.sDialogueFiles = "TaiMingPart3";
                bp.enRegion = Level.WorldRegion.TimeTempleInner;   //for checking New/Revisited stuff.

                bp.sMenuBackground = "bg12_taiming_present";

                bp.sDefaultMusic = "";

                bp.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
                bp.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone016_TimeTemple/Zone03_Shrine04_Present",
                    new Vector2(0f, 0f)));

                bp.lxInvisibleWalls = lxStaticColliders;
                bp.recLevelBounds = new Rectangle(0, 0,
                    640, 360);

                bp.lxLevelPartitions.Add(
                    new Level.LevelPartition(bp.recLevelBounds,
                                              bLowMusicVolume: false,
                                              enReverbSetting: Level.LevelPartition.ReverbSetting.Normal));

                //Shrine4 entrance
                bp.lxZoningFields.Add(new Level.ZoningField(
                    new Rectangle(480, 202, 6, 36), Level.ZoneEnum.TimeTown_Map03_Shrine03, 1));

                //Courtyard
                bp.lxZoningFields.Add(new Level.ZoningField(
                    new Rectangle(300, 115, 40, 8), Level.ZoneEnum.TimeTown_Map03_Courtyard, 0));


                // Spawn 0 at (470,223) is just left of the Shrine03 exit (x 480..486, y 202..238),
                // matching the index 0 that Shrine03 uses. Spawn 1 at (320,128) is just below the
                // Courtyard exit (300,115,40,8), the index the Courtyard sends players to.
                bp.av2SpawnPoint = new Vector2[5];
                bp.av2SpawnPoint[0] = new Vector2(470f, 223f);
                bp.av2SpawnPoint[1] = new Vector2(320f, 128f);

                // Same order as Shrine03: colliders load before afCurrentHeightLayers is filled a
                // few lines below.
                LoadCollidersFromFile("Bkg/Zone016_TimeTemple/Zone03_Shrine04_Present.col",
                                      lxStaticColliders,
                                      Vector2.Zero,
                                      0);


                bp.aiLayerDefaultHeight =
                     new int[] { 0, 400 };
                afCurrentHeightLayers = bp.aiLayerDefaultHeight.Select(i => (float)i).ToArray();


                bp.aiSpawnColliderLayer = new int[] { 1, 1, 1, 1, 1, 1 };
                #endregion


                #region Objects, Dynamic Objects

                // Both object lists are still empty when attached.
                bp.lxStaticLevelObjects = lxStaticObjects;
                bp.lxDynamicLevelObjects = lxDynamicObjects;
                #endregion


                return bp;
            }
            #endregion

            //Time Temple Courtyard
            #region GetZone_TimeTown_Map03_Courtyard
            public static LevelBlueprint GetZone_TimeTown_Map03_Courtyard()
            {
                afCurrentHeightLayers = null; //This call is mandatory if you don't specifically define the default layer heights
                v2CurrentColliderOffset = Vector2.Zero;

                LevelBlueprint bp = new LevelBlueprint();
                List<LevelBlueprint.LevelObjectBlueprint> lxStaticObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
                List<LevelBlueprint.LevelObjectBlueprint> lxDynamicObjects = new List<LevelBlueprint.LevelObjectBlueprint>();

                List<Collider> lxStaticColliders = new List<Collider>();
                lxCurrentSC = lxStaticColliders;



                #region Header
                bp.enZone = Level.ZoneEnum.TimeTown_Map03_Courtyard;
                bp.sDialogueFiles = "TaiMingPart3";
                bp.enRegion = Level.WorldRegion.TimeTempleInner;   //for checking New/Revisited stuff.

                bp.sMenuBackground = "bg12_taiming_present";

                bp.sDefaultMusic = "";

                bp.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();

                // Four versions of the courtyard are stacked vertically at y 0, 10000, 14000 and
                // 18000. Each later partition, collider load and sprite-file entry uses the same
                // y, so the versions never overlap in world space.
                bp.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP(
                    "Bkg/Zone016_TimeTemple/Zone03_CourtyardProtoPresent",
                    new Vector2(0f, 00f)));
                bp.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP(
                    "Bkg/Zone016_TimeTemple/Zone03_CourtyardProtoTestis",
                    new Vector2(0f, 10000f)));
                bp.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP(
                    "Bkg/Zone016_TimeTemple/Zone03_CourtyardPast_Burned",
                    new Vector2(0f, 14000f)));
                bp.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP(
                    "Bkg/Zone016_TimeTemple/Zone03_CourtyardPast_BurnedV2",
                    new Vector2(0f, 18000f)));
                

                bp.lxInvisibleWalls = lxStaticColliders;
                // 640x646 is the size of every version; the partitions below repeat it at each y
                // offset.
                bp.recLevelBounds = new Rectangle(0, 0,
                    640, 646);

                bp.lxLevelPartitions.Add(
                    new Level.LevelPartition(bp.recLevelBounds,
                                              bLowMusicVolume: false,
                                              enReverbSetting: Level.LevelPartition.ReverbSetting.Normal));
                // Only the y=10000 version passes an overlay colour, Color.White; the other
                // partitions leave that argument out.
                bp.lxLevelPartitions.Add(
                    new Level.LevelPartition(new Rectangle(0, 10000, 640, 646),
                                              bLowMusicVolume: false,
                                              enReverbSetting: Level.LevelPartition.ReverbSetting.Normal,
                                              cOverlayColor: Color.White
                                              ));
                bp.lxLevelPartitions.Add(
                    new Level.LevelPartition(new Rectangle(0, 14000, 640, 646),
                                              bLowMusicVolume: false,
                                              enReverbSetting: Level.LevelPartition.ReverbSetting.Normal));
                bp.lxLevelPartitions.Add(
                    new Level.LevelPartition(new Rectangle(0, 18000, 640, 646),
                                              bLowMusicVolume: false,
                                              enReverbSetting: Level.LevelPartition.ReverbSetting.Normal));




                //Shrine4 entrance



                bp.lxZoningFields.Add(new Level.ZoningField(
                    new Rectangle(279, 572, 80, 7), Level.ZoneEnum.TimeTown_Map03_Shrine04, 1));

                //MimicCave1
                bp.lxZoningFields.Add(new Level.ZoningField(
                    new Rectangle(309, 218, 25, 9),
                    new Rectangle(305, 219, 34, 13), Level.ZoneEnum.TimeTown_Map03_MimicCave, 1));
                //MimicCave2
                bp.lxZoningFields.Add(new Level.ZoningField(
                    new Rectangle(309, 18218, 25, 9),
                    new Rectangle(305, 18219, 34, 13), Level.ZoneEnum.TimeTown_Map03_MimicCave, 0)); //north side of MC


                // Spawn 0 (320,526) sits above the Shrine04 exit at y 572. Spawns 1 (321,18234)
                // and 2 (321,234) sit just below the two Mimic Cave entrances at y 18218 and 218.
                // The Mimic Cave sends its y=344 exit to index 1 and its y=10344 exit to index 2,
                // so its y=0 room pairs with the y=18000 courtyard and its y=10000 room with the
                // present one.
                bp.av2SpawnPoint = new Vector2[5];
                bp.av2SpawnPoint[0] = new Vector2(320f, 526f);
                bp.av2SpawnPoint[1] = new Vector2(321f, 18234f);

                bp.av2SpawnPoint[2] = new Vector2(321f, 234f);
                // Spawn 3 (321,153) is just above the y=218 Mimic Cave entrance.
                bp.av2SpawnPoint[3] = new Vector2(321f, 153f);

                //#1
                LoadCollidersFromFile("Bkg/Zone016_TimeTemple/Zone03_Courtyard_Present.col",
                    lxStaticColliders,
                    new Vector2(0f, 000f),
                    0);
                // .gsf
                bp.dsv2ElmevoSpriteFiles["Bkg/Zone016_TimeTemple/Zone03_CourtyardPresent.gsf"] = new Vector2(0f, 000f);

                //#2
                LoadCollidersFromFile("Bkg/Zone016_TimeTemple/Zone03_Courtyard.col",
                    lxStaticColliders,
                    new Vector2(0f, 10000f),
                    0);
                // dsv2ElmevoSpriteFiles is keyed by path. Reusing a path overwrites its offset,
                // so each version that needs the same layout needs its own file name.
                bp.dsv2ElmevoSpriteFiles["Bkg/Zone016_TimeTemple/Zone03_Courtyard.gsf"] = new Vector2(0f, 10000f);

                //#3
                LoadCollidersFromFile("Bkg/Zone016_TimeTemple/Zone03_Courtyard.col",
                    lxStaticColliders,
                    new Vector2(0f, 18000f),
                    0);
                // The y=14000 and y=18000 versions get their own .gsf files, Courtyard2 and
                // Courtyard3, so their dictionary keys differ. The collider file used for y=10000
                // is loaded a second time above at y 18000.
                bp.dsv2ElmevoSpriteFiles["Bkg/Zone016_TimeTemple/Zone03_Courtyard2.gsf"] = new Vector2(0f, 14000f);
                bp.dsv2ElmevoSpriteFiles["Bkg/Zone016_TimeTemple/Zone03_Courtyard3.gsf"] = new Vector2(0f, 18000f);


                bp.aiLayerDefaultHeight =
                     new int[] { 0, 400 };
                // Same two layers, 0 and 400, as the shrines.
                afCurrentHeightLayers = bp.aiLayerDefaultHeight.Select(i => (float)i).ToArray();


                bp.aiSpawnColliderLayer = new int[] { 1, 1, 1, 1, 1, 1 };
                #endregion


                #region Objects, Dynamic Objects

                // Both object lists stay empty for the courtyard too.
                bp.lxStaticLevelObjects = lxStaticObjects;
                bp.lxDynamicLevelObjects = lxDynamicObjects;
                #endregion


                return bp;
            }
            #endregion

            //Time Temple Mimic Cave (triggers different parts based off past/"present"
            #region GetZone_TimeTown_Map03_MimicCave
            public static LevelBlueprint GetZone_TimeTown_Map03_MimicCave()
            {
                afCurrentHeightLayers = null; //This call is mandatory if you don't specifically define the default layer heights
                v2CurrentColliderOffset = Vector2.Zero;

                LevelBlueprint bp = new LevelBlueprint();
                List<LevelBlueprint.LevelObjectBlueprint> lxStaticObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
                List<LevelBlueprint.LevelObjectBlueprint> lxDynamicObjects = new List<LevelBlueprint.LevelObjectBlueprint>();

                List<Collider> lxStaticColliders = new List<Collider>();
                lxCurrentSC = lxStaticColliders;



                #region Header
                bp.enZone = Level.ZoneEnum.TimeTown_Map03_MimicCave;
                bp.sDialogueFiles = "TaiMingPart3";
                bp.enRegion = Level.WorldRegion.TimeTempleInner;   //for checking New/Revisited stuff.

                bp.sMenuBackground = "bg12_taiming_present";
                // While MimicCaveMusicDone is unset the zone's music is "Stop"; once it is set,
                // the music is the empty string used by the neighbouring zones.
                if (!CAS.Flags.Contains(FlagCodex.FlagID.MimicCaveMusicDone))
                {
                    bp.sDefaultMusic = "Stop";
                }
                else
                {
                    bp.sDefaultMusic = "";
                }

                bp.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
                bp.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone016_TimeTemple/Zone03_MimicRoomPast1",
                    new Vector2(0f, 00f)));
                bp.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone016_TimeTemple/Zone03_MimicRoomPast2",
                    new Vector2(0f, 05000f)));
                // The same flag picks the third room's background, Past3 before and Past3Burned
                // after. Both sit at y 10000, so the partition and colliders below apply to
                // either.
                if (!CAS.Flags.Contains(FlagCodex.FlagID.MimicCaveMusicDone))
                {
                    bp.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone016_TimeTemple/Zone03_MimicRoomPast3",
                        new Vector2(0f, 10000f)));
                }
                else
                {
                    bp.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone016_TimeTemple/Zone03_MimicRoomPast3Burned",
                        new Vector2(0f, 10000f)));
                }

                bp.lxInvisibleWalls = lxStaticColliders;
                // Bounds cover only the first 640x360 room; the other two rooms at y 5000 and
                // 10000 get their own partitions below.
                bp.recLevelBounds = new Rectangle(0, 0,
                    640, 360);

                bp.lxLevelPartitions.Add(
                    new Level.LevelPartition(bp.recLevelBounds,
                                              bLowMusicVolume: false,
                                              enReverbSetting: Level.LevelPartition.ReverbSetting.Normal));
                // Three stacked 640x360 rooms at y 0, 5000 and 10000, one partition each.
                bp.lxLevelPartitions.Add(
                    new Level.LevelPartition(new Rectangle(0, 5000, 640, 360),
                                              bLowMusicVolume: false,
                                              enReverbSetting: Level.LevelPartition.ReverbSetting.Normal));
                bp.lxLevelPartitions.Add(
                    new Level.LevelPartition(new Rectangle(0, 10000, 640, 360),
                                              bLowMusicVolume: false,
                                              enReverbSetting: Level.LevelPartition.ReverbSetting.Normal));


                //Courtyard
                bp.lxZoningFields.Add(new Level.ZoningField(
                    new Rectangle(284, 344, 72, 8), Level.ZoneEnum.TimeTown_Map03_Courtyard, 1));
                // Second Courtyard exit, in the y=10000 room: the same 72x8 rectangle shifted down
                // by 10000, sending players to Courtyard spawn 2 instead of 1.
                bp.lxZoningFields.Add(new Level.ZoningField(
                    new Rectangle(284, 10344, 72, 8), Level.ZoneEnum.TimeTown_Map03_Courtyard, 2));
                
                // iCycle is fixed at 1 here, so only the first branch below runs.
                int iCycle = 1;




                bp.av2SpawnPoint = new Vector2[5];
                // Trace: iCycle 1 gives (320,337) in the y=0 room; 2 would give (366,5280) in the
                // y=5000 room; 3 or more would give (366,10280) in the y=10000 room. Zero or
                // negative values also take the first branch.
                if (iCycle <= 1)
                    bp.av2SpawnPoint[0] = new Vector2(320f, 337f);
                else if (iCycle == 2)
                    bp.av2SpawnPoint[0] = new Vector2(366f, 5280f);
                else if (iCycle >= 3)
                    bp.av2SpawnPoint[0] = new Vector2(366f, 10280f);

                // Spawn 1 (320,10337) sits just above the y=10344 Courtyard exit; the Courtyard's
                // y=218 entrance sends players to this index.
                bp.av2SpawnPoint[1] = new Vector2(320f, 10337f);

                // Spawns 2 (321,10240) and 3 (321,154) are placed in the y=10000 and y=0 rooms
                // respectively.
                bp.av2SpawnPoint[2] = new Vector2(321f, 10240f);
                bp.av2SpawnPoint[3] = new Vector2(321f, 154f);

                // Each stage's collider file is offset by its room's y so it lines up with that
                // room's background and partition. The third stage loads the same file whether or
                // not the burned background was chosen.
                LoadCollidersFromFile("Bkg/Zone016_TimeTemple/Zone03_MimicRoomStage1.col",
                                      lxStaticColliders,
                                      Vector2.Zero,
                                      0);
                LoadCollidersFromFile("Bkg/Zone016_TimeTemple/Zone03_MimicRoomStage2.col",
                                      lxStaticColliders,
                                      new Vector2(0f, 5000f),
                                      0);
                LoadCollidersFromFile("Bkg/Zone016_TimeTemple/Zone03_MimicRoomStage3.col",
                                      lxStaticColliders,
                                      new Vector2(0f, 10000f),
                                      0);



                // Sprite files are added only for stages 2 and 3, each at its room offset.
                bp.dsv2ElmevoSpriteFiles["Bkg/Zone016_TimeTemple/Zone03_MimicStage2.gsf"] = new Vector2(0f, 5000f);
                bp.dsv2ElmevoSpriteFiles["Bkg/Zone016_TimeTemple/Zone03_MimicStage3.gsf"] = new Vector2(0f, 10000f);

                // Until FinishedMimicCaveFight is set, an extra blockade sprite file is layered at
                // y 10000; its distinct key keeps it from replacing MimicStage3.gsf.
                if (!CAS.Flags.Contains(FlagCodex.FlagID.FinishedMimicCaveFight))
                    bp.dsv2ElmevoSpriteFiles["Bkg/Zone016_TimeTemple/Zone03_MimicStage3_Blockade.gsf"] = new Vector2(0f, 10000f);


                bp.aiLayerDefaultHeight =
                     new int[] { 0, 400 };
                // Two layers, 0 and 400, like the rest of the Time Temple rooms.
                afCurrentHeightLayers = bp.aiLayerDefaultHeight.Select(i => (float)i).ToArray();


                bp.aiSpawnColliderLayer = new int[] { 1, 1, 1, 1, 1, 1 };
                #endregion


                #region Objects, Dynamic Objects

                bp.lxStaticLevelObjects = lxStaticObjects;
                // Both object lists stay empty here as well.
                bp.lxDynamicLevelObjects = lxDynamicObjects;
                #endregion

                return bp;
            }
            #endregion

        #endregion

        #region Desert

        /// <summary>
        /// Builds the desert zone: an outdoor map at the origin and three cave rooms placed
        /// diagonally at (3000,3000), (4000,4000) and (5000,5000). These areas are joined by
        /// phasing fields inside this one zone, and zoning fields link the zone to others.
        /// </summary>
        public static LevelBlueprint GetZone_Desert_Right()
        {
            afCurrentHeightLayers = null; //This call is mandatory if you don't specifically define the default layer heights
            v2CurrentColliderOffset = Vector2.Zero;

            LevelBlueprint bp = new LevelBlueprint();
            List<LevelBlueprint.LevelObjectBlueprint> lxStaticObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> lxDynamicObjects = new List<LevelBlueprint.LevelObjectBlueprint>();

            List<Collider> lxStaticColliders = new List<Collider>();
            lxCurrentSC = lxStaticColliders;



            #region Header
            bp.enZone = Level.ZoneEnum.Desert_Right;
            bp.sDialogueFiles = "Desert";
            bp.enRegion = Level.WorldRegion.Desert;   //for checking New/Revisited stuff.

            bp.sMenuBackground = "bg13_desert";

            bp.sDefaultMusic = "Desert";

            // Of the five builders here, only this one sets a zone name, given as a sprite path
            // plus a translation handle.
            bp.sZoneName = "Bkg/Zone017_Desert/title_dragonbonedunes";
            bp.sZoneNameTranslationHandle = "zt_db";

            bp.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
            bp.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone017_Desert/Map01",
                new Vector2(0f, 0f)));
            // Each cave background's diagonal offset is reused below for its partition, collider
            // file, sprite file and the phasing targets into that cave.
            bp.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone017_Desert/cave01a",
                new Vector2(3000, 3000)));
            bp.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone017_Desert/cave01b",
                new Vector2(4000, 4000)));
            bp.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone017_Desert/cave01c",
                new Vector2(5000, 5000)));
            

            bp.lxInvisibleWalls = lxStaticColliders;
            // Bounds span only the 984x1040 outdoor map; the cave areas lie outside it and are
            // covered by their own partitions.
            bp.recLevelBounds = new Rectangle(0, 0,
                984, 1040);

            bp.lxLevelPartitions.Add(
                new Level.LevelPartition(bp.recLevelBounds,
                                          bLowMusicVolume: false,
                                          enReverbSetting: Level.LevelPartition.ReverbSetting.Normal));
            // The first cave partition is 640x550, taller than the 360 used for the other two
            // caves.
            bp.lxLevelPartitions.Add(
                new Level.LevelPartition(new Rectangle(3000, 3000,
                640, 550), //include canyon till first VP.
                                          bLowMusicVolume: false,
                                          enReverbSetting: Level.LevelPartition.ReverbSetting.Normal));
            bp.lxLevelPartitions.Add(
                new Level.LevelPartition(new Rectangle(4000, 4000,
                640, 360),
                                          bLowMusicVolume: false,
                                          enReverbSetting: Level.LevelPartition.ReverbSetting.Normal));
            bp.lxLevelPartitions.Add(
                new Level.LevelPartition(new Rectangle(5000, 5000,
                640, 360),
                                          bLowMusicVolume: false,
                                          enReverbSetting: Level.LevelPartition.ReverbSetting.Normal));

            //the little nook where the pinwheels are
            //Top little nook
            bp.lxPhasingFields.Add(new Level.PhasingField(
                new Rectangle(407, 817, 29, 6),
                new Vector2(3000, 3000) + new Vector2(304, 487), 
                1));
            // Pair with the nook field above: the nook (407,817,29,6) sends players to
            // (3000,3000)+(304,487) = (3304,3487), just above this field (x 3272..3337, y
            // 3498..3507). This one sends them back to (422,828), just below the nook, so no
            // destination lands inside a field.
            bp.lxPhasingFields.Add(new Level.PhasingField(
                new Rectangle(3272, 3498, 65, 9),
                new Vector2(422, 828), 
                1));

            //first two dragonbone entrances
            bp.lxPhasingFields.Add(new Level.PhasingField(
                new Rectangle(3530, 3327, 6, 50),
                new Vector2(4000, 4000) + new Vector2(78, 216),
                2));
            // Dragonbone pair: the field at (3530,3327) leads to (4078,4216), just right of this
            // field at x 4066..4072. This one returns to (3521,3351), just left of the first.
            bp.lxPhasingFields.Add(new Level.PhasingField(
                new Rectangle(4066, 4188, 6, 56),
                new Vector2(3000, 3000) + new Vector2(521, 351),
                1));

            //The third entrance
            bp.lxPhasingFields.Add(new Level.PhasingField(
                new Rectangle(4465,4075,33,6),
                new Vector2(5000,5000) + new Vector2(311,122), 1, 2 ));
            // Third-entrance pair, each passing two trailing integers, 1 and 2. The field at
            // (4465,4075) leads to (5311,5122), below this field at y 5113..5117. This one returns
            // to (4481,4089), below the first at y 4075..4081.
            bp.lxPhasingFields.Add(new Level.PhasingField(
                new Rectangle(5291, 5113, 42, 4),
                new Vector2(4000, 4000) + new Vector2(481, 89), 1, 2));

            //The VP
            bp.lxPhasingFields.Add(new Level.PhasingField(
                new Rectangle(913, 555, 25, 6),
                new Vector2(5000, 5000) + new Vector2(311, 305), 1));
            // The outdoor field at (913,555) leads to (5311,5305), just above this field at y
            // 5314. This one returns to (924,570), just below the outdoor field, and is the only
            // phasing field passing 3.
            bp.lxPhasingFields.Add(new Level.PhasingField(
                new Rectangle(5276, 5314, 67, 6),
                new Vector2(924, 570), 3));

            //Links
            bp.lxZoningFields.Add(new Level.ZoningField(
               new Rectangle(623, 0, 91, 7),
               Level.ZoneEnum.EvergrindFields_South, 2));


            // Two west-edge exits lead to the two other desert zones, both to spawn index 0.
            bp.lxZoningFields.Add(new Level.ZoningField(
               new Rectangle(0,314, 15, 66),
               Level.ZoneEnum.Desert_MidTop, 0));
            bp.lxZoningFields.Add(new Level.ZoningField(
               new Rectangle(0, 858, 12, 85),
               Level.ZoneEnum.Desert_MidBot, 0));

            // Spawn 0 (666,12) sits below the north exit to EvergrindFields_South (x 623..714, y
            // 0..7). Spawn 1 (19,905) is beside the Desert_MidBot exit (y 858..943), and spawn 2
            // (44,340) is beside the Desert_MidTop exit (y 314..380).
            bp.av2SpawnPoint = new Vector2[5];
            bp.av2SpawnPoint[0] = new Vector2(666f, 12f);
            bp.av2SpawnPoint[1] = new Vector2(19f, 905f);

            bp.av2SpawnPoint[2] = new Vector2(44, 340);

            //#1
            LoadCollidersFromFile("Bkg/Zone017_Desert/Map01.col",
                                  lxStaticColliders,
                                  Vector2.Zero,
                                  0);
            // Each area's .col and .gsf file shares its background's offset. The four keys are all
            // different, so no entry overwrites another.
            bp.dsv2ElmevoSpriteFiles["Bkg/Zone017_Desert/Map01.gsf"] = 
                new Vector2(0f, 0f);

            //#2
            LoadCollidersFromFile("Bkg/Zone017_Desert/cave01a.col",
                                  lxStaticColliders,
                                  new Vector2(3000f, 3000f),
                                  0);
            bp.dsv2ElmevoSpriteFiles["Bkg/Zone017_Desert/cave01a.gsf"] = new Vector2(3000f, 3000f);

            //#3
            LoadCollidersFromFile("Bkg/Zone017_Desert/cave01b.col",
                                  lxStaticColliders,
                                  new Vector2(4000f, 4000f),
                                  0);
            bp.dsv2ElmevoSpriteFiles["Bkg/Zone017_Desert/cave01b.gsf"] = new Vector2(4000f, 4000f);

            //#4
            LoadCollidersFromFile("Bkg/Zone017_Desert/cave01c.col",
                                  lxStaticColliders,
                                  new Vector2(5000f, 5000f),
                                  0);
            bp.dsv2ElmevoSpriteFiles["Bkg/Zone017_Desert/cave01c.gsf"] = new Vector2(5000f, 5000f);



            // Three height layers, 0, 45 and 90, where the Time Temple rooms use two; the float
            // copy again follows every collider load.
            bp.aiLayerDefaultHeight =
                 new int[] { 0, 45, 90 };
            afCurrentHeightLayers = bp.aiLayerDefaultHeight.Select(i => (float)i).ToArray();


            // Unlike the other builders, entries 0 and 2 are 2 while the rest are 1.
            bp.aiSpawnColliderLayer = new int[] { 2, 1, 2, 1, 1, 1 };
            #endregion


            #region Objects, Dynamic Objects

            bp.lxStaticLevelObjects = lxStaticObjects;
            // No static or dynamic objects are placed by this builder either.
            bp.lxDynamicLevelObjects = lxDynamicObjects;
            #endregion


            return bp;
        }

        #endregion

    }
}
