/*
 * Builds level blueprints for two linked mountain zones: a top half made of several rooms placed
 * at fixed offsets in one coordinate space, and a single-room jump-down connector. Each builder
 * resets the shared static loader state, creates fresh object and wall lists, and fills in zone
 * data, backgrounds, partitions, zoning and phasing fields and spawn points. It then loads
 * colliders from files into the wall list, publishes the height layers, and returns the blueprint.
 * Each zone's zoning field into the other names a spawn index that the target places beside its
 * own return field.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SoG;

namespace LevelLoading
{
    public partial class Loader
    {
        public static LevelBlueprint GetZone_BonusPillarTopHalf()
        {
            // Clears static state left by whichever zone was built last; the height layers stay
            // null until the end of this method.
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;
            LevelBlueprint bp = new LevelBlueprint();
            
            System.Collections.Generic.List<LevelBlueprint.LevelObjectBlueprint> lxSLO = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> lxDLO = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<Collider> lxInvisibleWalls = new List<Collider>();
            // The static lxCurrentSC and bp.lxInvisibleWalls end up as the same list, so colliders
            // added through either reference belong to this zone.
            lxCurrentSC = lxInvisibleWalls;

            bp.enZone = Level.ZoneEnum.PillarMountains_BonusPillarTopHalf;

            bp.sDialogueFiles = "PillarMountains";
            bp.enRegion = Level.WorldRegion.PillarMountains;
            bp.sMenuBackground = "bg01_mountainvillage";

            // With BellTwoRung unset the zone starts with no music, and the phasing fields below
            // switch music on that same flag.
            bp.sDefaultMusic = CAS.Flags.Contains(FlagCodex.FlagID.BellTwoRung) ? "PillarMountains" : "";
            bp.sZoneName = "Bkg/PathDown/Zonetitle_PillarMountains";
            bp.sZoneNameTranslationHandle = "zt_pm";

            bp.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
            // Only this first sprite takes an extra pair of factors. The others sit at the room
            // offsets (0,0), (1000,0), (2000,0) and (0,1800), which the partitions, fields, spawns
            // and colliders below reuse.
            bp.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/StartVillage/Paralaxie", new Vector2(-20f, 320f), new Vector2(0.2f, 0.2f)));
            bp.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP(@"Bkg/PathDown/Top/BonusPillar/01Entrance", new Vector2(0f, 0f)));
            bp.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP(@"Bkg/PathDown/Top/BonusPillar/02F1", new Vector2(1000f, 0f)));
            bp.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP(@"Bkg/PathDown/Top/BonusPillar/02F2", new Vector2(2000f, 0f)));
            bp.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP(@"Bkg/PathDown/Top/BonusPillar/03Top", new Vector2(0f, 1800f)));

            bp.lxInvisibleWalls = lxInvisibleWalls;

            // These bounds cover only the entrance room, y from -100 to 460, and the first
            // partition reuses them. Each later partition is one room at its offset, with the top
            // room 610 tall from y 1750.
            bp.recLevelBounds = new Rectangle(0, -100, 640, 560);
            bp.lxLevelPartitions.Add(new Level.LevelPartition(bp.recLevelBounds, true, Level.LevelPartition.ReverbSetting.Normal));
            bp.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(1000, 0, 640, 360), true, Level.LevelPartition.ReverbSetting.Normal));
            bp.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(2000, 0, 640, 360), true, Level.LevelPartition.ReverbSetting.Normal));
            bp.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(0, 1750, 640, 610), false, Level.LevelPartition.ReverbSetting.Normal));

            // Each zoning field takes a trigger rectangle, a target zone and a spawn index in that
            // zone. Index 0 here matches the jump-down zone's first spawn at (1400,262), beside
            // its field back to this zone.
            bp.lxZoningFields.Add(new Level.ZoningField(new Rectangle(298, 352, 47, 8), Level.ZoneEnum.FirstPillarMountainTop, 3));
            bp.lxZoningFields.Add(new Level.ZoningField(new Rectangle(240, 77, 24, 7), Level.ZoneEnum.PillarMountains_BonusPillarJumpdown, 0));//jumpdown
            bp.lxZoningFields.Add(new Level.ZoningField(new Rectangle(309, 1955, 28, 6), Level.ZoneEnum.Endgame_BishopBattleArena, 0));//bishopbattle

            // Phasing targets are written as room offset plus a position local to the room. For
            // example, (1000,0) + (386,163) sends the player to (1386,163) in the room at x 1000.
            bp.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(362, 79, 27, 7), new Vector2(1000f, 0f) + new Vector2(386f/*altar pos*/, 163f/*advance forward distance relative to altar*/), 1, 2));//convo1
            bp.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(1372, 145, 30, 9), new Vector2(377f, 95f), 1, 2));//paladin cutscene
            bp.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(1229, 147, 30, 9), new Vector2(2000f, 0f) + new Vector2(245f/*altar pos*/, 162f/*advance backwards distance relative to altar*/), 1, 2));//test knight
            bp.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(2229, 147, 30, 9), new Vector2(1000f, 0f) + new Vector2(245f/*altar pos*/, 162f/*advance backwards distance relative to altar*/), 1, 2));//desert knight
            // Leads from the room at x 2000 into the top room: (0,1800) + (350,414) gives
            // (350,2214).
            bp.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(2372, 145, 30, 9), new Vector2(0f, 1800f) + new Vector2(350/*altar pos*/, 414f/*4 cutscene intro*/), 1, 2));//mid cutscene
            // This must run straight after the Add above, because it edits whichever field is last
            // in the list.
            if (!CAS.Flags.Contains(FlagCodex.FlagID.BellTwoRung))
            {
                bp.lxPhasingFields[bp.lxPhasingFields.Count-1].sMusicChange = "Stop";
            }

            // Leads from the top room back to (2386,163) in the room at x 2000. With the flag
            // unset, it restores the music that the field above stopped.
            bp.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(337, 2204, 26, 7), new Vector2(2000f, 0f) + new Vector2(386f/*altar pos*/, 163f/*advance forward distance relative to altar*/), 1, 2));//convo2
            if (!CAS.Flags.Contains(FlagCodex.FlagID.BellTwoRung))
            {
                bp.lxPhasingFields[bp.lxPhasingFields.Count - 1].sMusicChange = "PillarMountains";
            }
            
            // The array has five slots but only 0 to 2 are set, so slots 3 and 4 stay at
            // Vector2.Zero. Slot 2 works out to (323,1980) in the top room.
            bp.av2SpawnPoint = new Vector2[5];
            bp.av2SpawnPoint[0] = new Vector2(322f,345f);
            bp.av2SpawnPoint[1] = new Vector2(252f,90f);
            bp.av2SpawnPoint[2] = new Vector2(323f, 180f) + new Vector2(0f, 1800f);

            LoadCollidersFromFile(@"Bkg/PathDown/Top/BonusPillar/BonusPillarEntrance.col", lxInvisibleWalls, Vector2.Zero, 0);
            // The same F1 collider file serves both middle rooms, shifted by each room's offset.
            // The two rooms use different backgrounds.
            LoadCollidersFromFile(@"Bkg/PathDown/Top/BonusPillar/BonusPillarF1.col", lxInvisibleWalls, new Vector2(1000f,0f), 0);
            LoadCollidersFromFile(@"Bkg/PathDown/Top/BonusPillar/BonusPillarF1.col", lxInvisibleWalls, new Vector2(2000f, 0f), 0);
            LoadCollidersFromFile(@"Bkg/PathDown/Top/BonusPillar/BonusPillarTop.col", lxInvisibleWalls, new Vector2(0f, 1800f), 0);
            
            // The colliders above load while afCurrentHeightLayers is still null. Only afterwards
            // are the integer heights copied to floats and published.
            int[] iLayerHeight = { 0, 45 };
            bp.aiLayerDefaultHeight = iLayerHeight;
            float[] afLayerHeight = new float[iLayerHeight.Length];
            for (int i = 0; i < iLayerHeight.Length; ++i)
            {
                afLayerHeight[i] = iLayerHeight[i];
            }
            afCurrentHeightLayers = afLayerHeight;
            // Six layer entries, all set to layer 1, against the five spawn slots.
            bp.aiSpawnColliderLayer = new int[] { 1, 1, 1, 1, 1, 1 };
            bp.lxStaticLevelObjects = lxSLO;
            bp.lxDynamicLevelObjects = lxDLO;
            return bp;
        }

        public static LevelBlueprint GetZone_BonusPillarJumpDown()
        {
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;
            LevelBlueprint bp = new LevelBlueprint();

            System.Collections.Generic.List<LevelBlueprint.LevelObjectBlueprint> lxSLO = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> lxDLO = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<Collider> lxInvisibleWalls = new List<Collider>();
            lxCurrentSC = lxInvisibleWalls;

            bp.enZone = Level.ZoneEnum.PillarMountains_BonusPillarJumpdown;

            bp.sDialogueFiles = "PillarMountains";
            bp.enRegion = Level.WorldRegion.PillarMountains;
            bp.sMenuBackground = "bg01_mountainvillage";

            // Unlike the top half, music here does not depend on BellTwoRung.
            bp.sDefaultMusic = "PillarMountains";
            bp.sZoneName = "Bkg/PathDown/Zonetitle_PillarMountains";
            bp.sZoneNameTranslationHandle = "zt_pm";

            bp.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
            bp.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP(@"Bkg/PathDown/Top/BonusPillar/04Connection", new Vector2(0f, 0f)));

            bp.lxInvisibleWalls = lxInvisibleWalls;

            // One partition spans the whole 1660 by 1373 connector.
            bp.recLevelBounds = new Rectangle(0, 0, 1660, 1373);
            bp.lxLevelPartitions.Add(new Level.LevelPartition(bp.recLevelBounds, true, Level.LevelPartition.ReverbSetting.Normal));

            // Spawn index 1 in the top half is (252,90), next to that zone's field leading here.
            bp.lxZoningFields.Add(new Level.ZoningField(new Rectangle(1388, 242, 26, 8), Level.ZoneEnum.PillarMountains_BonusPillarTopHalf, 1));
            bp.lxZoningFields.Add(new Level.ZoningField(new Rectangle(475, 1320, 44, 7), Level.ZoneEnum.FirstPillarMountainMid, 2));

            // Spawn 0 is where the top half's jump-down field delivers the player. Spawn 1 sits
            // just above the exit field to FirstPillarMountainMid.
            bp.av2SpawnPoint = new Vector2[5];
            bp.av2SpawnPoint[0] = new Vector2(1400, 262);
            bp.av2SpawnPoint[1] = new Vector2(499, 1309);
            

            LoadCollidersFromFile(@"Bkg/PathDown/Top/BonusPillar/BonusPillarConnection.col", lxInvisibleWalls, Vector2.Zero, 0);
            


            int[] iLayerHeight = { 0, 45 };
            bp.aiLayerDefaultHeight = iLayerHeight;
            float[] afLayerHeight = new float[iLayerHeight.Length];
            for (int i = 0; i < iLayerHeight.Length; ++i)
            {
                afLayerHeight[i] = iLayerHeight[i];
            }
            // As in the top half, the height layers are published only after the colliders have
            // loaded.
            afCurrentHeightLayers = afLayerHeight;
            bp.aiSpawnColliderLayer = new int[] { 1, 1, 1, 1, 1, 1 };
            bp.lxStaticLevelObjects = lxSLO;
            bp.lxDynamicLevelObjects = lxDLO;
            return bp;
        }
    }
}
