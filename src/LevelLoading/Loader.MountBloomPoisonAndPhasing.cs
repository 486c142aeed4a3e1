/*
 * Builds level blueprints for the Mount Bloom poison rooms and phasing-challenge rooms, with one
 * static method per zone that returns a new SoG.LevelBlueprint. The builders follow the same
 * order. Each resets the shared height-layer and collider-offset fields, then points the shared
 * lxCurrentSC at a fresh collider list that also becomes the blueprint's invisible walls. It fills
 * in zone metadata, backgrounds, bounds, one partition, optional zoning fields and spawn points.
 * Finally, it loads colliders where a .col file is named and publishes the layer heights. After a
 * builder returns, lxCurrentSC and afCurrentHeightLayers still hold that zone's list and heights
 * until the next builder resets them.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using System.Linq;

namespace LevelLoading
{
    public partial class Loader
    {
        /// <summary>
        /// Builds the prototype poison challenge layout from one background at the origin and
        /// colliders from PoisonChallenge.col. It adds no zoning fields and no .gsf sprite file,
        /// unlike most other builders here.
        /// </summary>
        public static SoG.LevelBlueprint GetZone_MountBloom_PoisonChallengeOldProto()
        {
            // Clears state left by whichever builder ran last. afCurrentHeightLayers stays null
            // until near the end of this method, so the collider file below is loaded while it is
            // null. The collider offset is zeroed to match the Vector2.Zero passed to
            // LoadCollidersFromFile.
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;

            SoG.LevelBlueprint bpNew = new SoG.LevelBlueprint();

            //static level objects aren't implemented yet so just make empty lists
            List<SoG.LevelBlueprint.LevelObjectBlueprint> lxNewStaticObjects = new List<SoG.LevelBlueprint.LevelObjectBlueprint>();
            List<SoG.LevelBlueprint.LevelObjectBlueprint> lxNewDynamicObjects = new List<SoG.LevelBlueprint.LevelObjectBlueprint>();

            // lxScAll, lxCurrentSC and, further down, bpNew.lxInvisibleWalls all refer to this one
            // list object. Colliders put into lxScAll later, for example by LoadCollidersFromFile,
            // are therefore seen through the blueprint too, with no copy made.
            List<SoG.Collider> lxScAll = new List<SoG.Collider>();
            lxCurrentSC = lxScAll;

            bpNew.enZone = SoG.Level.ZoneEnum.MountBloom_PoisonChallenge_OLDProto;
            bpNew.sDialogueFiles = "MtBloom";
            bpNew.enRegion = SoG.Level.WorldRegion.MtBloom;
            bpNew.sMenuBackground = "bg11_mtbloom";
            bpNew.sDefaultMusic = "MountBloom";



            // Replaces whatever background list the LevelBlueprint constructor created. Each entry
            // pairs a sprite path with the offset it is drawn at, here the origin.
            bpNew.lxBackgroundSprites = new List<SoG.LevelBlueprint.BackgroundSpriteBP>();
            bpNew.lxBackgroundSprites.Add(new SoG.LevelBlueprint.BackgroundSpriteBP("Bkg/Zone015_MountBloom/PoisonChallenge", new Vector2(0, 0)));
            bpNew.lxInvisibleWalls = lxScAll;
            // Rectangle takes x, y, width, height, so this level spans x 0–2000 and y 0–1585.
            bpNew.recLevelBounds = new Rectangle(0, 0, 2000, 1585);

            // Multiplying an XNA Color by 0.0f scales all four channels, alpha included. The
            // result is (0, 0, 0, 0) whatever RGB values are given, and the same holds in every
            // builder in this file.
            Color colAmbientMountBloom1 = (new Color(29, 55, 237)) * 0.0f;

            // A single partition covers the whole level bounds. Add relies on lxLevelPartitions
            // already existing on a newly constructed LevelBlueprint, since this method never
            // creates it.
            bpNew.lxLevelPartitions.Add(new SoG.Level.LevelPartition(bpNew.recLevelBounds, false, SoG.Level.LevelPartition.ReverbSetting.Normal, colAmbientMountBloom1));

            // Five slots, of which only 0–2 are set; slots 3 and 4 keep the default Vector2.Zero.
            bpNew.av2SpawnPoint = new Vector2[5];
            bpNew.av2SpawnPoint[0] = new Vector2(145, 331); //Spawn
            bpNew.av2SpawnPoint[1] = new Vector2(1479, 1413); //put outside golem chamber
            bpNew.av2SpawnPoint[2] = new Vector2(1427, 979); //For testing golem fight


            // HERE STARTS ALL THE EXTERNAL .COL FILES TO LOAD             
            LoadCollidersFromFile("Bkg/Zone015_MountBloom/PoisonChallenge.col", lxScAll, Vector2.Zero, 0);



            //====================================================
            // This maps out the height
            int[] aiHeights = new int[2];
            // Layer 0 sits at height 0 and layer 1 at height 60.
            aiHeights[0] = 0;
            aiHeights[1] = 60;
            bpNew.aiLayerDefaultHeight = aiHeights;
            // The loop below copies the int heights into a float array one element at a time,
            // giving [0f, 60f] here. aiLayerDefaultHeight keeps the int array itself.
            float[] pafLayerHeight = new float[aiHeights.Length];

            for (int i = 0; i < aiHeights.Length; i++)                                                     // PLAYER HEIGHT
            {
                pafLayerHeight[i] = aiHeights[i];
            }
            // Set only after the collider file has loaded. The field keeps these heights after
            // return until the next builder sets it back to null.
            afCurrentHeightLayers = pafLayerHeight;
            //====================================================


            // This configures the Layer the player is on when the zones starts
            int[] pnSpawnHeights = new int[6];
            // Six entries, one more than the spawn slots above; every entry here picks layer 1.
            pnSpawnHeights[0] = 1;
            pnSpawnHeights[1] = 1;
            pnSpawnHeights[2] = 1;
            pnSpawnHeights[3] = 1;
            pnSpawnHeights[4] = 1;
            pnSpawnHeights[5] = 1;
            bpNew.aiSpawnColliderLayer = pnSpawnHeights;



            // Both object lists are still empty when assigned.
            bpNew.lxStaticLevelObjects = lxNewStaticObjects;
            bpNew.lxDynamicLevelObjects = lxNewDynamicObjects;


            // lxCurrentSC and afCurrentHeightLayers still point at this zone's collider list and
            // heights after the blueprint is returned.
            return bpNew;
        }



        /// <summary>
        /// Builds the first poison-gas room, which links to the pre-poison room, the phasing
        /// control room and Poison03 through three zoning fields. It also registers one .gsf sprite
        /// file at the origin.
        /// </summary>
        public static SoG.LevelBlueprint GetZone_MountBloom_Poison01()
        {
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;

            SoG.LevelBlueprint bpNew = new SoG.LevelBlueprint();

            //static level objects aren't implemented yet so just make empty lists
            List<SoG.LevelBlueprint.LevelObjectBlueprint> lxNewStaticObjects = new List<SoG.LevelBlueprint.LevelObjectBlueprint>();
            List<SoG.LevelBlueprint.LevelObjectBlueprint> lxNewDynamicObjects = new List<SoG.LevelBlueprint.LevelObjectBlueprint>();

            List<SoG.Collider> lxScAll = new List<SoG.Collider>();
            lxCurrentSC = lxScAll;

            bpNew.enZone = SoG.Level.ZoneEnum.MountBloom_Poison01;
            bpNew.sDialogueFiles = "MtBloom";
            bpNew.enRegion = SoG.Level.WorldRegion.MtBloom;
            bpNew.sMenuBackground = "bg11_mtbloom";
            bpNew.sDefaultMusic = "MountBloom";



            bpNew.lxBackgroundSprites = new List<SoG.LevelBlueprint.BackgroundSpriteBP>();
            bpNew.lxBackgroundSprites.Add(new SoG.LevelBlueprint.BackgroundSpriteBP("Bkg/Zone015_MountBloom/Giftgas01", new Vector2(0, 0)));
            bpNew.lxInvisibleWalls = lxScAll;
            // x runs from -200 to 1500 (-200 + 1700) and y from 0 to 1258. The bounds therefore
            // reach 200 units left of the background drawn at the origin.
            bpNew.recLevelBounds = new Rectangle(-200, 0, 1700, 1258);

            Color colAmbientMountBloom1 = (new Color(29, 55, 237)) * 0.0f;

            bpNew.lxLevelPartitions.Add(new SoG.Level.LevelPartition(bpNew.recLevelBounds, false, SoG.Level.LevelPartition.ReverbSetting.Normal, colAmbientMountBloom1));

            // Each field is a thin strip; this one is 50 by 13 at (99, 407), covering x 99–149 and
            // y 407–420. Spawn point 0 at (121, 394) sits just above it.
            bpNew.lxZoningFields.Add(new SoG.Level.ZoningField(new Rectangle(99, 407, 50, 13), SoG.Level.ZoneEnum.MountBloom_PrePoisonRoom, 1));
            // This strip covers x 1261–1324 and y 515–528. Spawn point 1 at (1293, 536) lies just
            // below it, and the control room's field back into this zone passes 1.
            bpNew.lxZoningFields.Add(new SoG.Level.ZoningField(new Rectangle(1261, 515, 63, 13), SoG.Level.ZoneEnum.MountBloom_PhasingControlRoom, 0));
            // This strip covers x 303–328 and y 155–168. Spawn point 2 at (313, 174) lies just
            // below it, and Poison03's field back into this zone passes 2.
            bpNew.lxZoningFields.Add(new SoG.Level.ZoningField(new Rectangle(303, 155, 25, 13), SoG.Level.ZoneEnum.MountBloom_Poison03, 1));

            bpNew.av2SpawnPoint = new Vector2[5];
            bpNew.av2SpawnPoint[0] = new Vector2(121, 394); //Spawn
            bpNew.av2SpawnPoint[1] = new Vector2(1293, 536); //put outside golem chamber
            bpNew.av2SpawnPoint[2] = new Vector2(313, 174); //For testing golem fight



            // HERE STARTS ALL THE EXTERNAL .COL FILES TO LOAD 
            LoadCollidersFromFile("Bkg/Zone015_MountBloom/Giftgas01.col", lxScAll, Vector2.Zero, 0);
            // Keyed by the .gsf path, with the offset the file is placed at, zero here, matching
            // the background sprite drawn at the origin.
            bpNew.dsv2ElmevoSpriteFiles["Bkg/Zone015_MountBloom/Giftgas01.gsf"] = Vector2.Zero;
            //====================================================
            // This maps out the height
            int[] aiHeights = new int[2];
            // Both layers have height 0 in this zone, unlike the 0/60 pair used by the other
            // builders, so pafLayerHeight becomes [0f, 0f].
            aiHeights[0] = 0;
            aiHeights[1] = 0;
            bpNew.aiLayerDefaultHeight = aiHeights;
            float[] pafLayerHeight = new float[aiHeights.Length];

            for (int i = 0; i < aiHeights.Length; i++)                                                     // PLAYER HEIGHT
            {
                pafLayerHeight[i] = aiHeights[i];
            }
            afCurrentHeightLayers = pafLayerHeight;
            //====================================================


            // This configures the Layer the player is on when the zones starts
            int[] pnSpawnHeights = new int[6];
            pnSpawnHeights[0] = 1;
            pnSpawnHeights[1] = 1;
            // Entry 2 is set to 2, the only entry in this file with a value other than 1.
            pnSpawnHeights[2] = 2;
            pnSpawnHeights[3] = 1;
            pnSpawnHeights[4] = 1;
            pnSpawnHeights[5] = 1;
            bpNew.aiSpawnColliderLayer = pnSpawnHeights;



            bpNew.lxStaticLevelObjects = lxNewStaticObjects;
            bpNew.lxDynamicLevelObjects = lxNewDynamicObjects;


            return bpNew;
        }



        /// <summary>
        /// Builds the second poison-gas room, with exits to the first donkey phasing room and to
        /// the second phasing intro room, plus a .gsf sprite file at the origin.
        /// </summary>
        public static SoG.LevelBlueprint GetZone_MountBloom_Poison02()
        {
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;

            SoG.LevelBlueprint bpNew = new SoG.LevelBlueprint();

            //static level objects aren't implemented yet so just make empty lists
            List<SoG.LevelBlueprint.LevelObjectBlueprint> lxNewStaticObjects = new List<SoG.LevelBlueprint.LevelObjectBlueprint>();
            List<SoG.LevelBlueprint.LevelObjectBlueprint> lxNewDynamicObjects = new List<SoG.LevelBlueprint.LevelObjectBlueprint>();

            List<SoG.Collider> lxScAll = new List<SoG.Collider>();
            lxCurrentSC = lxScAll;

            bpNew.enZone = SoG.Level.ZoneEnum.MountBloom_Poison02;
            bpNew.sDialogueFiles = "MtBloom";
            bpNew.enRegion = SoG.Level.WorldRegion.MtBloom;
            bpNew.sMenuBackground = "bg11_mtbloom";
            bpNew.sDefaultMusic = "MountBloom";



            bpNew.lxBackgroundSprites = new List<SoG.LevelBlueprint.BackgroundSpriteBP>();
            bpNew.lxBackgroundSprites.Add(new SoG.LevelBlueprint.BackgroundSpriteBP("Bkg/Zone015_MountBloom/Giftgas02", new Vector2(0, 0)));
            bpNew.lxInvisibleWalls = lxScAll;
            // x spans -175 to 1115 and y spans 0 to 717.
            bpNew.recLevelBounds = new Rectangle(-175, 0, 1290, 717);

            Color colAmbientMountBloom1 = (new Color(29, 55, 237)) * 0.0f;

            bpNew.lxLevelPartitions.Add(new SoG.Level.LevelPartition(bpNew.recLevelBounds, false, SoG.Level.LevelPartition.ReverbSetting.Normal, colAmbientMountBloom1));

            // Strip at x 834–863, y 180–193. Spawn point 1 at (847, 203) sits just below it.
            bpNew.lxZoningFields.Add(new SoG.Level.ZoningField(new Rectangle(834, 180, 29, 13), SoG.Level.ZoneEnum.MountBloom_PhasingChallenge_Donkey01, 0));
            // Strip at x 55–105, y 273–286. Spawn point 0 at (79, 260) sits just above it, and
            // Intro02's field into this zone passes 0.
            bpNew.lxZoningFields.Add(new SoG.Level.ZoningField(new Rectangle(55, 273, 50, 13), SoG.Level.ZoneEnum.MountBloom_PhasingChallenge_Intro02, 1));

            bpNew.av2SpawnPoint = new Vector2[5];
            bpNew.av2SpawnPoint[0] = new Vector2(79, 260); //Spawn
            bpNew.av2SpawnPoint[1] = new Vector2(847, 203); //put at zone enter
            // These coordinates equal the prototype's spawn point 2 and lie outside this zone's
            // bounds, whose y ends at 717.
            bpNew.av2SpawnPoint[2] = new Vector2(1427, 979); //For testing golem fight



            // HERE STARTS ALL THE EXTERNAL .COL FILES TO LOAD 
            LoadCollidersFromFile("Bkg/Zone015_MountBloom/Giftgas02.col", lxScAll, Vector2.Zero, 0);
            // Same path-to-offset entry as in Poison01, here for Giftgas02 at the origin.
            bpNew.dsv2ElmevoSpriteFiles["Bkg/Zone015_MountBloom/Giftgas02.gsf"] = Vector2.Zero;
            //====================================================
            // This maps out the height
            int[] aiHeights = new int[2];
            aiHeights[0] = 0;
            aiHeights[1] = 60;
            bpNew.aiLayerDefaultHeight = aiHeights;
            float[] pafLayerHeight = new float[aiHeights.Length];

            for (int i = 0; i < aiHeights.Length; i++)                                                     // PLAYER HEIGHT
            {
                pafLayerHeight[i] = aiHeights[i];
            }
            afCurrentHeightLayers = pafLayerHeight;
            //====================================================


            // This configures the Layer the player is on when the zones starts
            int[] pnSpawnHeights = new int[6];
            pnSpawnHeights[0] = 1;
            pnSpawnHeights[1] = 1;
            pnSpawnHeights[2] = 1;
            pnSpawnHeights[3] = 1;
            pnSpawnHeights[4] = 1;
            pnSpawnHeights[5] = 1;
            bpNew.aiSpawnColliderLayer = pnSpawnHeights;



            bpNew.lxStaticLevelObjects = lxNewStaticObjects;
            bpNew.lxDynamicLevelObjects = lxNewDynamicObjects;


            return bpNew;
        }



        /// <summary>
        /// Builds the third poison room and stacks a second area, the phasing challenge finale,
        /// below it at offset (133, 2000). No LoadCollidersFromFile call appears here, so lxScAll,
        /// and with it lxInvisibleWalls, stays empty within this method.
        /// </summary>
        public static SoG.LevelBlueprint GetZone_MountBloom_Poison03()
        {
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;

            SoG.LevelBlueprint bpNew = new SoG.LevelBlueprint();

            //static level objects aren't implemented yet so just make empty lists
            List<SoG.LevelBlueprint.LevelObjectBlueprint> lxNewStaticObjects = new List<SoG.LevelBlueprint.LevelObjectBlueprint>();
            List<SoG.LevelBlueprint.LevelObjectBlueprint> lxNewDynamicObjects = new List<SoG.LevelBlueprint.LevelObjectBlueprint>();

            List<SoG.Collider> lxScAll = new List<SoG.Collider>();
            lxCurrentSC = lxScAll;

            bpNew.enZone = SoG.Level.ZoneEnum.MountBloom_Poison03;
            bpNew.sDialogueFiles = "MtBloom";
            bpNew.enRegion = SoG.Level.WorldRegion.MtBloom;
            bpNew.sMenuBackground = "bg11_mtbloom";
            bpNew.sDefaultMusic = "MountBloom";



            // One offset shared by everything belonging to the finale: its background sprite, its
            // .gsf entry, the zoning field into Poison01 and spawn point 1. Moving the finale
            // means changing only this value.
            Vector2 v2BgrndOffset = new Vector2(133, 2000);
            bpNew.lxBackgroundSprites = new List<SoG.LevelBlueprint.BackgroundSpriteBP>();
            bpNew.lxBackgroundSprites.Add(new SoG.LevelBlueprint.BackgroundSpriteBP("Bkg/Zone015_MountBloom/Giftgas03", new Vector2(0, 0)));
            bpNew.lxBackgroundSprites.Add(new SoG.LevelBlueprint.BackgroundSpriteBP("Bkg/Zone015_MountBloom/PhasingChallenge_Finale", v2BgrndOffset));
            bpNew.lxInvisibleWalls = lxScAll;
            // The bounds reach y 4000, covering content placed from the offset's y of 2000
            // downward.
            bpNew.recLevelBounds = new Rectangle(0, 0, 2006, 4000);

            // The base colour differs from the other rooms, but the 0.0f factor still makes it (0,
            // 0, 0, 0).
            Color colAmbientMountBloom1 = (new Color(7, 21, 31)) * 0.0f;

            bpNew.lxLevelPartitions.Add(new SoG.Level.LevelPartition(bpNew.recLevelBounds, false, SoG.Level.LevelPartition.ReverbSetting.Normal, colAmbientMountBloom1));

            // A tall strip, 11 by 39, at x 1833–1844 and y 272–311, unlike the flat strips
            // elsewhere. Spawn point 0 at (1823, 292) sits just left of it.
            bpNew.lxZoningFields.Add(new SoG.Level.ZoningField(new Rectangle(1833, 272, 11, 39), SoG.Level.ZoneEnum.MountBloom_PhasingChallenge_Donkey02, 1));
            // Finale-local coordinates shifted by the offset: (348 + 133, 1428 + 2000) gives a 50
            // by 13 strip at (481, 3428).
            bpNew.lxZoningFields.Add(new SoG.Level.ZoningField(new Rectangle(348 + (int)v2BgrndOffset.X, 1428 + (int)v2BgrndOffset.Y, 50, 13), SoG.Level.ZoneEnum.MountBloom_Poison01, 2));

            bpNew.av2SpawnPoint = new Vector2[5];
            bpNew.av2SpawnPoint[0] = new Vector2(1823, 292); //Spawn
            // (369, 1417) + (133, 2000) = (502, 3417), just above the strip to Poison01 at y 3428.
            // Poison01's field into this zone passes 1. Slots 2–4 keep Vector2.Zero.
            bpNew.av2SpawnPoint[1] = new Vector2(369, 1417) + v2BgrndOffset; //put at zone enter



            bpNew.dsv2ElmevoSpriteFiles["Bkg/Zone015_MountBloom/Giftgas03.gsf"] = Vector2.Zero;
            // The finale's .gsf is placed at the same offset as its background sprite, so the two
            // line up.
            bpNew.dsv2ElmevoSpriteFiles["Bkg/Zone015_MountBloom/PhasingChallengeFinale.gsf"] = v2BgrndOffset;



            //====================================================
            // This maps out the height
            int[] aiHeights = new int[2];
            aiHeights[0] = 0;
            aiHeights[1] = 60;
            bpNew.aiLayerDefaultHeight = aiHeights;
            float[] pafLayerHeight = new float[aiHeights.Length];

            for (int i = 0; i < aiHeights.Length; i++)                                                     // PLAYER HEIGHT
            {
                pafLayerHeight[i] = aiHeights[i];
            }
            afCurrentHeightLayers = pafLayerHeight;
            //====================================================


            // This configures the Layer the player is on when the zones starts
            int[] pnSpawnHeights = new int[6];
            pnSpawnHeights[0] = 1;
            pnSpawnHeights[1] = 1;
            pnSpawnHeights[2] = 1;
            pnSpawnHeights[3] = 1;
            pnSpawnHeights[4] = 1;
            pnSpawnHeights[5] = 1;
            bpNew.aiSpawnColliderLayer = pnSpawnHeights;



            bpNew.lxStaticLevelObjects = lxNewStaticObjects;
            bpNew.lxDynamicLevelObjects = lxNewDynamicObjects;


            return bpNew;
        }



        /// <summary>
        /// Builds the small 640 by 360 lobby between Poison01 and the first phasing intro room. It
        /// loads colliders from PhaseLobby.col and registers no .gsf file.
        /// </summary>
        public static SoG.LevelBlueprint GetZone_MountBloom_PhasingControlRoom()
        {
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;

            SoG.LevelBlueprint bpNew = new SoG.LevelBlueprint();

            //static level objects aren't implemented yet so just make empty lists
            List<SoG.LevelBlueprint.LevelObjectBlueprint> lxNewStaticObjects = new List<SoG.LevelBlueprint.LevelObjectBlueprint>();
            List<SoG.LevelBlueprint.LevelObjectBlueprint> lxNewDynamicObjects = new List<SoG.LevelBlueprint.LevelObjectBlueprint>();

            List<SoG.Collider> lxScAll = new List<SoG.Collider>();
            lxCurrentSC = lxScAll;

            bpNew.enZone = SoG.Level.ZoneEnum.MountBloom_PhasingControlRoom;
            bpNew.sDialogueFiles = "MtBloom";
            bpNew.enRegion = SoG.Level.WorldRegion.MtBloom;
            bpNew.sMenuBackground = "bg11_mtbloom";
            bpNew.sDefaultMusic = "MountBloom";



            bpNew.lxBackgroundSprites = new List<SoG.LevelBlueprint.BackgroundSpriteBP>();
            bpNew.lxBackgroundSprites.Add(new SoG.LevelBlueprint.BackgroundSpriteBP("Bkg/Zone015_MountBloom/PhaseLobby", new Vector2(0, 0)));
            bpNew.lxInvisibleWalls = lxScAll;
            bpNew.recLevelBounds = new Rectangle(0, 0, 640, 360);

            Color colAmbientMountBloom1 = (new Color(29, 55, 237)) * 0.0f;

            bpNew.lxLevelPartitions.Add(new SoG.Level.LevelPartition(bpNew.recLevelBounds, false, SoG.Level.LevelPartition.ReverbSetting.Normal, colAmbientMountBloom1));

            // Strip at x 303–350, y 317–329. Spawn point 0 at (326, 307) sits just above it, and
            // Poison01's field into this lobby passes 0.
            bpNew.lxZoningFields.Add(new SoG.Level.ZoningField(new Rectangle(303, 317, 47, 12), SoG.Level.ZoneEnum.MountBloom_Poison01, 1));
            // Strip at x 306–347, y 129–140. Spawn point 1 at (326, 152) sits just below it, and
            // Intro01's field back here passes 1.
            bpNew.lxZoningFields.Add(new SoG.Level.ZoningField(new Rectangle(306, 129, 41, 11), SoG.Level.ZoneEnum.MountBloom_PhasingChallenge_Intro01, 0));

            bpNew.av2SpawnPoint = new Vector2[5];
            bpNew.av2SpawnPoint[0] = new Vector2(326, 307); //Enter from above
            bpNew.av2SpawnPoint[1] = new Vector2(326, 152); //Put below in stairs



            // HERE STARTS ALL THE EXTERNAL .COL FILES TO LOAD 
            LoadCollidersFromFile("Bkg/Zone015_MountBloom/PhaseLobby.col", lxScAll, Vector2.Zero, 0);
            //====================================================
            // This maps out the height
            int[] aiHeights = new int[2];
            aiHeights[0] = 0;
            aiHeights[1] = 60;
            bpNew.aiLayerDefaultHeight = aiHeights;
            float[] pafLayerHeight = new float[aiHeights.Length];

            for (int i = 0; i < aiHeights.Length; i++)                                                     // PLAYER HEIGHT
            {
                pafLayerHeight[i] = aiHeights[i];
            }
            // Layer heights 0 and 60 become [0f, 60f] here, as in most rooms of this file.
            afCurrentHeightLayers = pafLayerHeight;
            //====================================================


            // This configures the Layer the player is on when the zones starts
            int[] pnSpawnHeights = new int[6];
            pnSpawnHeights[0] = 1;
            pnSpawnHeights[1] = 1;
            pnSpawnHeights[2] = 1;
            pnSpawnHeights[3] = 1;
            pnSpawnHeights[4] = 1;
            pnSpawnHeights[5] = 1;
            bpNew.aiSpawnColliderLayer = pnSpawnHeights;



            bpNew.lxStaticLevelObjects = lxNewStaticObjects;
            bpNew.lxDynamicLevelObjects = lxNewDynamicObjects;


            return bpNew;
        }



        /// <summary>
        /// Builds the first phasing intro room, linking up to Intro02 and down to the control room.
        /// It loads PhasingChallengeIntro01.col and a .gsf file at the origin.
        /// </summary>
        public static SoG.LevelBlueprint GetZone_MountBloom_PhasingChallenge_Intro01()
        {
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;

            SoG.LevelBlueprint bpNew = new SoG.LevelBlueprint();

            //static level objects aren't implemented yet so just make empty lists
            List<SoG.LevelBlueprint.LevelObjectBlueprint> lxNewStaticObjects = new List<SoG.LevelBlueprint.LevelObjectBlueprint>();
            List<SoG.LevelBlueprint.LevelObjectBlueprint> lxNewDynamicObjects = new List<SoG.LevelBlueprint.LevelObjectBlueprint>();

            List<SoG.Collider> lxScAll = new List<SoG.Collider>();
            lxCurrentSC = lxScAll;

            bpNew.enZone = SoG.Level.ZoneEnum.MountBloom_PhasingChallenge_Intro01;
            bpNew.sDialogueFiles = "MtBloom";
            bpNew.enRegion = SoG.Level.WorldRegion.MtBloom;
            bpNew.sMenuBackground = "bg11_mtbloom";
            bpNew.sDefaultMusic = "MountBloom";



            bpNew.lxBackgroundSprites = new List<SoG.LevelBlueprint.BackgroundSpriteBP>();
            bpNew.lxBackgroundSprites.Add(new SoG.LevelBlueprint.BackgroundSpriteBP("Bkg/Zone015_MountBloom/PhasingChallenge_Intro01", new Vector2(0, 0)));
            bpNew.lxInvisibleWalls = lxScAll;
            // The bounds extend 200 past the origin on the left and top: x runs from -200 to 640
            // and y from -200 to 407.
            bpNew.recLevelBounds = new Rectangle(-200, -200, 840, 607);

            Color colAmbientMountBloom1 = (new Color(29, 55, 237)) * 0.0f;

            bpNew.lxLevelPartitions.Add(new SoG.Level.LevelPartition(bpNew.recLevelBounds, false, SoG.Level.LevelPartition.ReverbSetting.Normal, colAmbientMountBloom1));

            // Strip at x 80–120, y 77–90. Spawn point 1 at (99, 101) sits just below it, and
            // Intro02's field back into this room passes 1.
            bpNew.lxZoningFields.Add(new SoG.Level.ZoningField(new Rectangle(80, 77, 40, 13), SoG.Level.ZoneEnum.MountBloom_PhasingChallenge_Intro02, 0));
            // Strip at x 302–355, y 367–380. Spawn point 0 at (328, 355) sits just above it.
            bpNew.lxZoningFields.Add(new SoG.Level.ZoningField(new Rectangle(302, 367, 53, 13), SoG.Level.ZoneEnum.MountBloom_PhasingControlRoom, 1));


            // Three slots here rather than five; slot 2 keeps Vector2.Zero.
            bpNew.av2SpawnPoint = new Vector2[3];
            bpNew.av2SpawnPoint[0] = new Vector2(328, 355); //Spawn
            bpNew.av2SpawnPoint[1] = new Vector2(99, 101); //put at zone bottom left



            // HERE STARTS ALL THE EXTERNAL .COL FILES TO LOAD 
            LoadCollidersFromFile("Bkg/Zone015_MountBloom/PhasingChallengeIntro01.col", lxScAll, Vector2.Zero, 0);
            bpNew.dsv2ElmevoSpriteFiles["Bkg/Zone015_MountBloom/PhasingChallengeIntro01.gsf"] = new Vector2(0, 0);
            //====================================================
            // This maps out the height
            int[] aiHeights = new int[2];
            aiHeights[0] = 0;
            aiHeights[1] = 60;
            bpNew.aiLayerDefaultHeight = aiHeights;
            float[] pafLayerHeight = new float[aiHeights.Length];

            for (int i = 0; i < aiHeights.Length; i++)                                                     // PLAYER HEIGHT
            {
                pafLayerHeight[i] = aiHeights[i];
            }
            afCurrentHeightLayers = pafLayerHeight;
            //====================================================


            // This configures the Layer the player is on when the zones starts
            int[] pnSpawnHeights = new int[6];
            pnSpawnHeights[0] = 1;
            pnSpawnHeights[1] = 1;
            pnSpawnHeights[2] = 1;
            pnSpawnHeights[3] = 1;
            pnSpawnHeights[4] = 1;
            pnSpawnHeights[5] = 1;
            // Still six layer entries, although only three spawn slots exist in this room.
            bpNew.aiSpawnColliderLayer = pnSpawnHeights;



            bpNew.lxStaticLevelObjects = lxNewStaticObjects;
            bpNew.lxDynamicLevelObjects = lxNewDynamicObjects;


            return bpNew;
        }



        /// <summary>
        /// Builds the second phasing intro room, with Intro01 reached through the bottom strip and
        /// Poison02 through the top strip. It loads PhasingChallengeIntro02.col and a .gsf file at
        /// the origin.
        /// </summary>
        public static SoG.LevelBlueprint GetZone_MountBloom_PhasingChallenge_Intro02()
        {

            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;

            SoG.LevelBlueprint bpNew = new SoG.LevelBlueprint();

            //static level objects aren't implemented yet so just make empty lists
            List<SoG.LevelBlueprint.LevelObjectBlueprint> lxNewStaticObjects = new List<SoG.LevelBlueprint.LevelObjectBlueprint>();
            List<SoG.LevelBlueprint.LevelObjectBlueprint> lxNewDynamicObjects = new List<SoG.LevelBlueprint.LevelObjectBlueprint>();

            List<SoG.Collider> lxScAll = new List<SoG.Collider>();
            lxCurrentSC = lxScAll;

            bpNew.enZone = SoG.Level.ZoneEnum.MountBloom_PhasingChallenge_Intro02;
            bpNew.sDialogueFiles = "MtBloom";
            bpNew.enRegion = SoG.Level.WorldRegion.MtBloom;
            bpNew.sMenuBackground = "bg11_mtbloom";
            bpNew.sDefaultMusic = "MountBloom";



            bpNew.lxBackgroundSprites = new List<SoG.LevelBlueprint.BackgroundSpriteBP>();
            bpNew.lxBackgroundSprites.Add(new SoG.LevelBlueprint.BackgroundSpriteBP("Bkg/Zone015_MountBloom/PhasingChallenge_Intro02", new Vector2(0, 0)));
            bpNew.lxInvisibleWalls = lxScAll;
            // x spans 0 to 840 and y spans -200 to 700.
            bpNew.recLevelBounds = new Rectangle(0, -200, 840, 900);

            Color colAmbientMountBloom1 = (new Color(29, 55, 237)) * 0.0f;

            bpNew.lxLevelPartitions.Add(new SoG.Level.LevelPartition(bpNew.recLevelBounds, false, SoG.Level.LevelPartition.ReverbSetting.Normal, colAmbientMountBloom1));

            // Strip at x 503–543, y 75–88. Spawn point 1 at (524, 94) sits just below it, and
            // Poison02's field into this room passes 1.
            bpNew.lxZoningFields.Add(new SoG.Level.ZoningField(new Rectangle(503, 75, 40, 13), SoG.Level.ZoneEnum.MountBloom_Poison02, 0));
            // Strip at x 512–565, y 677–690. Spawn point 0 at (537, 662) sits just above it, and
            // Intro01's field into this room passes 0.
            bpNew.lxZoningFields.Add(new SoG.Level.ZoningField(new Rectangle(512, 677, 53, 13), SoG.Level.ZoneEnum.MountBloom_PhasingChallenge_Intro01, 1));

            bpNew.av2SpawnPoint = new Vector2[3];
            bpNew.av2SpawnPoint[0] = new Vector2(537, 662); //Spawn
            bpNew.av2SpawnPoint[1] = new Vector2(524, 94); //put at zone bottom left



            // HERE STARTS ALL THE EXTERNAL .COL FILES TO LOAD 
            LoadCollidersFromFile("Bkg/Zone015_MountBloom/PhasingChallengeIntro02.col", lxScAll, Vector2.Zero, 0);
            bpNew.dsv2ElmevoSpriteFiles["Bkg/Zone015_MountBloom/PhasingChallengeIntro02.gsf"] = new Vector2(0, 0);
            //====================================================
            // This maps out the height
            int[] aiHeights = new int[2];
            aiHeights[0] = 0;
            aiHeights[1] = 60;
            bpNew.aiLayerDefaultHeight = aiHeights;
            float[] pafLayerHeight = new float[aiHeights.Length];

            for (int i = 0; i < aiHeights.Length; i++)                                                     // PLAYER HEIGHT
            {
                pafLayerHeight[i] = aiHeights[i];
            }
            // The shared field holds [0f, 60f] from here until the next builder resets it.
            afCurrentHeightLayers = pafLayerHeight;
            //====================================================


            // This configures the Layer the player is on when the zones starts
            int[] pnSpawnHeights = new int[6];
            pnSpawnHeights[0] = 1;
            pnSpawnHeights[1] = 1;
            pnSpawnHeights[2] = 1;
            pnSpawnHeights[3] = 1;
            pnSpawnHeights[4] = 1;
            pnSpawnHeights[5] = 1;
            bpNew.aiSpawnColliderLayer = pnSpawnHeights;



            bpNew.lxStaticLevelObjects = lxNewStaticObjects;
            bpNew.lxDynamicLevelObjects = lxNewDynamicObjects;


            return bpNew;
        }



        /// <summary>
        /// Builds a phasing test room whose zone value is MountBloom_PhasingChallenge_Room2. It
        /// adds no zoning fields and no .gsf file, and sets a single spawn point.
        /// </summary>
        public static SoG.LevelBlueprint GetZone_MountBloom_PhasingChallengeTestRoom2()
        {
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;

            SoG.LevelBlueprint bpNew = new SoG.LevelBlueprint();

            //static level objects aren't implemented yet so just make empty lists
            List<SoG.LevelBlueprint.LevelObjectBlueprint> lxNewStaticObjects = new List<SoG.LevelBlueprint.LevelObjectBlueprint>();
            List<SoG.LevelBlueprint.LevelObjectBlueprint> lxNewDynamicObjects = new List<SoG.LevelBlueprint.LevelObjectBlueprint>();

            List<SoG.Collider> lxScAll = new List<SoG.Collider>();
            lxCurrentSC = lxScAll;

            bpNew.enZone = SoG.Level.ZoneEnum.MountBloom_PhasingChallenge_Room2;
            bpNew.sDialogueFiles = "MtBloom";
            bpNew.enRegion = SoG.Level.WorldRegion.MtBloom;
            bpNew.sMenuBackground = "bg11_mtbloom";
            bpNew.sDefaultMusic = "MountBloom";



            bpNew.lxBackgroundSprites = new List<SoG.LevelBlueprint.BackgroundSpriteBP>();
            bpNew.lxBackgroundSprites.Add(new SoG.LevelBlueprint.BackgroundSpriteBP("Bkg/Zone015_MountBloom/PhasingChallengeTest2", new Vector2(0, 0)));
            bpNew.lxInvisibleWalls = lxScAll;
            // x spans 0 to 640 and y spans -60 to 320.
            bpNew.recLevelBounds = new Rectangle(0, -60, 640, 380);

            Color colAmbientMountBloom1 = (new Color(29, 55, 237)) * 0.0f;

            bpNew.lxLevelPartitions.Add(new SoG.Level.LevelPartition(bpNew.recLevelBounds, false, SoG.Level.LevelPartition.ReverbSetting.Normal, colAmbientMountBloom1));



            bpNew.av2SpawnPoint = new Vector2[3];
            // Only slot 0 is set; (23, 220) lies near the left edge of the 640-wide bounds, and
            // slots 1 and 2 keep Vector2.Zero.
            bpNew.av2SpawnPoint[0] = new Vector2(23, 220); //Spawn



            // HERE STARTS ALL THE EXTERNAL .COL FILES TO LOAD 
            LoadCollidersFromFile("Bkg/Zone015_MountBloom/PhasingChallengeTest2.col", lxScAll, Vector2.Zero, 0);
            //====================================================
            // This maps out the height
            int[] aiHeights = new int[2];
            aiHeights[0] = 0;
            aiHeights[1] = 60;
            bpNew.aiLayerDefaultHeight = aiHeights;
            float[] pafLayerHeight = new float[aiHeights.Length];

            for (int i = 0; i < aiHeights.Length; i++)                                                     // PLAYER HEIGHT
            {
                pafLayerHeight[i] = aiHeights[i];
            }
            // Set after PhasingChallengeTest2.col has been loaded, as in the other builders.
            afCurrentHeightLayers = pafLayerHeight;
            //====================================================


            // This configures the Layer the player is on when the zones starts
            int[] pnSpawnHeights = new int[6];
            pnSpawnHeights[0] = 1;
            pnSpawnHeights[1] = 1;
            pnSpawnHeights[2] = 1;
            pnSpawnHeights[3] = 1;
            pnSpawnHeights[4] = 1;
            pnSpawnHeights[5] = 1;
            bpNew.aiSpawnColliderLayer = pnSpawnHeights;



            bpNew.lxStaticLevelObjects = lxNewStaticObjects;
            bpNew.lxDynamicLevelObjects = lxNewDynamicObjects;


            // The returned blueprint's lxInvisibleWalls is the same list object that lxCurrentSC
            // still refers to.
            return bpNew;
        }
    }
}
