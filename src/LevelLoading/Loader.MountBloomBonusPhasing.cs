/*
 * Builds the level blueprints for eight Mount Bloom rooms, one static method per room, each
 * returning a new LevelBlueprint. Every method follows the same sequence. It resets the loader's
 * shared static fields and creates one collider list, which serves both as lxCurrentSC and as the
 * blueprint's invisible walls. It then fills in zone, region, audio, background, bounds,
 * partitions, exits and spawn points. It loads colliders from a .col file and ends by setting the
 * default height layers. The static fields are overwritten at the start of every method, so
 * anything reading them afterwards sees the state left by the most recent room built. The zoning
 * fields link the rooms to each other through spawn indices.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SoG;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace LevelLoading
{
    public partial class Loader
    {       
        /// <summary>
        /// Builds the first donkey phasing challenge room: a single 980 by 435 area with one exit
        /// to MountBloom_Poison02 and one to the second donkey room.
        /// </summary>
        public static LevelBlueprint GetZone_MountBloom_PhasingChallenge_Donkey01()
        {
            // Clears the height layers and collider offset left over from whatever room was built
            // before. afCurrentHeightLayers stays null until near the end of the method, which
            // includes the time LoadCollidersFromFile runs below.
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;
            LevelBlueprint lbp = new LevelBlueprint();
            List<LevelBlueprint.LevelObjectBlueprint> lxStaticLOBPs = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> lxDynamicLOBPs = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<Collider> lxLevelColliders = new List<Collider>();
            // lxCurrentSC and lbp.lxInvisibleWalls end up referring to the same list object.
            // Colliders appended through either reference, including those LoadCollidersFromFile
            // adds, therefore appear in the blueprint's invisible walls.
            lxCurrentSC = lxLevelColliders;

            lbp.enZone = Level.ZoneEnum.MountBloom_PhasingChallenge_Donkey01;
            lbp.sDialogueFiles = "MtBloom";
            lbp.enRegion = Level.WorldRegion.MtBloom;
            lbp.sMenuBackground = "bg11_mtbloom";
            lbp.sDefaultMusic = "MountBloom";


            lbp.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
            lbp.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP(
                "Bkg/Zone015_MountBloom/PhasingChallenge_DonkeyIntro", new Vector2(0, 0) ) );

            // Assigned before any colliders are loaded. This works only because the list is filled
            // in place afterwards rather than replaced by a new one.
            lbp.lxInvisibleWalls = lxLevelColliders;

            // The level spans x 0 to 980 and y 0 to 435, matching the single background sprite
            // placed at the origin.
            lbp.recLevelBounds = new Rectangle(0, 0, 980, 435);

            // XNA's Color-times-float operator scales all four channels, alpha included.
            // Multiplying by 0 therefore yields transparent black (0, 0, 0, 0), and the 29, 55,
            // 237 values do not survive into the result.
            Color colNoFogDefaultColor = new Color(29, 55, 237) * 0.00f;

            // One partition that covers exactly the level bounds, using normal reverb and the
            // fully transparent colour from above.
            lbp.lxLevelPartitions.Add(
                new Level.LevelPartition(lbp.recLevelBounds, false, Level.LevelPartition.ReverbSetting.Normal,
                    colNoFogDefaultColor));


            // The last argument is a spawn index in the destination room. For the field to
            // Donkey02, index 0 in Donkey02's array is (188, 906). That point lies inside the
            // x-span 161 to 214 of Donkey02's own field leading back here, so the player arrives
            // beside the return exit.
            lbp.lxZoningFields.Add(new Level.ZoningField(new Rectangle(810, 397, 52, 13), Level.ZoneEnum.MountBloom_Poison02, 1)); //1
            lbp.lxZoningFields.Add(new Level.ZoningField(new Rectangle(80, 155, 39, 12), Level.ZoneEnum.MountBloom_PhasingChallenge_Donkey02, 0)); //0


            // Three slots are allocated. The comments after each entry pair the spawn index with
            // the zoning field index it sits beside.
            lbp.av2SpawnPoint = new Vector2[3];
            lbp.av2SpawnPoint[0] = new Vector2(833, 383); //0             1
            lbp.av2SpawnPoint[1] = new Vector2(98, 173); //1            0

            // Colliders are read with a zero offset, matching the zero offset recorded for the
            // .gsf file on the next line, so both line up with the background drawn at the origin.
            LoadCollidersFromFile("Bkg/Zone015_MountBloom/PhasingChallengeDonkey1.col", lxLevelColliders, Vector2.Zero, 0);
            lbp.dsv2ElmevoSpriteFiles["Bkg/Zone015_MountBloom/PhasingChallengeDonkey1.gsf"] = new Vector2(0f, 0f);

            // Two height layers, 0 and 60. The same int array object is stored on the blueprint,
            // and a float copy is built from it.
            int[] aiDefaultHeights = new int[2] { 0, 60 };
            lbp.aiLayerDefaultHeight = aiDefaultHeights;
            float[] afDefaultHeights = new float[aiDefaultHeights.Length];

            // Copies each int into a separate float array: { 0, 60 } becomes { 0f, 60f }. Writing
            // to afDefaultHeights later leaves aiLayerDefaultHeight unchanged.
            for (int i = 0; i < aiDefaultHeights.Length; i++)
            {
                afDefaultHeights[i] = aiDefaultHeights[i];
            }

            // Left in the static field after the method returns. The next room builder resets it
            // to null at its start.
            afCurrentHeightLayers = afDefaultHeights;

            // Six entries, each selecting layer 1.
            lbp.aiSpawnColliderLayer = new int[6] { 1, 1, 1, 1, 1, 1 };

            // end of the roomloading

            // finalise the ZoneLoader stuffs
            lbp.lxStaticLevelObjects = lxStaticLOBPs;
            // Nothing in this method adds level objects, so both lists are handed over empty.
            lbp.lxDynamicLevelObjects = lxDynamicLOBPs;

            return lbp;
        }


        /// <summary>
        /// Builds the second donkey phasing challenge room, a tall 840 by 1000 area. It connects to
        /// MountBloom_Poison03 at the side and back to the first donkey room at the bottom.
        /// </summary>
        public static LevelBlueprint GetZone_MountBloom_PhasingChallenge_Donkey02()
        {
            // Same reset as every room builder here, discarding the static state left by the
            // previous call.
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;
            LevelBlueprint lbp = new LevelBlueprint();
            List<LevelBlueprint.LevelObjectBlueprint> lxStaticLOBPs = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> lxDynamicLOBPs = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<Collider> lxLevelColliders = new List<Collider>();
            // Shares the collider list with lbp.lxInvisibleWalls below, so LoadCollidersFromFile
            // fills the blueprint's walls directly.
            lxCurrentSC = lxLevelColliders;

            lbp.enZone = Level.ZoneEnum.MountBloom_PhasingChallenge_Donkey02;
            lbp.sDialogueFiles = "MtBloom";
            lbp.enRegion = Level.WorldRegion.MtBloom;
            lbp.sMenuBackground = "bg11_mtbloom";
            lbp.sDefaultMusic = "MountBloom";


            lbp.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
            lbp.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP(
                "Bkg/Zone015_MountBloom/PhasingChallenge_DonkeyMaster", new Vector2(0, 0)));

            lbp.lxInvisibleWalls = lxLevelColliders;

            // Bounds of x 0 to 840 and y 0 to 1000. The Donkey01 exit at y 914 to 927 lies near
            // the bottom edge.
            lbp.recLevelBounds = new Rectangle(0, 0, 840, 1000);

            Color colNoFogDefaultColor = new Color(29, 55, 237) * 0.00f;

            lbp.lxLevelPartitions.Add(
                new Level.LevelPartition(lbp.recLevelBounds, false, Level.LevelPartition.ReverbSetting.Normal,
                    colNoFogDefaultColor));


            // A narrow 12 by 37 side exit, at x 69 to 81 and y 204 to 241, leading to
            // MountBloom_Poison03.
            lbp.lxZoningFields.Add(new Level.ZoningField(new Rectangle(69, 204, 12, 37), Level.ZoneEnum.MountBloom_Poison03, 0)); //0
            // Sends the player to spawn 1 of Donkey01, which is (98, 173). That point sits just
            // below Donkey01's field to this room, which spans y 155 to 167 and x 80 to 119.
            lbp.lxZoningFields.Add(new Level.ZoningField(new Rectangle(161, 914, 53, 13), Level.ZoneEnum.MountBloom_PhasingChallenge_Donkey01, 1)); //1


            lbp.av2SpawnPoint = new Vector2[3];
            // Spawn 0 at (188, 906) lies just above this room's Donkey01 exit, which is where
            // Donkey01's exit with index 0 delivers the player.
            lbp.av2SpawnPoint[0] = new Vector2(188, 906); //0             1
            lbp.av2SpawnPoint[1] = new Vector2(88, 226); //1            0


            // Zero offset for both the collider file and the matching .gsf entry, as the
            // background is drawn at the origin.
            LoadCollidersFromFile("Bkg/Zone015_MountBloom/PhasingChallengeDonkey2.col", lxLevelColliders, Vector2.Zero, 0);
            lbp.dsv2ElmevoSpriteFiles["Bkg/Zone015_MountBloom/PhasingChallengeDonkey2.gsf"] = new Vector2(0f, 0f);

            // The same two default layer heights, 0 and 60, used by every room in this file.
            int[] aiDefaultHeights = new int[2] { 0, 60 };
            lbp.aiLayerDefaultHeight = aiDefaultHeights;
            float[] afDefaultHeights = new float[aiDefaultHeights.Length];

            for (int i = 0; i < aiDefaultHeights.Length; i++)
            {
                afDefaultHeights[i] = aiDefaultHeights[i];
            }

            // Remains set after return until the next room builder nulls it.
            afCurrentHeightLayers = afDefaultHeights;

            lbp.aiSpawnColliderLayer = new int[6] { 1, 1, 1, 1, 1, 1 };

            // end of the roomloading

            // finalise the ZoneLoader stuffs
            lbp.lxStaticLevelObjects = lxStaticLOBPs;
            // Both level object lists are returned empty.
            lbp.lxDynamicLevelObjects = lxDynamicLOBPs;

            return lbp;
        }


        /// <summary>
        /// Builds a decorative room whose bounds start left of the origin. It has exits on its left
        /// and right sides, to MountBloom_BotLeft and MountBloom_TopRight.
        /// </summary>
        public static LevelBlueprint GetZone_MountBloom_DecorativeRoom()
        {
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;
            LevelBlueprint lbp = new LevelBlueprint();
            List<LevelBlueprint.LevelObjectBlueprint> lxStaticLOBPs = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> lxDynamicLOBPs = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<Collider> lxLevelColliders = new List<Collider>();
            // The collider list is shared with lbp.lxInvisibleWalls by reference.
            lxCurrentSC = lxLevelColliders;

            lbp.enZone = Level.ZoneEnum.MountBloom_DecorativeRoom;
            lbp.sDialogueFiles = "MtBloom";
            lbp.enRegion = Level.WorldRegion.MtBloom;
            lbp.sMenuBackground = "bg11_mtbloom";
            lbp.sDefaultMusic = "MountBloom";


            lbp.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
            lbp.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone015_MountBloom/DecorativeMap", new Vector2(0, 0)));

            lbp.lxInvisibleWalls = lxLevelColliders;

            // Spans x -200 to 640 and y 0 to 360, while the background sprite is placed at (0, 0).
            lbp.recLevelBounds = new Rectangle(-200, 0, 840, 360);

            Color colNoFogDefaultColor = new Color(29, 55, 237) * 0.00f;

            lbp.lxLevelPartitions.Add(
                new Level.LevelPartition(lbp.recLevelBounds, false, Level.LevelPartition.ReverbSetting.Normal,
                    colNoFogDefaultColor));





            // Both exits are 10 by 37 strips at the same height, y 226 to 263: the right one at x
            // 599 to 609 and the left one at x 31 to 41. Spawn 0 at (591, 248) is just inside the
            // right strip, and spawn 1 at (48, 246) is just inside the left one.
            lbp.lxZoningFields.Add(new Level.ZoningField(new Rectangle(599, 226, 10, 37), Level.ZoneEnum.MountBloom_TopRight, 3)); //3
            lbp.lxZoningFields.Add(new Level.ZoningField(new Rectangle(31, 226, 10, 37), Level.ZoneEnum.MountBloom_BotLeft, 4)); //4



            lbp.av2SpawnPoint = new Vector2[5];
            lbp.av2SpawnPoint[0] = new Vector2(591, 248); //3
            lbp.av2SpawnPoint[1] = new Vector2(48, 246); //4



            // Colliders and the .gsf entry both use a zero offset, even though the bounds begin at
            // x -200.
            LoadCollidersFromFile("Bkg/Zone015_MountBloom/DecorativeMap.col", lxLevelColliders, Vector2.Zero, 0);
            lbp.dsv2ElmevoSpriteFiles["Bkg/Zone015_MountBloom/DecorativeMap.gsf"] = new Vector2(0f, 0f);

            int[] aiDefaultHeights = new int[2] { 0, 60 };
            lbp.aiLayerDefaultHeight = aiDefaultHeights;
            float[] afDefaultHeights = new float[aiDefaultHeights.Length];

            for (int i = 0; i < aiDefaultHeights.Length; i++)
            {
                afDefaultHeights[i] = aiDefaultHeights[i];
            }

            // Leaves the height layers { 0f, 60f } in the static field after this room is built.
            afCurrentHeightLayers = afDefaultHeights;

            lbp.aiSpawnColliderLayer = new int[6] { 1, 1, 1, 1, 1, 1 };

            // end of the roomloading

            // finalise the ZoneLoader stuffs
            lbp.lxStaticLevelObjects = lxStaticLOBPs;
            lbp.lxDynamicLevelObjects = lxDynamicLOBPs;

            return lbp;
        }             

        /// <summary>
        /// Builds the first spark bonus room, 640 by 1842 and offset 100 to the right. No zoning
        /// field is added in this method, unlike the other rooms here.
        /// </summary>
        public static LevelBlueprint GetZone_MountBloom_BonusPhasing_SparkFiesta()
        {
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;
            LevelBlueprint lbp = new LevelBlueprint();
            List<LevelBlueprint.LevelObjectBlueprint> lxStaticLOBPs = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> lxDynamicLOBPs = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<Collider> lxLevelColliders = new List<Collider>();
            // Aliases the collider list that becomes the invisible walls below.
            lxCurrentSC = lxLevelColliders;

            lbp.enZone = Level.ZoneEnum.MountBloom_BonusPhasing_SparkFiesta;
            lbp.sDialogueFiles = "MtBloom";
            lbp.enRegion = Level.WorldRegion.MtBloom;
            lbp.sMenuBackground = "bg11_mtbloom";
            lbp.sDefaultMusic = "MountBloom";


            lbp.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>
            {
                    new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone015_MountBloom/PhasingBonus_SparkFiesta", new Vector2(0, 0))
            };

            lbp.lxInvisibleWalls = lxLevelColliders;

            // Covers x 100 to 740 and y 0 to 1842, so the only partition also starts at x 100.
            lbp.recLevelBounds = new Rectangle(100, 0, 640, 1842);

            Color colNoFogDefaultColor = new Color(29, 55, 237) * 0.00f;

            lbp.lxLevelPartitions.Add(
                new Level.LevelPartition(lbp.recLevelBounds, false, Level.LevelPartition.ReverbSetting.Normal,
                    colNoFogDefaultColor));



            lbp.av2SpawnPoint = new Vector2[3];
            // The same coordinates as spawn 0 of the MK2 variant, near the bottom of a level 1842
            // high.
            lbp.av2SpawnPoint[0] = new Vector2(221, 1801);
            lbp.av2SpawnPoint[1] = new Vector2(88, 226);

            // Colliders are loaded, but no .gsf entry is added to dsv2ElmevoSpriteFiles, unlike
            // the other rooms here.
            LoadCollidersFromFile("Bkg/Zone015_MountBloom/PhasingBonus_SparkFiesta.col", lxLevelColliders, Vector2.Zero, 0);
            
            // The standard two-layer default heights, converted to floats below.
            int[] aiDefaultHeights = new int[2] { 0, 60 };
            lbp.aiLayerDefaultHeight = aiDefaultHeights;
            float[] afDefaultHeights = new float[aiDefaultHeights.Length];

            for (int i = 0; i < aiDefaultHeights.Length; i++)
            {
                afDefaultHeights[i] = aiDefaultHeights[i];
            }

            // Stored in the shared static field, replacing the null set at the start of the
            // method.
            afCurrentHeightLayers = afDefaultHeights;

            lbp.aiSpawnColliderLayer = new int[6] { 1, 1, 1, 1, 1, 1 };

            // end of the roomloading

            // finalise the ZoneLoader stuffs
            lbp.lxStaticLevelObjects = lxStaticLOBPs;
            // No level objects are created, so both lists stay empty.
            lbp.lxDynamicLevelObjects = lxDynamicLOBPs;

            return lbp;
        }     
        
        /// <summary>
        /// Builds the second spark bonus room, 2000 by 1842, whose one exit at the bottom leads to
        /// the bonus main room.
        /// </summary>
        public static LevelBlueprint GetZone_MountBloom_BonusPhasing_SparkFiestaMK2()
        {
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;
            LevelBlueprint lbp = new LevelBlueprint();
            List<LevelBlueprint.LevelObjectBlueprint> lxStaticLOBPs = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> lxDynamicLOBPs = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<Collider> lxLevelColliders = new List<Collider>();
            // Colliders loaded below land in the blueprint's invisible walls through this shared
            // list.
            lxCurrentSC = lxLevelColliders;

            lbp.enZone = Level.ZoneEnum.MountBloom_BonusPhasing_SparkFiestaMK2;
            lbp.sDialogueFiles = "MtBloom";
            lbp.enRegion = Level.WorldRegion.MtBloom;
            lbp.sMenuBackground = "bg11_mtbloom";
            lbp.sDefaultMusic = "MountBloom";


            lbp.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>
            {
                new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone015_MountBloom/PhasingBonus_SparkFiestaMK2", new Vector2(0, 0))
            };

            lbp.lxInvisibleWalls = lxLevelColliders;

            // Bounds of x 0 to 2000 and y 0 to 1842, with one partition of the same size.
            lbp.recLevelBounds = new Rectangle(0, 0, 2000, 1842);

            Color colNoFogDefaultColor = new Color(29, 55, 237) * 0.00f;

            lbp.lxLevelPartitions.Add(
                new Level.LevelPartition(lbp.recLevelBounds, false, Level.LevelPartition.ReverbSetting.Normal,
                    colNoFogDefaultColor));



            // The single exit spans x 193 to 251 and y 1822 to 1835. It sends the player to
            // MainRoom's spawn 1 at (882, 297), which sits just below MainRoom's field to this
            // room at y 276 to 288.
            lbp.lxZoningFields.Add(new Level.ZoningField(new Rectangle(193, 1822, 58, 13), Level.ZoneEnum.MountBloom_BonusPhasing_MainRoom, 1)); //1



            lbp.av2SpawnPoint = new Vector2[3];
            // Spawn 0 at (221, 1801) stands just above this room's exit strip. MainRoom's field to
            // this room passes index 0, so arrivals land here.
            lbp.av2SpawnPoint[0] = new Vector2(221, 1801);
            lbp.av2SpawnPoint[1] = new Vector2(88, 226);

            // Zero offset for the collider file and for the .gsf entry on the next line.
            LoadCollidersFromFile("Bkg/Zone015_MountBloom/PhasingBonus_SparkFiestaMK2.col", lxLevelColliders, Vector2.Zero, 0);
            lbp.dsv2ElmevoSpriteFiles["Bkg/Zone015_MountBloom/PhasingBonus_SparkFiestaMK2.gsf"] = new Vector2(0f, 0f);

            int[] aiDefaultHeights = new int[2] { 0, 60 };
            lbp.aiLayerDefaultHeight = aiDefaultHeights;
            float[] afDefaultHeights = new float[aiDefaultHeights.Length];

            for (int i = 0; i < aiDefaultHeights.Length; i++)
            {
                afDefaultHeights[i] = aiDefaultHeights[i];
            }

            // Static height layers are set after the colliders are loaded.
            afCurrentHeightLayers = afDefaultHeights;

            lbp.aiSpawnColliderLayer = new int[6] { 1, 1, 1, 1, 1, 1 };

            // end of the roomloading

            // finalise the ZoneLoader stuffs
            lbp.lxStaticLevelObjects = lxStaticLOBPs;
            lbp.lxDynamicLevelObjects = lxDynamicLOBPs;

            return lbp;
        }

        /// <summary>
        /// Builds the bonus main room, 2000 by 1075, which joins the bonus lobby below and the MK2
        /// spark room above.
        /// </summary>
        public static LevelBlueprint GetZone_MountBloom_BonusPhasing_MainRoom()
        {
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;
            LevelBlueprint lbp = new LevelBlueprint();
            List<LevelBlueprint.LevelObjectBlueprint> lxStaticLOBPs = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> lxDynamicLOBPs = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<Collider> lxLevelColliders = new List<Collider>();
            // The same list object becomes lbp.lxInvisibleWalls.
            lxCurrentSC = lxLevelColliders;

            lbp.enZone = Level.ZoneEnum.MountBloom_BonusPhasing_MainRoom;
            lbp.sDialogueFiles = "MtBloom";
            lbp.enRegion = Level.WorldRegion.MtBloom;
            lbp.sMenuBackground = "bg11_mtbloom";
            lbp.sDefaultMusic = "MountBloom";


            lbp.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>
                {
                        new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone015_MountBloom/PhasingBonus_MainRoom",
                            new Vector2(0, 0))
                };

            lbp.lxInvisibleWalls = lxLevelColliders;

            // The single partition matches these bounds of x 0 to 2000 and y 0 to 1075.
            lbp.recLevelBounds = new Rectangle(0, 0, 2000, 1075);

            Color colNoFogDefaultColor = new Color(29, 55, 237) * 0.00f;

            lbp.lxLevelPartitions.Add(
                new Level.LevelPartition(lbp.recLevelBounds, false, Level.LevelPartition.ReverbSetting.Normal,
                    colNoFogDefaultColor));



            // The field at x 864 to 903 and y 276 to 288 leads to MK2 spawn 0, at (221, 1801).
            lbp.lxZoningFields.Add(new Level.ZoningField(new Rectangle(864, 276, 39, 12), Level.ZoneEnum.MountBloom_BonusPhasing_SparkFiestaMK2, 0)); //0
            // The field at x 881 to 932 and y 722 to 736 leads to Lobby spawn 1, at (319, 148).
            // That point is just below the Lobby's own exit to this room, which spans y 129 to
            // 140.
            lbp.lxZoningFields.Add(new Level.ZoningField(new Rectangle(881, 722, 51, 14), Level.ZoneEnum.MountBloom_BonusPhasing_Lobby, 1)); //1



            lbp.av2SpawnPoint = new Vector2[3];
            // Spawn 0 at (902, 701) is just above the Lobby exit. Spawn 1 at (882, 297) is just
            // below the MK2 exit.
            lbp.av2SpawnPoint[0] = new Vector2(902, 701); //0             1
            lbp.av2SpawnPoint[1] = new Vector2(882, 297); //1            0

            // Colliders and the .gsf entry both sit at the origin.
            LoadCollidersFromFile("Bkg/Zone015_MountBloom/PhasingBonus_MainRoom.col", lxLevelColliders, Vector2.Zero, 0);
            lbp.dsv2ElmevoSpriteFiles["Bkg/Zone015_MountBloom/PhasingBonus_MainRoom.gsf"] = new Vector2(0f, 0f);

            int[] aiDefaultHeights = new int[2] { 0, 60 };
            lbp.aiLayerDefaultHeight = aiDefaultHeights;
            float[] afDefaultHeights = new float[aiDefaultHeights.Length];

            for (int i = 0; i < aiDefaultHeights.Length; i++)
            {
                afDefaultHeights[i] = aiDefaultHeights[i];
            }

            // The float height layers remain in the static field after return.
            afCurrentHeightLayers = afDefaultHeights;

            lbp.aiSpawnColliderLayer = new int[6] { 1, 1, 1, 1, 1, 1 };

            // end of the roomloading

            // finalise the ZoneLoader stuffs
            lbp.lxStaticLevelObjects = lxStaticLOBPs;
            lbp.lxDynamicLevelObjects = lxDynamicLOBPs;

            return lbp;
        }


        

        /// <summary>
        /// Builds a room made of two separate areas in one coordinate space. A crossroads sits at
        /// the origin and a second area is shifted 1000 to the right. Two phasing fields move the
        /// player between the areas, and two zoning fields leave the room.
        /// </summary>
        public static LevelBlueprint GetZone_MountBloom_PrePoisonRoom()
        {
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;
            LevelBlueprint lbp = new LevelBlueprint();
            List<LevelBlueprint.LevelObjectBlueprint> lxStaticLOBPs = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> lxDynamicLOBPs = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<Collider> lxLevelColliders = new List<Collider>();
            // One shared collider list receives the colliders of both areas, since
            // LoadCollidersFromFile is called twice with the same list.
            lxCurrentSC = lxLevelColliders;

            lbp.enZone = Level.ZoneEnum.MountBloom_PrePoisonRoom;
            lbp.sDialogueFiles = "MtBloom";
            lbp.enRegion = Level.WorldRegion.MtBloom;
            lbp.sMenuBackground = "bg11_mtbloom";
            lbp.sDefaultMusic = "MountBloom";


            // The second sprite's offset of (1000, 0) matches the offset passed for PoisonTroll's
            // colliders and .gsf entry further down. All three must move together to keep the area
            // aligned.
            lbp.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>
                {
                        new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone015_MountBloom/PoisonCrossroads",
                            new Vector2(0, 0)),
                            new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone015_MountBloom/PoisonFest",
                            new Vector2(1000, 0))
                };

            lbp.lxInvisibleWalls = lxLevelColliders;

            Color colNoFogDefaultColor = new Color(29, 55, 237) * 0.00f;
            // Covers only the first area, x 0 to 640 and y 0 to 360.
            lbp.recLevelBounds = new Rectangle(0, 0, 640, 360);

            lbp.lxLevelPartitions.Add(
                new Level.LevelPartition(lbp.recLevelBounds, false, Level.LevelPartition.ReverbSetting.Normal,
                    colNoFogDefaultColor));

            // The second area has its own partition, spanning x 1000 to 1900 and y 0 to 1190, with
            // a gap of x 640 to 1000 between the two areas.
            lbp.lxLevelPartitions.Add(
                new Level.LevelPartition(new Rectangle(1000, 0, 900, 1190), false, Level.LevelPartition.ReverbSetting.Normal,
                    colNoFogDefaultColor));

            // The bottom exit to MountBloom_TopRight passes spawn index 2. The top exit to
            // MountBloom_Poison01 passes index 0.
            lbp.lxZoningFields.Add(new Level.ZoningField(new Rectangle(299, 345, 55, 13), Level.ZoneEnum.MountBloom_TopRight, 2)); //2
            lbp.lxZoningFields.Add(new Level.ZoningField(new Rectangle(396, 92, 34, 12), Level.ZoneEnum.MountBloom_Poison01, 0)); //0

            // The target is (1000, 0) + (585, 652) = (1585, 652) in the second area, just below
            // the return phasing field there, which spans x 1568 to 1601 and y 630 to 643.
            lbp.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(213, 94, 35, 7), 
                new Vector2(1000, 0) + new Vector2(585, 652), 1, 2));
            // Sends the player back to (231, 111), just below the first phasing field at x 213 to
            // 248 and y 94 to 101.
            lbp.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(1568, 630, 33, 13), 
                new Vector2(231 + 0, 0 + 111) , 1, 2));



            lbp.av2SpawnPoint = new Vector2[3];
            lbp.av2SpawnPoint[0] = new Vector2(324, 334);
            lbp.av2SpawnPoint[1] = new Vector2(411, 110);
            // Spawn 2 at (232, 110) is one unit from the second phasing field's target of (231,
            // 111).
            lbp.av2SpawnPoint[2] = new Vector2(232, 110);

            // The first area's colliders and .gsf are placed with a zero offset.
            LoadCollidersFromFile("Bkg/Zone015_MountBloom/Crossroads.col", lxLevelColliders, Vector2.Zero, 0);
            lbp.dsv2ElmevoSpriteFiles["Bkg/Zone015_MountBloom/Crossroads.gsf"] = new Vector2(0f, 0f);

            // Appends the second area's colliders to the same list, shifted by (1000, 0) so they
            // match its sprite and partition.
            LoadCollidersFromFile("Bkg/Zone015_MountBloom/PoisonTroll.col", lxLevelColliders, new Vector2(1000, 0), 0);
            lbp.dsv2ElmevoSpriteFiles["Bkg/Zone015_MountBloom/PoisonTroll.gsf"] = new Vector2(1000f, 0f);

            int[] aiDefaultHeights = new int[2] { 0, 60 };
            lbp.aiLayerDefaultHeight = aiDefaultHeights;
            float[] afDefaultHeights = new float[aiDefaultHeights.Length];

            for (int i = 0; i < aiDefaultHeights.Length; i++)
            {
                afDefaultHeights[i] = aiDefaultHeights[i];
            }

            // The two-layer heights apply to the room as a whole and are stored after both
            // collider files are loaded.
            afCurrentHeightLayers = afDefaultHeights;

            lbp.aiSpawnColliderLayer = new int[6] { 1, 1, 1, 1, 1, 1 };

            // end of the roomloading

            // finalise the ZoneLoader stuffs
            lbp.lxStaticLevelObjects = lxStaticLOBPs;
            lbp.lxDynamicLevelObjects = lxDynamicLOBPs;

            return lbp;
        }


        /// <summary>
        /// Builds the 640 by 360 bonus lobby, which links MountBloom_BotLeft at the bottom to the
        /// bonus main room at the top.
        /// </summary>
        public static LevelBlueprint GetZone_MountBloom_BonusPhasing_Lobby()
        {
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;
            LevelBlueprint lbp = new LevelBlueprint();
            List<LevelBlueprint.LevelObjectBlueprint> lxStaticLOBPs = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> lxDynamicLOBPs = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<Collider> lxLevelColliders = new List<Collider>();
            // Colliders loaded below go straight into the blueprint's invisible walls through this
            // shared list.
            lxCurrentSC = lxLevelColliders;

            lbp.enZone = Level.ZoneEnum.MountBloom_BonusPhasing_Lobby;
            lbp.sDialogueFiles = "MtBloom";
            lbp.enRegion = Level.WorldRegion.MtBloom;
            lbp.sMenuBackground = "bg11_mtbloom";
            lbp.sDefaultMusic = "MountBloom";


            lbp.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>
                {
                        new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone015_MountBloom/PhasingBonus_Lobby",
                            new Vector2(0, 0))
                };

            lbp.lxInvisibleWalls = lxLevelColliders;

            Color colNoFogDefaultColor = new Color(29, 55, 237) * 0.00f;
            lbp.recLevelBounds = new Rectangle(0, 0, 640, 360);

            lbp.lxLevelPartitions.Add(
                new Level.LevelPartition(lbp.recLevelBounds, false, Level.LevelPartition.ReverbSetting.Normal,
                    colNoFogDefaultColor));

            // The bottom exit at x 304 to 358 and y 335 to 348 passes spawn index 5 to
            // MountBloom_BotLeft.
            lbp.lxZoningFields.Add(new Level.ZoningField(new Rectangle(304, 335, 54, 13), Level.ZoneEnum.MountBloom_BotLeft, 5)); //5
            // The top exit sends the player to MainRoom's spawn 0 at (902, 701), next to
            // MainRoom's exit back to this lobby.
            lbp.lxZoningFields.Add(new Level.ZoningField(new Rectangle(306, 129, 41, 11),
                Level.ZoneEnum.MountBloom_BonusPhasing_MainRoom, 0)); //0

            lbp.av2SpawnPoint = new Vector2[5];
            // Spawn 0 at (330, 321) is above the bottom exit. Spawn 1 at (319, 148) is below the
            // top exit, where MainRoom's index 1 delivers the player.
            lbp.av2SpawnPoint[0] = new Vector2(330, 321);
            lbp.av2SpawnPoint[1] = new Vector2(319, 148);

            // Zero offset for the collider file and the .gsf entry, matching the background at the
            // origin.
            LoadCollidersFromFile("Bkg/Zone015_MountBloom/PhasingBonus_Lobby.col", lxLevelColliders, Vector2.Zero, 0);
            lbp.dsv2ElmevoSpriteFiles["Bkg/Zone015_MountBloom/PhasingBonus_Lobby.gsf"] = new Vector2(0f, 0f);

            int[] aiDefaultHeights = new int[2] { 0, 60 };
            lbp.aiLayerDefaultHeight = aiDefaultHeights;
            float[] afDefaultHeights = new float[aiDefaultHeights.Length];

            for (int i = 0; i < aiDefaultHeights.Length; i++)
            {
                afDefaultHeights[i] = aiDefaultHeights[i];
            }

            // Replaces the null height layers set at the start. They stay in place until the next
            // room builder runs.
            afCurrentHeightLayers = afDefaultHeights;

            lbp.aiSpawnColliderLayer = new int[6] { 1, 1, 1, 1, 1, 1 };

            // end of the roomloading

            // finalise the ZoneLoader stuffs
            lbp.lxStaticLevelObjects = lxStaticLOBPs;
            // Both level object lists go out empty.
            lbp.lxDynamicLevelObjects = lxDynamicLOBPs;

            return lbp;
        }


    }
}
