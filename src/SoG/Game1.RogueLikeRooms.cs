using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace SoG
{
    public partial class Game1
    {
        private static readonly Dictionary<Level.WorldRegion, EnemyCodex.EnemyTypes[]> __denxRogueLikeRoomEnemies = new Dictionary<Level.WorldRegion, EnemyCodex.EnemyTypes[]>
        {
            { Level.WorldRegion.PillarMountains, new[] { EnemyCodex.EnemyTypes.Rabbi, EnemyCodex.EnemyTypes.GreenSlime, EnemyCodex.EnemyTypes.Bee, EnemyCodex.EnemyTypes.Boar } },
            { Level.WorldRegion.EverelmeVost, new[] { EnemyCodex.EnemyTypes.GreenSlime, EnemyCodex.EnemyTypes.RedSlime, EnemyCodex.EnemyTypes.Blomma, EnemyCodex.EnemyTypes.Bee } },
            { Level.WorldRegion.HalloweenForest, new[] { EnemyCodex.EnemyTypes.Pumpkin, EnemyCodex.EnemyTypes.PyroPumpkin, EnemyCodex.EnemyTypes.Scarecrow, EnemyCodex.EnemyTypes.Ghosty } },
            { Level.WorldRegion.FlyingFortress, new[] { EnemyCodex.EnemyTypes.Wisp, EnemyCodex.EnemyTypes.RiftCrystal, EnemyCodex.EnemyTypes.Pecko } },
            { Level.WorldRegion.Winterland, new[] { EnemyCodex.EnemyTypes.Frostling, EnemyCodex.EnemyTypes.FrostlingRogue, EnemyCodex.EnemyTypes.FrostlingScoundrel, EnemyCodex.EnemyTypes.GiftBoxMelee, EnemyCodex.EnemyTypes.GiftBoxRanged } },
            { Level.WorldRegion.SeasonTemple, new[] { EnemyCodex.EnemyTypes.SeasonKnight_Autumn, EnemyCodex.EnemyTypes.SeasonKnight_Summer, EnemyCodex.EnemyTypes.SeasonKnight_Winter, EnemyCodex.EnemyTypes.SeasonMage_Autumn, EnemyCodex.EnemyTypes.SeasonMage_Summer, EnemyCodex.EnemyTypes.SeasonMage_Winter } },
            { Level.WorldRegion.MtBloom, new[] { EnemyCodex.EnemyTypes.MtBloom_Larva, EnemyCodex.EnemyTypes.MtBloom_Shroom, EnemyCodex.EnemyTypes.MtBloom_FireShroom, EnemyCodex.EnemyTypes.MtBloom_CrystalBeetle } },
            { Level.WorldRegion.TimeTemple, new[] { EnemyCodex.EnemyTypes.TimeTemple_Moss, EnemyCodex.EnemyTypes.TimeTemple_Worm, EnemyCodex.EnemyTypes.TimeTemple_Monkey } },
            { Level.WorldRegion.Desert, new[] { EnemyCodex.EnemyTypes.Desert_Bird, EnemyCodex.EnemyTypes.Desert_Cacute, EnemyCodex.EnemyTypes.Desert_OrangeSlime, EnemyCodex.EnemyTypes.Desert_Wasp } },
            { Level.WorldRegion.GhostShip, new[] { EnemyCodex.EnemyTypes.GhostShip_Hauntie, EnemyCodex.EnemyTypes.GhostShip_Skeleton, EnemyCodex.EnemyTypes.GhostShip_Crabby, EnemyCodex.EnemyTypes.GhostShip_Wizard } },
        };

        /// <summary>
        /// Sets up the arcade room just loaded: the region's scene (exits, gate bagman), then what
        /// the room's type holds (boss, challenge, event, or a normal room's enemies, blockades and
        /// traps). Perks are activated in the first room of a run.
        /// </summary>
        public void _RogueLike_SetupRoom()
        {
            GameSessionData.RogueLikeSession xSession = xGameSessionData.xRogueLikeSession;
            RogueLikeMode.Room xRoom = xSession.xCurrentRoom;
            int iFloor = xSession.iCurrentFloor;
            int iTop = 200 - xRoom.iRoomHeight / 2;
            int iLeft = 320 - xRoom.iRoomWidth / 2;
            int iBottom = iTop + xRoom.iRoomHeight;
            int iRight = iLeft + xRoom.iRoomWidth;
            int iMidX = (iLeft + iRight) / 2;
            int iMidY = (iTop + iBottom) / 2;

            _RogueLike_StartOfRoomResetsAndChecks();
            // The worn pins' effects (the spinning fan...) ended with the last room: they start again.
            _EntityMaster_AddWatcher(new Watchers.ActivatePinsAfterDelay());
            if (xSession.bJustEnteredRun)
            {
                foreach (PlayerView xView in dixPlayers.Values)
                    _RogueLike_ActivatePerks(xView, new List<RogueLikeMode.Perks>() { xView.xViewStats.enPerk01, xView.xViewStats.enPerk02, xView.xViewStats.enPerk03 });
                xSession.bJustEnteredRun = false;
            }
            xSession.bJustEnteredNewFloor = false;

            switch (xSession.enCurrentRegion)
            {
                case Level.WorldRegion.PillarMountains: _RogueLike_SetupPillarMountainScene(xRoom.iRandSeed % 4); break;
                case Level.WorldRegion.FlyingFortress: _RogueLike_SetupFlyingTempleScene(xRoom.iRandSeed % 8); break;
                case Level.WorldRegion.SeasonTemple: _RogueLike_SetupSeasonChangeScene(xRoom.iRandSeed % 3); break;
                case Level.WorldRegion.MtBloom: _RogueLike_SetupMtBloomScene(xRoom.iRandSeed % 12); break;
                case Level.WorldRegion.TimeTemple: _RogueLike_SetupTaiMingScene(); break;
                default: _RogueLike_SetupPlainScene(xRoom); break;
            }

            // A beaten boss's room comes back empty and open: the boss set-up brings the fight whole (its boss,
            // shut exits and opening scene), so a completed room gets only its scene above, which holds its exits
            // and transfer; the toy machine's set-up builds its room too, and holds back its fight itself.
            if (xRoom.enRoomType == RogueLikeMode.Room.RoomTypes.Boss && (!xRoom.bCompleted || xRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.ToyMachine))
                _RogueLike_InitBossRoom(iFloor, xRoom.iRandSeed, iMidY, iMidX, iTop, iBottom, iLeft, iRight);
            else if (xRoom.enRoomType == RogueLikeMode.Room.RoomTypes.Challenge)
                _RogueLike_InitChallengeRoom(iFloor, xRoom.iRandSeed, iMidY, iMidX, iTop, iBottom, iLeft, iRight);
            else if (xRoom.enRoomType == RogueLikeMode.Room.RoomTypes.EventRoom)
                _RogueLike_InitEventRoom(iFloor, xRoom.iRandSeed, iMidY, iMidX, iTop, iBottom, iLeft, iRight);
            else if (xRoom.enRoomType == RogueLikeMode.Room.RoomTypes.Normal)
                _RogueLike_InitNormalRoom(iFloor, iMidY, iMidX, iTop, iBottom, iLeft, iRight);
            // A cleared room the nurse came to (OpenGatesAtEnemyClear.SpawnNurse made it a Nurse room) has her again, on
            // the spot she appeared on.
            else if (xRoom.enRoomType == RogueLikeMode.Room.RoomTypes.Nurse)
                _EntityMaster_AddNPC(50001, NPCCodex.NPCTypes.RogueLike_Nurse, xSession.enCurrentRegion == Level.WorldRegion.FlyingFortress && xRoom.iRandSeed % 8 == 0
                    && !xRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceA) ? new Vector2(451, 138) : new Vector2(640, 360) / 2);
        }

        /// <summary>
        /// A normal room: the gate bagman gets the room's enemies as waves (one wave, three waves
        /// for a wave gauntlet, or a trickle for a continuous one) and the par time they give; an
        /// uncleared room is sealed by the region's blockades and gets its traps.
        /// </summary>
        private void _RogueLike_InitNormalRoom(int iFloor, int iMidY, int iMidX, int iTop, int iBottom, int iLeft, int iRight)
        {
            RogueLikeMode.Room xRoom = xGameSessionData.xRogueLikeSession.xCurrentRoom;
            Level.WorldRegion enRegion = xGameSessionData.xRogueLikeSession.enCurrentRegion;
            Bagmen.OpenGatesAtEnemyClear xBag = _EntityMaster_GetBagmanOfType<Bagmen.OpenGatesAtEnemyClear>();
            if (xBag == null)
                xBag = (Bagmen.OpenGatesAtEnemyClear)_EntityMaster_AddBagman(new Bagmen.OpenGatesAtEnemyClear(), 0);
            if (xRoom.bCompleted)
                return;

            EnemyCodex.EnemyTypes[] aenPool;
            if (!__denxRogueLikeRoomEnemies.TryGetValue(enRegion, out aenPool))
                aenPool = __denxRogueLikeRoomEnemies[Level.WorldRegion.PillarMountains];
            Random rand = new Random(xRoom.iRandSeed);
            int iCount = 3 + iFloor / 2 + xGameSessionData.xRogueLikeSession.iPlayersInRun - 1;
            int iWaves = 1;
            if (xRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.GauntletWaves))
            {
                xBag.enGauntletType = Bagmen.OpenGatesAtEnemyClear.GauntletType.Waves;
                iWaves = 3;
            }
            else if (xRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.GauntletContinuous))
            {
                xBag.enGauntletType = Bagmen.OpenGatesAtEnemyClear.GauntletType.Continuous;
                xBag.iRoomStartingEnemyAmount = iCount;
                iCount *= 3;
            }
            for (int iWave = 0; iWave < iWaves; iWave++)
            {
                List<Bagmen.OpenGatesAtEnemyClear.GauntletSpawn> lxWave = new List<Bagmen.OpenGatesAtEnemyClear.GauntletSpawn>();
                for (int i = 0; i < iCount; i++)
                {
                    EnemyCodex.EnemyTypes enType = aenPool[rand.Next(aenPool.Length)];
                    lxWave.Add(new Bagmen.OpenGatesAtEnemyClear.GauntletSpawn(enType));
                    xBag.iParTime += _RogueLike_AddParTimeForEnemy(enType);
                }
                xBag.llenGauntletWaves.Add(lxWave);
            }

            switch (enRegion)
            {
                case Level.WorldRegion.FlyingFortress: _RogueLike_FlyingFortressForcefields(xRoom.iRandSeed % 8, xBag); break;
                case Level.WorldRegion.SeasonTemple: _RogueLike_SeasonChangeSpearBlockades(xRoom.iRandSeed % 3, xBag); break;
                case Level.WorldRegion.MtBloom: _RogueLike_CreateMtBloomBlockades(xRoom.iRandSeed % 12, xBag); break;
                case Level.WorldRegion.TimeTemple: _RogueLike_CreateTaiMingBlockades(xBag); break;
                case Level.WorldRegion.GhostShip: _RogueLike_CreateGhostShipBlockades(xBag); break;
                default: _RogueLike_CreateBlockades(xBag, new RogueLikeMode.Room.DimensionHolder(iMidX, iMidY, iBottom, iTop, iLeft, iRight)); break;
            }

            if (xRoom.bHasTraps)
            {
                if (enRegion == Level.WorldRegion.EverelmeVost || enRegion == Level.WorldRegion.HalloweenForest || enRegion == Level.WorldRegion.Winterland)
                    _RogueLike_AddThorns(xRoom.iRandSeed % 5, iFloor, iMidY, iMidX, iTop, iBottom, iLeft, iRight);
                else
                    _RogueLike_AddTraps();
            }
        }

        /// <summary>
        /// Exits for a region without a scene of its own: a zoning field just beyond each door's
        /// spawn point that has a neighbour, and a boss room with no north neighbour leaves the
        /// floor through the north.
        /// </summary>
        private void _RogueLike_SetupPlainScene(RogueLikeMode.Room xRoom)
        {
            Vector2[] av2Spawn = xLevelMaster.xCurrentLevel.av2SpawnPoint;
            List<Level.ZoningField> lxFields = xLevelMaster.xCurrentLevel.lxZoningFields;
            xRoom.recBounds = new Rectangle(320 - xRoom.iRoomWidth / 2, 200 - xRoom.iRoomHeight / 2, xRoom.iRoomWidth, xRoom.iRoomHeight);
            xRoom.recSpawnRectangle = new Rectangle(xRoom.recBounds.X + 40, xRoom.recBounds.Y + 30, xRoom.iRoomWidth - 80, xRoom.iRoomHeight - 60);

            if (xRoom.xNorth != null)
                lxFields.Add(new Level.ZoningField(new Rectangle((int)av2Spawn[1].X - 35, (int)av2Spawn[1].Y - 40, 70, 16), Level.ZoneEnum.RogueLike_ZoneNorth, 3));
            else if (xRoom.enRoomType == RogueLikeMode.Room.RoomTypes.Boss)
            {
                // An arena set off from the origin (SolGem's, MarinoV2's) keeps the default north spawn point of a room
                // at the origin, while its bounds, entry and the boss's north gate blocker carry the offset: so does this.
                Point pArena = xLevelMaster.xCurrentLevel.recCurrentBounds.Location;
                lxFields.Add(new Level.ZoningField(new Rectangle((int)av2Spawn[1].X - 35 + pArena.X, (int)av2Spawn[1].Y - 40 + pArena.Y, 70, 16), Level.ZoneEnum.RogueLike_Transfer, 0));
            }
            if (xRoom.xEast != null)
                lxFields.Add(new Level.ZoningField(new Rectangle((int)av2Spawn[2].X + 24, (int)av2Spawn[2].Y - 35, 16, 70), Level.ZoneEnum.RogueLike_ZoneEast, 4));
            if (xRoom.xSouth != null)
                lxFields.Add(new Level.ZoningField(new Rectangle((int)av2Spawn[3].X - 35, (int)av2Spawn[3].Y + 24, 70, 16), Level.ZoneEnum.RogueLike_ZoneSouth, 1));
            if (xRoom.xWest != null)
                lxFields.Add(new Level.ZoningField(new Rectangle((int)av2Spawn[4].X - 40, (int)av2Spawn[4].Y - 35, 16, 70), Level.ZoneEnum.RogueLike_ZoneWest, 2));
        }
    }
}
