/*
 * Maps save-point IDs to what the game needs for each: a display name, and a zoning field giving
 * the zone and spawn point to load. The two static methods are separate lookups that share only
 * the enum. An ID that neither chain matches gets an empty name, or a default zoning field.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;

namespace SoG
{
    public class SavePoint
    {
        /// <summary>
        /// Legacy and Null are negative and have no branch in either method below.
        /// </summary>
        public enum SavePointID
        {
            Legacy = -2,
            Null = -1,
            FirstHouse = 0,
            EvergrindCity = 1,
            EvergrindArena = 2,
            CandyWitchHouse = 3,
            FlyingTemple = 4,
            SantaFae = 5,
            Winterland = 6,
            Festival = 7,
            MtBloom = 8,
            TaiMing_Old = 9,
            TaiMing = 10,
            TaiMing_AfterChestBeat = 11,
            DesertRight = 12,
            DesertMid = 13,
            PortTown = 14,
            PortTown_WithTele = 15,
            GhostShip_Entrance = 16,
            GhostShip_F3 = 17,
            GhostShip_Startington = 18,
            TopOfPillar = 19,
            FinalTower = 20,
        }

        /// <summary>
        /// Several IDs share one name: TaiMing_Old, TaiMing and TaiMing_AfterChestBeat all give
        /// "Tai Ming", both desert IDs give "Desert", both port IDs give "Port Monnaie", and the
        /// first two ghost-ship IDs give "Lost Ship". GhostShip_Startington gives "Startington?",
        /// which differs from FirstHouse's "Startington".
        /// </summary>
        public static string SavePointName(SavePoint.SavePointID en)
        {
            string re = "";
            if (en == SavePointID.FirstHouse)
                re = "Startington";
            else if (en == SavePointID.EvergrindCity)
                re = "Evergrind City";
            else if (en == SavePointID.EvergrindArena)
                re = "Evergrind Arena";
            else if (en == SavePointID.CandyWitchHouse)
                re = "Pumpkin Woods";
            else if (en == SavePointID.FlyingTemple)
                re = "Flying Temple";
            else if (en == SavePointID.Winterland)
                re = "Seasonne";
            else if (en == SavePointID.SantaFae)
                re = "Santa Fae";
            else if (en == SavePointID.Festival)
                re = "Festival";
            else if (en == SavePointID.MtBloom)
                re = "Mt Bloom";
            else if (en == SavePointID.TaiMing_Old)
                re = "Tai Ming";
            else if (en == SavePointID.TaiMing)
                re = "Tai Ming";
            else if (en == SavePointID.TaiMing_AfterChestBeat)
                re = "Tai Ming";
            else if (en == SavePointID.DesertRight)
                re = "Desert";
            else if (en == SavePointID.DesertMid)
                re = "Desert";
            else if (en == SavePointID.PortTown)
                re = "Port Monnaie";
            else if (en == SavePointID.PortTown_WithTele)
                re = "Port Monnaie";
            else if (en == SavePointID.GhostShip_Entrance)
                re = "Lost Ship";
            else if (en == SavePointID.GhostShip_F3)
                re = "Lost Ship";
            else if (en == SavePointID.GhostShip_Startington)
                re = "Startington?";
            else if (en == SavePointID.TopOfPillar)
                re = "The Pillar";

            // Legacy, Null, FinalTower and any value outside the enum reach here unchanged, so the
            // result is "".
            return re;
        }
        /// <summary>
        /// Starts from a field with empty rectangles aimed at CollectorsHQ_MainHall, then
        /// overwrites the zone and, in most branches, the spawn point. Legacy, Null and any
        /// unlisted value get that default unchanged. For example, EvergrindCity gives
        /// EvergrindCity_Main with spawn point 3.
        /// </summary>
        public static Level.ZoningField GetSpawnPointAsZoningField(SavePoint.SavePointID en)
        {
            Level.ZoningField xField = new Level.ZoningField(Rectangle.Empty, Rectangle.Empty, Level.ZoneEnum.CollectorsHQ_MainHall, 0);
            // FirstHouse, EvergrindArena and FinalTower set only the zone, so their spawn point
            // stays as the constructor set it.
            if (en == SavePointID.FirstHouse)
            {
                xField.enZoneToLoad = Level.ZoneEnum.FirstVillage_Outside;
            }
            else if (en == SavePointID.EvergrindCity)
            {
                xField.enZoneToLoad = Level.ZoneEnum.EvergrindCity_Main;
                xField.iTargetSpawnPoint = 3;
            }
            else if (en == SavePointID.EvergrindArena)
            {
                xField.enZoneToLoad = Level.ZoneEnum.EvergrindArenaWaitingRoom;
            }
            else if (en == SavePointID.CandyWitchHouse)
            {
                xField.enZoneToLoad = Level.ZoneEnum.HalloweenForestWest;
                xField.iTargetSpawnPoint = 2;
            }
            else if (en == SavePointID.FlyingTemple)
            {
                xField.enZoneToLoad = Level.ZoneEnum.FlyingTemple_OutsideEntrance;
                xField.iTargetSpawnPoint = 0;
            }
            else if (en == SavePointID.Winterland)
            {
                xField.enZoneToLoad = Level.ZoneEnum.WinterLand_Right;
                xField.iTargetSpawnPoint = 0;
            }
            else if (en == SavePointID.SantaFae)
            {
                xField.enZoneToLoad = Level.ZoneEnum.WinterLand_FaeVillage;
                xField.iTargetSpawnPoint = 2;
            }
            else if (en == SavePointID.Festival)
            {
                xField.enZoneToLoad = Level.ZoneEnum.EvergrindCity_Festival;
                xField.iTargetSpawnPoint = 0;
            }
            else if (en == SavePointID.MtBloom)
            {
                xField.enZoneToLoad = Level.ZoneEnum.MountBloom_TopRight;
                xField.iTargetSpawnPoint = 4;
            }
            else if (en == SavePointID.TaiMing_Old)
            {
                xField.enZoneToLoad = Level.ZoneEnum.TimeTown_Map01;
                // This result depends on global flags at call time: with
                // TaiMing_SpawnPoint_SouthEntryByDefault set the spawn is 3, otherwise 0, so the
                // same ID can give different fields.
                if (!CAS.Flags.Contains(FlagCodex.FlagID.TaiMing_SpawnPoint_SouthEntryByDefault))
                    xField.iTargetSpawnPoint = 0;
                else
                    xField.iTargetSpawnPoint = 3;
            }
            else if (en == SavePointID.TaiMing)
            {
                xField.enZoneToLoad = Level.ZoneEnum.TimeTown_Map02;
                // With ShowBossEntrance set the spawn is 6, otherwise 0.
                if (!CAS.Flags.Contains(FlagCodex.FlagID.ShowBossEntrance))
                    xField.iTargetSpawnPoint = 0;
                else
                    xField.iTargetSpawnPoint = 6;
            }
            else if (en == SavePointID.TaiMing_AfterChestBeat)
            {
                xField.enZoneToLoad = Level.ZoneEnum.TimeTown_Map03_MimicCave;
                xField.iTargetSpawnPoint = 2;
            }
            else if (en == SavePointID.DesertRight)
            {
                xField.enZoneToLoad = Level.ZoneEnum.Desert_Right;
                xField.iTargetSpawnPoint = 0;
            }
            else if (en == SavePointID.DesertMid)
            {
                xField.enZoneToLoad = Level.ZoneEnum.Desert_MidBot;
                xField.iTargetSpawnPoint = 3;
            }
            else if (en == SavePointID.PortTown)
            {
                xField.enZoneToLoad = Level.ZoneEnum.Desert_PortTown;
                xField.iTargetSpawnPoint = 0;
            }
            else if (en == SavePointID.PortTown_WithTele)
            {
                // Same zone as PortTown; the two IDs differ only in spawn point, 3 here against 0.
                xField.enZoneToLoad = Level.ZoneEnum.Desert_PortTown;
                xField.iTargetSpawnPoint = 3;
            }
            else if (en == SavePointID.GhostShip_Entrance)
            {
                xField.enZoneToLoad = Level.ZoneEnum.GhostShip_F1InsideEntrance;
                xField.iTargetSpawnPoint = 3;
            }
            else if (en == SavePointID.GhostShip_F3)
            {
                xField.enZoneToLoad = Level.ZoneEnum.GhostShip_F3EntranceHub;
                xField.iTargetSpawnPoint = 3;
            }
            else if (en == SavePointID.GhostShip_Startington)
            {
                xField.enZoneToLoad = Level.ZoneEnum.GhostShip_FXStartingtonOutside;
                xField.iTargetSpawnPoint = 5;
            }
            else if (en == SavePointID.TopOfPillar)
            {
                xField.enZoneToLoad = Level.ZoneEnum.PillarMountains_BonusPillarTopHalf;
                xField.iTargetSpawnPoint = 2;
            }
            else if (en == SavePointID.FinalTower)
            {
                // FinalTower gets a zone here even though SavePointName returns "" for it.
                xField.enZoneToLoad = Level.ZoneEnum.Endgame_Tower_Base;
            }
            return xField;
        }
    }
}
