/*
 * Builds level blueprints for two zones. One is a single-room area; the other is a town map whose
 * rooms each sit in their own block of one large coordinate space. Each method resets the shared
 * static loader fields and creates a fresh LevelBlueprint. It then fills in zone metadata,
 * backgrounds, partitions, zoning fields, phasing fields and spawn points. Colliders are loaded
 * from files into a list that is also the blueprint's invisible-wall list. Last, the int height
 * layers are copied to floats and published in afCurrentHeightLayers. The town map checks one
 * story flag to pick its collider set and to decide whether past-era sprites and colliders are
 * added.
 */
using System;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SoG;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace LevelLoading
{
    public partial class Loader
    {

        /// <summary>
        /// Builds the card-room blueprint: one 640 by 496 area with one background, one exit and
        /// one filled spawn slot.
        /// </summary>
        public static LevelBlueprint GetZone_MountBloom_CardRoom() {
            // Cleared at the start and set again only at the end, so it is null while the collider
            // file loads and holds this zone's layers only once the method finishes.
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;

            //  -  -  -  -  Main Level Attributes

            LevelBlueprint lbpLevel = new LevelBlueprint();
            List<LevelBlueprint.LevelObjectBlueprint> lxStaticLevelObject = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> lxDynamicLevelObject = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<Collider> lxStaticColliders = new List<Collider>();
            // lxCurrentSC is pointed at the same list instance the blueprint later uses for
            // invisible walls, so both names refer to one list.
            lxCurrentSC = lxStaticColliders;

            lbpLevel.enZone = Level.ZoneEnum.MountBloom_CardRoom;
            lbpLevel.sDialogueFiles = "MtBloom";     
            lbpLevel.enRegion = Level.WorldRegion.MtBloom;

            lbpLevel.sMenuBackground = "bg11_mtbloom";
            lbpLevel.sDefaultMusic = "MountBloom";

            lbpLevel.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
            lbpLevel.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone015_MountBloom/Kortrum", new Vector2(0.0f, 0.0f)));

            // This assigns the list reference, not a copy, so colliders that LoadCollidersFromFile
            // puts into lxStaticColliders later still appear in lxInvisibleWalls.
            lbpLevel.lxInvisibleWalls = lxStaticColliders;

            // The bounds run from x 0 to 640 and from y -100 to 396 (-100 + 496). The exit field
            // and the spawn point below both sit just inside the bottom edge.
            lbpLevel.recLevelBounds = new Rectangle(0, -100, 640, 496);

            // Multiplying an XNA Color by a float scales every channel, alpha included, so the
            // base (5,5,5) light is dimmed to about three quarters.
            Color xAmbientLight = (new Color(5,5,5)) * (0.75f);
            // A single partition covers the whole level bounds and carries the dimmed ambient
            // light. It passes true, where the town map's two outdoor partitions pass false.
            lbpLevel.lxLevelPartitions.Add(new Level.LevelPartition(lbpLevel.recLevelBounds, true, Level.LevelPartition.ReverbSetting.Normal, xAmbientLight));

            // The exit strip is 59 by 8 and spans x 291 to 350 and y 388 to 396, ending exactly on
            // the bottom edge of the bounds. It leads to MountBloom_TopRight; the final 6 is
            // passed through as given.
            lbpLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(291, 388, 59, 8), Level.ZoneEnum.MountBloom_TopRight, 6));

            lbpLevel.av2SpawnPoint = new Vector2[5];
            // Only index 0 is set; the other four slots keep Vector2.Zero from array creation. The
            // spawn point (320,372) is 16 pixels above the exit strip and roughly centred on it
            // (291 + 59/2 ≈ 320).
            lbpLevel.av2SpawnPoint[0] = new Vector2(320, 372);

            // This uses the overload without an offset, matching the background sprite drawn at
            // the origin.
            LoadCollidersFromFile("Bkg/Zone015_MountBloom/Kortrum.col", lxStaticColliders);

            //  - - - - Height Layers
            int[] aiHeightLayers = new int[] { 0, 60 };
            // The blueprint keeps this int array itself, while afCurrentHeightLayers gets a
            // separate float copy.
            lbpLevel.aiLayerDefaultHeight = aiHeightLayers;

            float[] afHeightLayerValues = new float[aiHeightLayers.Length];
            // Each element is widened one by one, so {0, 60} becomes {0f, 60f}; both arrays always
            // have the same length.
            for( int i = 0; i < aiHeightLayers.Length; i++) {
                afHeightLayerValues[i] = aiHeightLayers[i];
            }
            afCurrentHeightLayers = afHeightLayerValues;

            // Seven entries, each set to 1 below; this array is sized independently of the
            // five-slot spawn array.
            lbpLevel.aiSpawnColliderLayer = new int[7];

            lbpLevel.aiSpawnColliderLayer[0] = 1;
            lbpLevel.aiSpawnColliderLayer[1] = 1;
            lbpLevel.aiSpawnColliderLayer[2] = 1;
            lbpLevel.aiSpawnColliderLayer[3] = 1;
            lbpLevel.aiSpawnColliderLayer[4] = 1;
            lbpLevel.aiSpawnColliderLayer[5] = 1;
            lbpLevel.aiSpawnColliderLayer[6] = 1;

            lbpLevel.lxStaticLevelObjects = lxStaticLevelObject;
            lbpLevel.lxDynamicLevelObjects = lxDynamicLevelObject;
            return lbpLevel;
        }

        /// <summary>
        /// Builds the town map. Room origins are at multiples of 2000 on x, up to 14000.
        /// Present-era rooms sit at y 0 and past-era rooms at y 10000. Phasing fields move the
        /// player between these blocks, and Flag_EnteredTimeMaze decides which collider files and
        /// past-era content are loaded.
        /// </summary>
        public static LevelBlueprint GetZone_TimeTown_Map01() {
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;

            //  -  -  -  -  Main Level Attributes

            LevelBlueprint lbpLevel = new LevelBlueprint();
            List<LevelBlueprint.LevelObjectBlueprint> lxStaticLevelObject = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> lxDynamicLevelObject = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<Collider> lxStaticColliders = new List<Collider>();
            // As in the card room, the shared collider pointer and the blueprint's invisible-wall
            // list are the same list instance.
            lxCurrentSC = lxStaticColliders;

            lbpLevel.enZone = Level.ZoneEnum.TimeTown_Map01;
            lbpLevel.sDialogueFiles = "TaiMing";     
            lbpLevel.sZoneName = "Bkg/Zone016_TimeTemple/zonetitle_taiming";
            lbpLevel.sZoneNameTranslationHandle = "zt_tm";
            lbpLevel.enRegion = Level.WorldRegion.TimeTemple;

            lbpLevel.sMenuBackground = "bg12_taiming_present";
            lbpLevel.sDefaultMusic = "Stop";

            lbpLevel.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
            // Each room's sprite is placed at its block origin. The same origins reappear in
            // partitions, phasing destinations and collider offsets, so moving a room means
            // changing all of them together.
            lbpLevel.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone016_TimeTemple/Zone01_Present", new Vector2(0, 0)));
            lbpLevel.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone016_TimeTemple/SizousHouse_Present", new Vector2(2000, 0)));
            lbpLevel.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone016_TimeTemple/Barracks_Present", new Vector2(4000, 0)));
            lbpLevel.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone016_TimeTemple/BarracksF0_Present", new Vector2(6000, 0)));
            lbpLevel.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone016_TimeTemple/BarracksF2_Present", new Vector2(8000, 0)));
            lbpLevel.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone016_TimeTemple/TopLeftHouseF1", new Vector2(12000, 0)));
            lbpLevel.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone016_TimeTemple/TopLeftHouseF2_Present", new Vector2(14000, 0)));

            // While the flag is absent, the past-era room sprites are added at y 10000. Once the
            // flag is set, none of them are added.
            if( !CAS.Flags.Contains( FlagCodex.FlagID.Flag_EnteredTimeMaze)) {
                lbpLevel.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone016_TimeTemple/Zone01_Past", new Vector2(0, 10000)));
                lbpLevel.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone016_TimeTemple/SizousHouse", new Vector2(2000, 10000)));
                lbpLevel.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone016_TimeTemple/Barracks_Past", new Vector2(4000, 10000)));
                lbpLevel.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone016_TimeTemple/BarracksF0_Past", new Vector2(6000, 10000)));
                lbpLevel.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone016_TimeTemple/TopRightHouse", new Vector2(10000, 10000)));  
                lbpLevel.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone016_TimeTemple/TopLeftHouseF2_Past", new Vector2(14000, 10000)));
            }
        
            lbpLevel.lxInvisibleWalls = lxStaticColliders;

            // The main present map spans x 0 to 809 and y 30 to 1838 (30 + 1808).
            lbpLevel.recLevelBounds = new Rectangle(0, 30, 809, 1808);

            // The first two partitions pass false and cover the outdoor present map and its past
            // copy at y 10000 to 11838. The rest pass true and are 640 by 360 interiors, except
            // the room at (10000,10000), which is 467 tall; there is one per room origin and era
            // used.
            lbpLevel.lxLevelPartitions.Add( new Level.LevelPartition(lbpLevel.recLevelBounds, false, Level.LevelPartition.ReverbSetting.Normal));
            lbpLevel.lxLevelPartitions.Add( new Level.LevelPartition(new Rectangle(0, 10000, 809, 1838), false, Level.LevelPartition.ReverbSetting.Normal));

            lbpLevel.lxLevelPartitions.Add( new Level.LevelPartition(new Rectangle(2000, 10000, 640, 360), true, Level.LevelPartition.ReverbSetting.Normal));
            lbpLevel.lxLevelPartitions.Add( new Level.LevelPartition(new Rectangle(2000, 0, 640, 360), true, Level.LevelPartition.ReverbSetting.Normal));
       
            lbpLevel.lxLevelPartitions.Add( new Level.LevelPartition(new Rectangle(4000, 10000, 640, 360), true, Level.LevelPartition.ReverbSetting.Normal));
            lbpLevel.lxLevelPartitions.Add( new Level.LevelPartition(new Rectangle(4000, 0, 640, 360), true, Level.LevelPartition.ReverbSetting.Normal));

            lbpLevel.lxLevelPartitions.Add( new Level.LevelPartition(new Rectangle(6000, 10000, 640, 360), true, Level.LevelPartition.ReverbSetting.Normal));
            lbpLevel.lxLevelPartitions.Add( new Level.LevelPartition(new Rectangle(6000, 0, 640, 360), true, Level.LevelPartition.ReverbSetting.Normal));

            lbpLevel.lxLevelPartitions.Add( new Level.LevelPartition(new Rectangle(8000, 0, 640, 360), true, Level.LevelPartition.ReverbSetting.Normal));
            
            lbpLevel.lxLevelPartitions.Add( new Level.LevelPartition(new Rectangle(10000, 10000, 640, 467), true, Level.LevelPartition.ReverbSetting.Normal));
            
            lbpLevel.lxLevelPartitions.Add( new Level.LevelPartition(new Rectangle(12000, 0, 640, 360), true, Level.LevelPartition.ReverbSetting.Normal));

            lbpLevel.lxLevelPartitions.Add( new Level.LevelPartition(new Rectangle(14000, 0, 640, 360), true, Level.LevelPartition.ReverbSetting.Normal));
            lbpLevel.lxLevelPartitions.Add( new Level.LevelPartition(new Rectangle(14000, 10000, 640, 360), true, Level.LevelPartition.ReverbSetting.Normal));
            

            // The bottom exit at y 1824 to 1832 sits next to spawn point 0 at (369,1812). The exit
            // to TimeTown_Map02 at (422,181) sits near spawn point 3 at (445,197).
            lbpLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(342, 1824, 52, 8), Level.ZoneEnum.MountBloom_BotLeft, 6));
            lbpLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(422, 181, 49, 6), Level.ZoneEnum.TimeTown_Map02, 0));

            // -- -- --  PHASING FIELDS -- -- -- //
            lbpLevel.lxPhasingFields.Add( new Level.PhasingField( new Rectangle(674, 11300, 21, 6), new Vector2(2000, 10000) + new Vector2(318,291), 1));
            
            // Phasing fields come in pairs: a trigger rectangle plus a destination written as
            // block origin plus local offset. The field just before this one sends a player from x
            // 674 to 695, y 11300 to 11306 on the past map to (2318,10291) inside the room at
            // (2000,10000). This one returns them to (686,11312), six pixels below that trigger,
            // so they do not land inside it.
            lbpLevel.lxPhasingFields.Add( new Level.PhasingField( new Rectangle(2294, 10298, 52, 9), new Vector2(686, 11312), 1));

            lbpLevel.lxPhasingFields.Add( new Level.PhasingField( new Rectangle(359, 11588, 23, 9), new Vector2(4000, 10000) + new Vector2(320, 296), 1));
            
            lbpLevel.lxPhasingFields.Add( new Level.PhasingField( new Rectangle(4294, 10298, 52, 6), new Vector2(369, 11604), 1));

            // Pairs with a fourth argument of 2 link the rooms at x 4000 and 6000. The same pair
            // appears for the past at y 10000 and the present at y 0, with identical local
            // offsets.
            lbpLevel.lxPhasingFields.Add( new Level.PhasingField( new Rectangle(4171, 10130, 33, 6), new Vector2(6000, 10000) + new Vector2(316, 141), 1, 2));

            lbpLevel.lxPhasingFields.Add( new Level.PhasingField( new Rectangle(6300, 10130, 32, 5), new Vector2(4000, 10000) + new Vector2(188, 142), 1, 2));

            lbpLevel.lxPhasingFields.Add( new Level.PhasingField( new Rectangle(4171, 130, 33, 6), new Vector2(6000, 0) + new Vector2(316, 141), 1, 2));

            lbpLevel.lxPhasingFields.Add( new Level.PhasingField( new Rectangle(6300, 130, 32, 5), new Vector2(4000, 0) + new Vector2(188, 142), 1, 2));

            lbpLevel.lxPhasingFields.Add( new Level.PhasingField( new Rectangle(4298, 131, 35, 6), new Vector2(8000, 0) + new Vector2(220, 168), 1, 2));

            lbpLevel.lxPhasingFields.Add( new Level.PhasingField( new Rectangle(8204, 155, 32, 6), new Vector2(4000, 0) + new Vector2(316, 141), 1, 2));

            // Leaving the room at 8000 lands the player at (369,1479) on the main present map,
            // three pixels below the trigger (x 356 to 382, y 1468 to 1476) that leads back in.
            lbpLevel.lxPhasingFields.Add( new Level.PhasingField( new Rectangle(8243, 294, 52, 6), new Vector2(0, 0) + new Vector2(369, 1479), 2));

            lbpLevel.lxPhasingFields.Add( new Level.PhasingField( new Rectangle(356, 1468, 26, 8), new Vector2(8000, 0) + new Vector2(271, 287), 1));

            lbpLevel.lxPhasingFields.Add( new Level.PhasingField( new Rectangle(638, 10360, 24, 5), new Vector2(10000, 10000) + new Vector2(318, 445), 1));

            lbpLevel.lxPhasingFields.Add( new Level.PhasingField( new Rectangle(10294, 10451, 51, 7), new Vector2(650, 10369), 1));

            lbpLevel.lxPhasingFields.Add( new Level.PhasingField( new Rectangle(693, 10250, 24, 6), new Vector2(10000, 10000) + new Vector2(415, 199), 1));
            // Count - 1 targets the field added just above, so this assignment must stay directly
            // after that Add; inserting another Add between them would set the flag on the wrong
            // field.
            lbpLevel.lxPhasingFields[ lbpLevel.lxPhasingFields.Count - 1].ibitEnforceColliderLayer = 1;
        
            lbpLevel.lxPhasingFields.Add( new Level.PhasingField( new Rectangle(10400, 10182, 31, 10), new Vector2(704, 10244), 1));

            // The trigger at x 580 to 603, y 10150 to 10156 leads to (10195,10098). The next field
            // returns the player to (591,10169), just below that trigger.
            lbpLevel.lxPhasingFields.Add( new Level.PhasingField( new Rectangle(580, 10150, 23, 6), new Vector2(10000, 10000) + new Vector2(195, 98), 1, 2));

            lbpLevel.lxPhasingFields.Add( new Level.PhasingField( new Rectangle(10172, 10081, 47, 7), new Vector2(591, 10169), 2, 2));

            lbpLevel.lxPhasingFields.Add( new Level.PhasingField( new Rectangle(12291, 328, 52, 6), new Vector2(0, 0) + new Vector2(273, 370), 1));

            lbpLevel.lxPhasingFields.Add( new Level.PhasingField( new Rectangle(263, 359, 23, 6), new Vector2(12000, 0) + new Vector2(317, 320), 1));

            lbpLevel.lxPhasingFields.Add( new Level.PhasingField( new Rectangle(12301, 94, 31, 6), new Vector2(14000, 0) + new Vector2(320, 180), 1, 2));

            lbpLevel.lxPhasingFields.Add( new Level.PhasingField( new Rectangle(14304, 166, 33, 6), new Vector2(12000, 0) + new Vector2(316, 107), 1, 2));

            lbpLevel.lxPhasingFields.Add( new Level.PhasingField( new Rectangle(14294, 284, 52, 6), new Vector2(0, 0) + new Vector2(273, 235), 2));

            lbpLevel.lxPhasingFields.Add( new Level.PhasingField( new Rectangle(258, 223, 29, 5), new Vector2(14000, 0) + new Vector2(321, 279), 1));

            // This is the past-era copy of the preceding pair, with every y raised by 10000.
            lbpLevel.lxPhasingFields.Add( new Level.PhasingField( new Rectangle(14294, 10284, 52, 6), new Vector2(0, 10000) + new Vector2(273, 235), 2));

            lbpLevel.lxPhasingFields.Add( new Level.PhasingField( new Rectangle(258, 10223, 29, 5), new Vector2(14000, 10000) + new Vector2(321, 279), 1));

            // This is the present-era counterpart of the first pair, with every y lowered by
            // 10000.
            lbpLevel.lxPhasingFields.Add( new Level.PhasingField( new Rectangle(674, 1300, 21, 6), new Vector2(2000, 0) + new Vector2(318, 291), 1));

            lbpLevel.lxPhasingFields.Add( new Level.PhasingField( new Rectangle(2294, 298, 52, 9), new Vector2(686, 1312), 1));

            // Five slots are allocated and four are filled, so index 4 stays Vector2.Zero. Spawn 2
            // at (6321,234) lies inside the partition whose origin is (6000,0).
            lbpLevel.av2SpawnPoint = new Vector2[5];
            lbpLevel.av2SpawnPoint[0] = new Vector2(369, 1812);
            lbpLevel.av2SpawnPoint[1] = new Vector2(693, 1690);
            lbpLevel.av2SpawnPoint[2] = new Vector2(6321, 234);
            lbpLevel.av2SpawnPoint[3] = new Vector2(445, 197);

            // Exactly one of the two main-map collider files is loaded: Zone01_Present.col while
            // the flag is absent, Zone01_PresentCleared.col once it is set.
            if ( !CAS.Flags.Contains( FlagCodex.FlagID.Flag_EnteredTimeMaze) ) {
                LoadCollidersFromFile("Bkg/Zone016_TimeTemple/Zone01_Present.col", lxStaticColliders);
            }
            else {
                LoadCollidersFromFile("Bkg/Zone016_TimeTemple/Zone01_PresentCleared.col", lxStaticColliders);
            }

            // The sprite-file dictionary is keyed by path, so assigning an existing key replaces
            // its offset instead of adding a second entry. Both main-map entries are added
            // whatever the flag's state.
            lbpLevel.dsv2ElmevoSpriteFiles["Bkg/Zone016_TimeTemple/Zone01_Present.gsf"] = new Vector2(0, 0);

            lbpLevel.dsv2ElmevoSpriteFiles["Bkg/Zone016_TimeTemple/Zone01_Past.gsf"] = new Vector2(0, 10000);

            // The offset argument is the room's block origin, the same vector used for that room's
            // background sprite and partition.
            LoadCollidersFromFile("Bkg/Zone016_TimeTemple/Zone01_SizousHouse_Present.col", lxStaticColliders, new Vector2(2000, 0));
            
            LoadCollidersFromFile("Bkg/Zone016_TimeTemple/Zone01_Barracks_Present.col", lxStaticColliders, new Vector2(4000, 0));

            lbpLevel.dsv2ElmevoSpriteFiles["Bkg/Zone016_TimeTemple/Zone01_BarracksF0_Present.gsf"] = new Vector2(6000, 0);

            LoadCollidersFromFile("Bkg/Zone016_TimeTemple/Zone01_BarracksF0_Present.col", lxStaticColliders, new Vector2(6000, 0));

            LoadCollidersFromFile("Bkg/Zone016_TimeTemple/Zone01_BarracksF2_Present.col", lxStaticColliders, new Vector2(8000, 0));

            LoadCollidersFromFile("Bkg/Zone016_TimeTemple/Zone01_TopLeftF1.col", lxStaticColliders, new Vector2(12000, 0));

            lbpLevel.dsv2ElmevoSpriteFiles["Bkg/Zone016_TimeTemple/Zone01_TopLeftF1_Present.gsf"] = new Vector2(12000, 0);

            LoadCollidersFromFile("Bkg/Zone016_TimeTemple/Zone01_TopLeftF2.col", lxStaticColliders, new Vector2(14000, 0));

            lbpLevel.dsv2ElmevoSpriteFiles["Bkg/Zone016_TimeTemple/Zone01_TopLeftF2_Present.gsf"] = new Vector2(14000, 0);

            // Past-era colliders and past sprite-file entries are added only while the flag is
            // absent. The past partitions and phasing fields above are added either way.
            if( !CAS.Flags.Contains( FlagCodex.FlagID.Flag_EnteredTimeMaze)) {

                LoadCollidersFromFile("Bkg/Zone016_TimeTemple/Zone01_TopLeftF2_Past.col", lxStaticColliders, new Vector2(14000, 10000));

                lbpLevel.dsv2ElmevoSpriteFiles["Bkg/Zone016_TimeTemple/Zone01_TopLeftF2_Past.gsf"] = new Vector2(14000, 10000);

                LoadCollidersFromFile("Bkg/Zone016_TimeTemple/Zone01_TopRightHouse.col", lxStaticColliders, new Vector2(10000, 10000));

                lbpLevel.dsv2ElmevoSpriteFiles["Bkg/Zone016_TimeTemple/Zone01_BarracksF0_Past.gsf"] = new Vector2(6000, 10000);

                LoadCollidersFromFile("Bkg/Zone016_TimeTemple/Zone01_BarracksF0_Past.col", lxStaticColliders, new Vector2(6000, 10000));

                lbpLevel.dsv2ElmevoSpriteFiles["Bkg/Zone016_TimeTemple/Zone01_Barracks_Past.gsf"] = new Vector2(4000, 10000);

                LoadCollidersFromFile("Bkg/Zone016_TimeTemple/Zone01_Barracks_Past.col", lxStaticColliders, new Vector2(4000, 10000));

                LoadCollidersFromFile("Bkg/Zone016_TimeTemple/Zone01_Past.col", lxStaticColliders, new Vector2(0, 10000));
            
                LoadCollidersFromFile("Bkg/Zone016_TimeTemple/Zone01_SizousHouse.col", lxStaticColliders, new Vector2(2000, 10000));
            }

            //  - - - - Height Layers

            int[] aiHeightLayers = new int[] { 0, 400 };
            // Heights here are 0 and 400, against 0 and 60 in the card room. They are converted
            // the same way, giving {0f, 400f}.
            lbpLevel.aiLayerDefaultHeight = aiHeightLayers;

            float[] afHeightLayerValues = new float[aiHeightLayers.Length];
            for( int i = 0; i < aiHeightLayers.Length; i++) {
                afHeightLayerValues[i] = aiHeightLayers[i];
            }
            afCurrentHeightLayers = afHeightLayerValues;

            // Six entries, each set to 1, sized independently of the five-slot spawn array.
            lbpLevel.aiSpawnColliderLayer = new int[6];

            lbpLevel.aiSpawnColliderLayer[0] = 1;
            lbpLevel.aiSpawnColliderLayer[1] = 1;
            lbpLevel.aiSpawnColliderLayer[2] = 1;
            lbpLevel.aiSpawnColliderLayer[3] = 1;
            lbpLevel.aiSpawnColliderLayer[4] = 1;
            lbpLevel.aiSpawnColliderLayer[5] = 1;

            lbpLevel.lxStaticLevelObjects = lxStaticLevelObject;
            lbpLevel.lxDynamicLevelObjects = lxDynamicLevelObject;
            return lbpLevel;
        }
    }
}
