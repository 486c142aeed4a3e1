/*
 * Builds the LevelBlueprint for each of five zones: three ghost ship rooms, an endgame arena and a
 * roguelike tryout zone. Every method follows the same sequence. It resets the static loader
 * state, makes a fresh collider list and publishes it through lxCurrentSC, then fills in metadata,
 * bounds, exits and spawn points. Where a .col file exists it loads colliders into that list, and
 * finally it copies the layer heights into afCurrentHeightLayers. The blueprint's lxInvisibleWalls
 * and lxCurrentSC are the same list object, so colliders loaded after the assignment show up in
 * the returned blueprint. Each call overwrites the static fields set by the previous one, so they
 * always describe the zone built last.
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
        /// Stair room with two exits, one to GhostShip_F3Boss and one to
        /// GhostShip_F4CaptainQuarters. No collider file is loaded here, so the invisible-wall list
        /// this method hands back stays empty.
        /// </summary>
        public static LevelBlueprint GetZone_GhostShip_F3StairsUp()
        {
            // Clears static state left over from whichever zone was built before, so stale height
            // layers or a collider offset cannot leak into this zone.
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;

            LevelBlueprint lbpCurrent = new LevelBlueprint();
            List<LevelBlueprint.LevelObjectBlueprint> lxBPStatObj = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> lxBPDynObj = new List<LevelBlueprint.LevelObjectBlueprint>();
            #region Zone Metadata, Colliders, Level Bounds
            List<Collider> lxSC = new List<Collider>();
            // Assigns the list by reference, so anything later added through lxCurrentSC lands in
            // lxSC and therefore in lbpCurrent.lxInvisibleWalls.
            lxCurrentSC = lxSC;

            lbpCurrent.enZone = Level.ZoneEnum.GhostShip_F3StairsUp;
            lbpCurrent.sDialogueFiles = "GhostShip";
            
            lbpCurrent.enRegion = Level.WorldRegion.GhostShip;
            
            lbpCurrent.sMenuBackground = "bg14_ghostshipA";


            lbpCurrent.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
            lbpCurrent.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone018_GhostShip/Floor03_Room05BStairsUp", new Vector2(0, 0)));
            lbpCurrent.sDefaultMusic = "GhostShip";
            lbpCurrent.lxInvisibleWalls = lxSC;
            lbpCurrent.recLevelBounds = new Microsoft.Xna.Framework.Rectangle(0, 0, 640, 360);
            // A single partition spans the whole 640x360 bounds, so the entire room shares the
            // Normal reverb setting.
            lbpCurrent.lxLevelPartitions.Add(new Level.LevelPartition(lbpCurrent.recLevelBounds, false, Level.LevelPartition.ReverbSetting.Normal));
            // Rectangle takes x, y, width and height, so this exit covers x 284 to 363 and y 316
            // to 325 along the bottom edge of the 360-high room.
            lbpCurrent.lxZoningFields.Add(new Level.ZoningField(new Rectangle(284, 316, 79, 9), Level.ZoneEnum.GhostShip_F3Boss, 1));
            lbpCurrent.lxZoningFields.Add(new Level.ZoningField(new Rectangle(297, 91, 63, 11), Level.ZoneEnum.GhostShip_F4CaptainQuarters, 0));
            // The array has five slots, but only indices 0 to 2 are assigned below; the other
            // slots keep the Vector2 default of (0, 0).
            lbpCurrent.av2SpawnPoint = new Vector2[5];
            lbpCurrent.av2SpawnPoint[0] = new Vector2(319, 240);
            lbpCurrent.av2SpawnPoint[1] = new Vector2(319, 303);
            lbpCurrent.av2SpawnPoint[2] = new Vector2(328, 110);
            // The blueprint keeps this int array itself, while afCurrentHeightLayers gets a
            // separate float copy, so {0, 400} becomes {0f, 400f}. Changing one array afterwards
            // does not change the other.
            int[] ai = { 0, 400 };
            lbpCurrent.aiLayerDefaultHeight = ai;
            afCurrentHeightLayers = new float[ai.Length];
            int i = 0;
            for (i = 0; i < ai.Length; i++)
                afCurrentHeightLayers[i] = ai[i];


            // All six entries are set to layer 1.
            lbpCurrent.aiSpawnColliderLayer = new int[6] { 1, 1, 1, 1, 1, 1 };
            #endregion
            #region Preload Content, zone bp item listing
            // Both object lists are still empty when attached, so this zone declares no static or
            // dynamic level objects.
            lbpCurrent.lxStaticLevelObjects = lxBPStatObj;
            lbpCurrent.lxDynamicLevelObjects = lxBPDynObj;

            #endregion
            return lbpCurrent;
        }

        /// <summary>
        /// Captain's room, linking to GhostShip_F3LockedRoom and GhostShip_F4OutOnDeck. Unlike the
        /// stair room, it sets sDefaultMusic to an empty string and loads its walls from a collider
        /// file.
        /// </summary>
        public static LevelBlueprint GetZone_GhostShip_F4CaptainQuarters()
        {
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;

            LevelBlueprint lbpCurrent = new LevelBlueprint();
            List<LevelBlueprint.LevelObjectBlueprint> lxBPStatObj = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> lxBPDynObj = new List<LevelBlueprint.LevelObjectBlueprint>();

            #region Zone Metadata, Colliders, Level Bounds
            List<Collider> lxSC = new List<Collider>();
            lxCurrentSC = lxSC;

            lbpCurrent.enZone = Level.ZoneEnum.GhostShip_F4CaptainQuarters;
            lbpCurrent.sDialogueFiles = "GhostShip";
            
            lbpCurrent.enRegion = Level.WorldRegion.GhostShip;
            
            lbpCurrent.sMenuBackground = "bg14_ghostshipA";


            lbpCurrent.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
            lbpCurrent.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone018_GhostShip/Floor03_Room06Captain", new Vector2(0, 0)));
            lbpCurrent.sDefaultMusic = "";
            lbpCurrent.lxInvisibleWalls = lxSC;
            lbpCurrent.recLevelBounds = new Microsoft.Xna.Framework.Rectangle(0, 0, 640, 360);
            lbpCurrent.lxLevelPartitions.Add(new Level.LevelPartition(lbpCurrent.recLevelBounds, false, Level.LevelPartition.ReverbSetting.Normal));
            lbpCurrent.lxZoningFields.Add(new Level.ZoningField(new Rectangle(286, 340, 53, 7), Level.ZoneEnum.GhostShip_F3LockedRoom, 1));
            lbpCurrent.lxZoningFields.Add(new Level.ZoningField(new Rectangle(466, 177, 8, 35), Level.ZoneEnum.GhostShip_F4OutOnDeck, 0));
            // Five slots again; only indices 0 and 1 receive positions.
            lbpCurrent.av2SpawnPoint = new Vector2[5];

            lbpCurrent.av2SpawnPoint[0] = new Vector2(313, 334);
            lbpCurrent.av2SpawnPoint[1] = new Vector2(461, 196);

            // Must run after lxCurrentSC is pointed at lxSC above, otherwise the colliders would
            // go into the previous zone's list instead of this blueprint. The offset passed is
            // zero, matching the reset v2CurrentColliderOffset.
            Loader.LoadCollidersFromFile("Bkg/Zone018_GhostShip/Floor03_Room06Captain.col", lxCurrentSC, Vector2.Zero, 0);
            
            int[] ai = { 0, 400 };
            lbpCurrent.aiLayerDefaultHeight = ai;
            afCurrentHeightLayers = new float[ai.Length];
            int i = 0;
            for (i = 0; i < ai.Length; i++)
                afCurrentHeightLayers[i] = ai[i];


            lbpCurrent.aiSpawnColliderLayer = new int[6] { 1, 1, 1, 1, 1, 1 };
            #endregion

            #region Preload Content, zone bp item listing
                lbpCurrent.lxStaticLevelObjects = lxBPStatObj;
                lbpCurrent.lxDynamicLevelObjects = lxBPDynObj;


            #endregion
            return lbpCurrent;
        }

        /// <summary>
        /// Open deck, the only zone here with a zone title and translation handle, and the only one
        /// whose music depends on game flags.
        /// </summary>
        public static LevelBlueprint GetZone_GhostShip_F4OutOnDeck()
        {
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;

            LevelBlueprint lbpCurrent = new LevelBlueprint();
            List<LevelBlueprint.LevelObjectBlueprint> lxBPStatObj = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> lxBPDynObj = new List<LevelBlueprint.LevelObjectBlueprint>();
            #region Zone Metadata, Colliders, Level Bounds
            List<Collider> lxSC = new List<Collider>();
            lxCurrentSC = lxSC;

            lbpCurrent.enZone = Level.ZoneEnum.GhostShip_F4OutOnDeck;
            lbpCurrent.sDialogueFiles = "GhostShip";
            lbpCurrent.sZoneName = "Bkg/Zone018_GhostShip/zonetitle";
            lbpCurrent.sZoneNameTranslationHandle = "zt_ls";
            
            lbpCurrent.enRegion = Level.WorldRegion.GhostShip;
            
            lbpCurrent.sMenuBackground = "bg14_ghostshipA";
            
            // Music defaults to "Stop". It switches to "GhostShip" only when
            // Felix_Recruited_SkyArmada_F2Start is set and Bkg_NowPlayingGhostShipTheme is not.
            // Any other flag combination keeps "Stop".
            lbpCurrent.sDefaultMusic = "Stop";
                if (CAS.Flags.Contains(FlagCodex.FlagID.Felix_Recruited_SkyArmada_F2Start) && !CAS.Flags.Contains(FlagCodex.FlagID.Bkg_NowPlayingGhostShipTheme))
                {
                    lbpCurrent.sDefaultMusic = "GhostShip";
                }

            lbpCurrent.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
            lbpCurrent.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone018_GhostShip/Outside_Test", new Vector2(0, 0)));

            lbpCurrent.lxInvisibleWalls = lxSC;
            // The width expression evaluates to 1600 and the height is 703, making this the only
            // zone in this group larger than 640x360. The single partition below covers the whole
            // area.
            lbpCurrent.recLevelBounds = new Microsoft.Xna.Framework.Rectangle(0, 0, 640+960, 703);
            lbpCurrent.lxLevelPartitions.Add(new Level.LevelPartition(lbpCurrent.recLevelBounds, false, Level.LevelPartition.ReverbSetting.Normal));
            // The exit to GhostShip_F1InsideEntrance covers x 1148 to 1196 and y 505 to 512, far
            // to the right of the captain's-room exit at x 317.
            lbpCurrent.lxZoningFields.Add(new Level.ZoningField(new Rectangle(1148, 505, 48, 7), Level.ZoneEnum.GhostShip_F1InsideEntrance, 0));
            lbpCurrent.lxZoningFields.Add(new Level.ZoningField(new Rectangle(317, 260, 9, 47), Level.ZoneEnum.GhostShip_F4CaptainQuarters, 1));
            lbpCurrent.av2SpawnPoint = new Vector2[5];
            
            lbpCurrent.av2SpawnPoint[0] = new Vector2(341, 287);
            lbpCurrent.av2SpawnPoint[1] = new Vector2(657, 285);
            lbpCurrent.av2SpawnPoint[2] = new Vector2(1172, 518);
            

            // Called after lxCurrentSC is set, so the deck colliders fill this blueprint's
            // invisible walls.
            Loader.LoadCollidersFromFile("Bkg/Zone018_GhostShip/Floor04_Outside.col", lxCurrentSC, Vector2.Zero, 0);
            
            int[] ai = { 0, 400 };
            lbpCurrent.aiLayerDefaultHeight = ai;
            afCurrentHeightLayers = new float[ai.Length];
            int i = 0;
            for (i = 0; i < ai.Length; i++)
                afCurrentHeightLayers[i] = ai[i];


            lbpCurrent.aiSpawnColliderLayer = new int[6] { 1, 1, 1, 1, 1, 1 };
            #endregion

            #region Preload Content, zone bp item listing
                lbpCurrent.lxStaticLevelObjects = lxBPStatObj;
                lbpCurrent.lxDynamicLevelObjects = lxBPDynObj;
            #endregion
            return lbpCurrent;
        }

        /// <summary>
        /// Endgame arena that uses the PillarMountains region and dialogue. It adds no zoning
        /// fields and only one spawn point.
        /// </summary>
        public static LevelBlueprint GetZone_Endgame_BishopBattleArena()
        {
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;

            LevelBlueprint lbpCurrent = new LevelBlueprint();
            List<LevelBlueprint.LevelObjectBlueprint> lxBPStatObj = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> lxBPDynObj = new List<LevelBlueprint.LevelObjectBlueprint>();
            #region Zone Metadata, Colliders, Level Bounds
            List<Collider> lxSC = new List<Collider>();
            lxCurrentSC = lxSC;

            lbpCurrent.enZone = Level.ZoneEnum.Endgame_BishopBattleArena;
            lbpCurrent.sDialogueFiles = "PillarMountains";
            
            lbpCurrent.enRegion = Level.WorldRegion.PillarMountains;
            
            lbpCurrent.sMenuBackground = "bg15_bishopsplane";

            lbpCurrent.sDefaultMusic = "";
            // The background list is created but nothing is added, so this zone has no background
            // sprite entries.
            lbpCurrent.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
            lbpCurrent.lxInvisibleWalls = lxSC;
            lbpCurrent.recLevelBounds = new Microsoft.Xna.Framework.Rectangle(0, 0, 640, 360);
            lbpCurrent.lxLevelPartitions.Add(new Level.LevelPartition(lbpCurrent.recLevelBounds, false, Level.LevelPartition.ReverbSetting.Normal));
            lbpCurrent.av2SpawnPoint = new Vector2[5];
            
            lbpCurrent.av2SpawnPoint[0] = new Vector2(320, 236);
            Loader.LoadCollidersFromFile("Bkg/Zone019_Endgame/BishopPlane/bishopbattle.col", lxCurrentSC, new Vector2(0, 0), 0);

            // The second layer height is 45 rather than the 400 used by the ghost ship rooms, and
            // it is mirrored into afCurrentHeightLayers as {0f, 45f}.
            int[] ai = { 0, 45 };
            lbpCurrent.aiLayerDefaultHeight = ai;
            afCurrentHeightLayers = new float[ai.Length];
            int i = 0;
            for (i = 0; i < ai.Length; i++)
                afCurrentHeightLayers[i] = ai[i];


            lbpCurrent.aiSpawnColliderLayer = new int[6] { 1, 1, 1, 1, 1, 1 };
            #endregion

            #region Preload Content, zone bp item listing
                lbpCurrent.lxStaticLevelObjects = lxBPStatObj;
                lbpCurrent.lxDynamicLevelObjects = lxBPDynObj;

            #endregion
            return lbpCurrent;
        }

        /// <summary>
        /// Builds the RogueLike_TryoutZone blueprint. It sets no aiLayerDefaultHeight or
        /// aiSpawnColliderLayer, and adds no partition or zoning field. Because
        /// afCurrentHeightLayers was reset to null at the start and is never refilled, it stays
        /// null after this call.
        /// </summary>
        public static LevelBlueprint GetZone_RogueLike_TestingPlace()
        {
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;

            LevelBlueprint lbpCurrent = new LevelBlueprint();
            List<LevelBlueprint.LevelObjectBlueprint> lxBPStatObj = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> lxBPDynObj = new List<LevelBlueprint.LevelObjectBlueprint>();
            #region Zone Metadata, Colliders, Level Bounds
            List<Collider> lxSC = new List<Collider>();
            lxCurrentSC = lxSC;

            lbpCurrent.enZone = Level.ZoneEnum.RogueLike_TryoutZone;
            lbpCurrent.sDialogueFiles = "Data/Dialogue/CityArena";
            
            // The region is WorldRegion.NotLoaded rather than a named world region.
            lbpCurrent.enRegion = Level.WorldRegion.NotLoaded;
            
            lbpCurrent.sMenuBackground = "bg01_mountainvillage";

            lbpCurrent.sDefaultMusic = "EvergrindCity";
            lbpCurrent.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
            lbpCurrent.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/ZoneX_RogueLike/halloween", new Vector2(0, 0)));
            lbpCurrent.lxInvisibleWalls = lxSC;
            // Registers a sprite file in the dsv2ElmevoSpriteFiles dictionary under its path, with
            // a zero offset. Using the indexer means that setting the same key again would replace
            // the entry rather than add a second one.
            lbpCurrent.dsv2ElmevoSpriteFiles["Bkg/ZoneX_RogueLike/test.gsf"] = Vector2.Zero;
            Loader.LoadCollidersFromFile("Bkg/ZoneX_RogueLike/test.col", lxCurrentSC, new Vector2(0, 0), 0);
            lbpCurrent.recLevelBounds = new Microsoft.Xna.Framework.Rectangle(0, 0, 640, 360);
            // The spawn array has a single slot, with the player placed at the centre of the
            // 640x360 bounds.
            lbpCurrent.av2SpawnPoint = new Vector2[1];

            lbpCurrent.av2SpawnPoint[0] = new Vector2(320, 180);
            
            #endregion
            #region Preload Content, zone bp item listing
                
                
                // Both object lists remain empty, so the zone starts without any level objects.
                lbpCurrent.lxStaticLevelObjects = lxBPStatObj;
                lbpCurrent.lxDynamicLevelObjects = lxBPDynObj;
            #endregion
            return lbpCurrent;
        }
    }
}
