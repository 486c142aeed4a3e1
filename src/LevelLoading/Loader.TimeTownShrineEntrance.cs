/*
 * Builds level blueprints for the sacred shrine entrance map and the two shrine rooms past it, in
 * the same step order as the puzzle-cave rooms. Each method resets the shared static loading
 * state, fills a fresh LevelBlueprint, hands it the collider list by reference, loads colliders,
 * and then derives float layer heights. In this file, only the entrance map sets a zone title
 * sprite and translation handle and registers .gsf files, one for its present layer and one for
 * its past layer 10000 units below. The three rooms chain together through zoning fields, and each
 * exit's trailing number lines up with a spawn point beside the return exit in the target room.
 */
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using SoG;

namespace LevelLoading
{
    public partial class Loader
    {
        public static LevelBlueprint GetZone_TimeTown_Map03()
        {
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;
            LevelBlueprint levelInfo = new LevelBlueprint();

            List<LevelBlueprint.LevelObjectBlueprint> lxStaticLevelObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> lxDynamicLevelObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<SoG.Collider> lxSC = new List<Collider>();
            lxCurrentSC = lxSC;

            levelInfo.enZone = Level.ZoneEnum.TimeTown_Map03;
            levelInfo.sDialogueFiles = "TaiMingPart3";
            levelInfo.sZoneName = "Bkg/Zone016_TimeTemple/zonetitle_sacredshrine";
            levelInfo.sZoneNameTranslationHandle = "zt_tmss";
            levelInfo.enRegion = Level.WorldRegion.TimeTempleInner;
            levelInfo.sMenuBackground = "bg12_taiming_present";
            levelInfo.sDefaultMusic = "";
            levelInfo.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>() { new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone016_TimeTemple/Zone03_Entrance_Present", new Vector2(0, 0)), new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone016_TimeTemple/Zone03_Entrance_Past", new Vector2(0, 10000)) };
            levelInfo.lxInvisibleWalls = lxSC;
            // The bounds span 1152 by 1242 from the origin, while the past partition below is only
            // 1152 by 882 from y 10000.
            levelInfo.recLevelBounds = new Rectangle(0, 0, 1152, 1242);
            levelInfo.lxLevelPartitions.Add(new Level.LevelPartition(levelInfo.recLevelBounds, false, Level.LevelPartition.ReverbSetting.Normal));
            levelInfo.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(0, 10000, 1152, 882), false, Level.LevelPartition.ReverbSetting.Normal));
            // This strip spans x 549 to 596 and y 298 to 304; spawn 1 at (572, 307) is just below
            // it, and Shrine01's exit back here passes 1.
            levelInfo.lxZoningFields.Add(new Level.ZoningField(new Rectangle(549, 298, 47, 6), Level.ZoneEnum.TimeTown_Map03_Shrine01, 0));
            // The trailing 2 is the only value in this file other than 0 or 1; spawn 0 at (583,
            // 1226) sits just above this bottom strip spanning x 560 to 612.
            levelInfo.lxZoningFields.Add(new Level.ZoningField(new Rectangle(560, 1236, 52, 6), Level.ZoneEnum.TimeTown_Map02, 2));
            levelInfo.av2SpawnPoint = new Vector2[5];
            levelInfo.av2SpawnPoint[0] = new Vector2(583, 1226);
            levelInfo.av2SpawnPoint[1] = new Vector2(572, 307);

            // Only the present collider file is loaded, at zero offset; the past layer gets a
            // sprite, a partition and a .gsf file but no collider file in this method.
            LoadCollidersFromFile("Bkg/Zone016_TimeTemple/Zone03_EntrancePresent.col", lxSC, Vector2.Zero, 0);
            levelInfo.dsv2ElmevoSpriteFiles["Bkg/Zone016_TimeTemple/Zone03_EntrancePresent.gsf"] = new Vector2(0, 0);
            // The past .gsf uses the same (0, 10000) offset as the past background sprite, keeping
            // the two aligned.
            levelInfo.dsv2ElmevoSpriteFiles["Bkg/Zone016_TimeTemple/Zone03_EntrancePast.gsf"] = new Vector2(0, 10000);
            levelInfo.aiLayerDefaultHeight = new int[2] { 0, 400 };
            afCurrentHeightLayers = levelInfo.aiLayerDefaultHeight.Select(i => (float)i).ToArray();
            levelInfo.aiSpawnColliderLayer = new int[6] { 1, 1, 1, 1, 1, 1 };
            levelInfo.lxStaticLevelObjects = lxStaticLevelObjects;
            levelInfo.lxDynamicLevelObjects = lxDynamicLevelObjects;

            return levelInfo;
        }

        public static LevelBlueprint GetZone_TimeTown_Map03_Shrine01()
        {
            // This performs the same reset as the entrance map, clearing heights and offset before
            // anything is loaded for this room.
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;
            LevelBlueprint levelInfo = new LevelBlueprint();

            List<LevelBlueprint.LevelObjectBlueprint> lxStaticLevelObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> lxDynamicLevelObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<SoG.Collider> lxSC = new List<Collider>();
            lxCurrentSC = lxSC;

            levelInfo.enZone = Level.ZoneEnum.TimeTown_Map03_Shrine01;
            levelInfo.sDialogueFiles = "TaiMingPart3";
            levelInfo.enRegion = Level.WorldRegion.TimeTempleInner;
            levelInfo.sMenuBackground = "bg12_taiming_present";
            levelInfo.sDefaultMusic = "";
            levelInfo.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>() { new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone016_TimeTemple/Zone03_Shrine01_Present", new Vector2(0, 0)) };
            levelInfo.lxInvisibleWalls = lxSC;
            levelInfo.recLevelBounds = new Rectangle(0, 0, 640, 360);
            levelInfo.lxLevelPartitions.Add(new Level.LevelPartition(levelInfo.recLevelBounds, false, Level.LevelPartition.ReverbSetting.Normal));
            // This is a vertical strip on the east side, x 588 to 594 and y 200 to 238; Shrine02's
            // exit back here passes 1, matching spawn 1 at (580, 221) just left of the strip.
            levelInfo.lxZoningFields.Add(new Level.ZoningField(new Rectangle(588, 200, 6, 38), Level.ZoneEnum.TimeTown_Map03_Shrine02, 0));
            // This bottom strip spans x 284 to 356; spawn 0 at (320, 340) is centred above it, and
            // the trailing 1 matches the entrance map's spawn 1 beside its shrine exit.
            levelInfo.lxZoningFields.Add(new Level.ZoningField(new Rectangle(284, 345, 72, 6), Level.ZoneEnum.TimeTown_Map03, 1));
            levelInfo.av2SpawnPoint = new Vector2[5];
            levelInfo.av2SpawnPoint[0] = new Vector2(320, 340);
            levelInfo.av2SpawnPoint[1] = new Vector2(580, 221);

            LoadCollidersFromFile("Bkg/Zone016_TimeTemple/Zone03_Shrine01_Present.col", lxSC, Vector2.Zero, 0);
            levelInfo.aiLayerDefaultHeight = new int[2] { 0, 400 };
            afCurrentHeightLayers = levelInfo.aiLayerDefaultHeight.Select(i => (float)i).ToArray();
            levelInfo.aiSpawnColliderLayer = new int[6] { 1, 1, 1, 1, 1, 1 };
            levelInfo.lxStaticLevelObjects = lxStaticLevelObjects;
            levelInfo.lxDynamicLevelObjects = lxDynamicLevelObjects;

            return levelInfo;
        }

        public static LevelBlueprint GetZone_TimeTown_Map03_Shrine02()
        {
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;
            LevelBlueprint levelInfo = new LevelBlueprint();

            List<LevelBlueprint.LevelObjectBlueprint> lxStaticLevelObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> lxDynamicLevelObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<SoG.Collider> lxSC = new List<Collider>();
            lxCurrentSC = lxSC;

            levelInfo.enZone = Level.ZoneEnum.TimeTown_Map03_Shrine02;
            levelInfo.sDialogueFiles = "TaiMingPart3";
            levelInfo.enRegion = Level.WorldRegion.TimeTempleInner;
            levelInfo.sMenuBackground = "bg12_taiming_present";
            levelInfo.sDefaultMusic = "";
            levelInfo.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>() { new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone016_TimeTemple/Zone03_Shrine02_Present", new Vector2(0, 0)) };
            levelInfo.lxInvisibleWalls = lxSC;
            levelInfo.recLevelBounds = new Rectangle(0, 0, 640, 360);
            levelInfo.lxLevelPartitions.Add(new Level.LevelPartition(levelInfo.recLevelBounds, false, Level.LevelPartition.ReverbSetting.Normal));
            // This west strip spans x 58 to 65 and y 221 to 258; spawn 0 at (71, 241) sits just
            // right of it, and Shrine01's exit here passes 0 to match.
            levelInfo.lxZoningFields.Add(new Level.ZoningField(new Rectangle(58, 221, 7, 37), Level.ZoneEnum.TimeTown_Map03_Shrine01, 1));
            // Spawn 1 at (333, 145) sits just below this strip, which spans y 135 to 141.
            levelInfo.lxZoningFields.Add(new Level.ZoningField(new Rectangle(315, 135, 36, 6), Level.ZoneEnum.TimeTown_Map03_Shrine03, 0));
            levelInfo.av2SpawnPoint = new Vector2[5];
            levelInfo.av2SpawnPoint[0] = new Vector2(71, 241);
            levelInfo.av2SpawnPoint[1] = new Vector2(333, 145);

            LoadCollidersFromFile("Bkg/Zone016_TimeTemple/Zone03_Shrine02_Present.col", lxSC, Vector2.Zero, 0);
            levelInfo.aiLayerDefaultHeight = new int[2] { 0, 400 };
            // The heights { 0, 400 } become { 0f, 400f } in afCurrentHeightLayers, set only after
            // the collider file above has been read.
            afCurrentHeightLayers = levelInfo.aiLayerDefaultHeight.Select(i => (float)i).ToArray();
            levelInfo.aiSpawnColliderLayer = new int[6] { 1, 1, 1, 1, 1, 1 };
            levelInfo.lxStaticLevelObjects = lxStaticLevelObjects;
            levelInfo.lxDynamicLevelObjects = lxDynamicLevelObjects;

            return levelInfo;
        }
    }
}
