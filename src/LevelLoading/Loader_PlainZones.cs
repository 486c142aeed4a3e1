using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SoG;

namespace LevelLoading
{
    /// <summary>
    /// Zones whose layout data does not ship: each is the plain working form of a room, with its
    /// zone, region, bounds, spawn points and the exits back to the zones that lead into it.
    /// </summary>
    public partial class Loader
    {
        private static LevelBlueprint __GetPlainZone(Level.ZoneEnum enZone, Level.WorldRegion enRegion, string sDialogueFiles, string sMenuBackground, string sDefaultMusic, Rectangle recBounds, params Vector2[] av2SpawnPoints)
        {
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;
            LevelBlueprint levelBP = new LevelBlueprint();
            lxCurrentSC = levelBP.lxInvisibleWalls;

            levelBP.enZone = enZone;
            levelBP.enRegion = enRegion;
            levelBP.sDialogueFiles = sDialogueFiles;
            levelBP.sMenuBackground = sMenuBackground;
            levelBP.sDefaultMusic = sDefaultMusic;
            levelBP.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();

            levelBP.recLevelBounds = recBounds;
            levelBP.lxLevelPartitions.Add(new Level.LevelPartition(recBounds, false, Level.LevelPartition.ReverbSetting.Normal));

            levelBP.av2SpawnPoint = av2SpawnPoints;
            levelBP.aiSpawnColliderLayer = new int[av2SpawnPoints.Length];
            for (int i = 0; i < av2SpawnPoints.Length; i++)
            {
                levelBP.aiSpawnColliderLayer[i] = 1;
            }
            levelBP.aiLayerDefaultHeight = new int[] { 0 };
            return levelBP;
        }

        /// <summary>
        /// Spawn 0 comes up from the Halloween forest at the bottom, spawn 1 down from the eastern
        /// fields at the top.
        /// </summary>
        public static LevelBlueprint GetZone_HalloweenForest_WailingWoods()
        {
            LevelBlueprint levelBP = __GetPlainZone(Level.ZoneEnum.HalloweenForest_WailingWoods, Level.WorldRegion.HalloweenForest, "Halloween", "bg05_halloween", "HalloweenForest",
                new Rectangle(0, 0, 640, 360), new Vector2(320, 335), new Vector2(320, 25));
            levelBP.lxZoningFields.Add(new Level.ZoningField(new Rectangle(0, 0, 640, 7), Level.ZoneEnum.EvergrindFields_East, 3));
            levelBP.lxZoningFields.Add(new Level.ZoningField(new Rectangle(0, 353, 640, 7), Level.ZoneEnum.HalloweenForestWest, 3));
            return levelBP;
        }

        /// <summary>
        /// Spawn 0 is entered from the right edge of the eastern Halloween forest.
        /// </summary>
        public static LevelBlueprint GetZone_FlyingTemple_Entrance()
        {
            LevelBlueprint levelBP = __GetPlainZone(Level.ZoneEnum.FlyingTempleEntrance, Level.WorldRegion.HalloweenForest, "Halloween", "bg05_halloween", "HalloweenForest",
                new Rectangle(0, 0, 640, 360), new Vector2(25, 180));
            levelBP.lxZoningFields.Add(new Level.ZoningField(new Rectangle(0, 0, 7, 360), Level.ZoneEnum.HalloweenForestEast, 1));
            return levelBP;
        }

        public static LevelBlueprint GetZone_FlyingTemple_Entrance_NoTemple()
        {
            LevelBlueprint levelBP = __GetPlainZone(Level.ZoneEnum.FlyingTempleEntrance_NoTemple, Level.WorldRegion.HalloweenForest, "Halloween", "bg05_halloween", "HalloweenForest",
                new Rectangle(0, 0, 640, 360), new Vector2(25, 180));
            levelBP.lxZoningFields.Add(new Level.ZoningField(new Rectangle(0, 0, 7, 360), Level.ZoneEnum.HalloweenForestEast, 1));
            return levelBP;
        }

        /// <summary>
        /// Spawn 0 is where the save point sends the party, spawn 1 is entered from the lobby.
        /// </summary>
        public static LevelBlueprint GetZone_FlyingTemple_OutsideEntrance()
        {
            LevelBlueprint levelBP = __GetPlainZone(Level.ZoneEnum.FlyingTemple_OutsideEntrance, Level.WorldRegion.FlyingFortress, "FlyingTemple", "bg06_flyingfortress", "FlyingFortress",
                new Rectangle(0, 0, 640, 360), new Vector2(320, 180), new Vector2(320, 25));
            levelBP.lxZoningFields.Add(new Level.ZoningField(new Rectangle(0, 0, 640, 7), Level.ZoneEnum.FlyingTemple_Lobby, 0));
            return levelBP;
        }

        public static LevelBlueprint GetZone_FlyingTemple_TeleporterTest()
        {
            return __GetPlainZone(Level.ZoneEnum.FlyingTemple_TeleporterTest, Level.WorldRegion.FlyingFortress, "FlyingTemple", "bg06_flyingfortress", "FlyingFortress",
                new Rectangle(0, 0, 640, 360), new Vector2(320, 180));
        }

        /// <summary>
        /// The chicken challenge runs in the arena's space, so it keeps the arena's bounds and
        /// spawn point.
        /// </summary>
        public static LevelBlueprint GetZone_ChickenMadnessArena()
        {
            return __GetPlainZone(Level.ZoneEnum.ChickenMadnessArena, Level.WorldRegion.EvergrindCity, "EvergrindArena", "bg04_evergrind", "ArenaBattle",
                new Rectangle(0, 0, 1017, 806), new Vector2(515, 428));
        }

        public static LevelBlueprint GetZone_TrickAndTreatBossRoom()
        {
            return __GetPlainZone(Level.ZoneEnum.TrickAndTreatBossRoom, Level.WorldRegion.HalloweenForest, "Halloween", "bg05_halloween", "HalloweenForest",
                new Rectangle(0, 0, 640, 360), new Vector2(320, 180));
        }
    }
}
