/*
 * Spawns random enemies from a type list at random points inside recSpawnArea, one per fixed frame
 * interval and up to iMaxEnemies alive, but only on the host or server. AddEnemy creates each
 * enemy, gives it a home rectangle, can hand it to the room's gate bagman and can strip its
 * rewards, then records it in lxSpawnedEnemies. Update removes defeated entries from that list
 * every frame. Once the linked room bag reports opened, Update kills every remaining tracked enemy
 * and stops spawning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace Bagmen
{
    public class SpawnAddsInRoguelikeBagman : Bagman
    {
        public int iSpawnInterval = 300;
        public int iMaxEnemies = 20;
        public Rectangle recSpawnArea;
        public int iFirstActivationDelay;
        /// <summary>
        /// Rectangle.Empty means each spawned enemy gets the current roguelike room's bounds as its
        /// home rectangle instead.
        /// </summary>
        public Rectangle recOverrideHomeRec = Rectangle.Empty;
        public bool bNoRewards = true;

        /// <summary>
        /// The constructor does not set this, so spawns are not attached to xRoomBag unless it is
        /// assigned separately.
        /// </summary>
        public bool bAttachToBagman;

        public OpenGatesAtRoomClear xRoomBag;

        /// <summary>
        /// Counts only frames spent below iMaxEnemies, so reaching the cap pauses the spawn timer
        /// instead of letting spawns pile up.
        /// </summary>
        public int iCounter = 0;

        public SpawnAddsInRoguelikeBagman( Rectangle recSpawnArea, int iFirstActivationDelay, int iSpawnInterval, int iMaxEnemies,
            OpenGatesAtRoomClear xRoomBagToAttach, params SoG.EnemyCodex.EnemyTypes[] aenTypes)
        {
            this.lenEnemyTypesToSpawn = aenTypes.ToList();
            this.recSpawnArea = recSpawnArea;
            this.iSpawnInterval = iSpawnInterval;
            this.iFirstActivationDelay = iFirstActivationDelay;
            this.iMaxEnemies = iMaxEnemies;

            xRoomBag = xRoomBagToAttach;
        }

        public List<SoG.Enemy> lxSpawnedEnemies = new List<SoG.Enemy>();

        public List<SoG.EnemyCodex.EnemyTypes> lenEnemyTypesToSpawn = new List<SoG.EnemyCodex.EnemyTypes>();

        public void AddEnemy()
        {
            Vector2 v2Pos = SoG.Utility.RandomizePositionInsideRectangle(this.recSpawnArea, SoG.CAS.RandomInLogic);
            // Position and type both come from the shared logic RNG. The type list must hold at
            // least one entry, or the index below throws.
            int iran = SoG.CAS.RandomInLogic.Next(this.lenEnemyTypesToSpawn.Count);
            SoG.EnemyCodex.EnemyTypes enType = this.lenEnemyTypesToSpawn[iran];
            SoG.Enemy xEnemy = SoG.Program.game._EntityMaster_AddEnemy(
                enType,
                v2Pos, 1, 0f, false,
                SoG.Enemy.SpawnEffectType.None
                );
            if( this.recOverrideHomeRec == Rectangle.Empty)
                xEnemy.xBehaviour.recHomeRectangle = SoG.Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.recBounds;
            else
                xEnemy.xBehaviour.recHomeRectangle = this.recOverrideHomeRec;
            this.lxSpawnedEnemies.Add( xEnemy );

            if( xRoomBag != null && this.bAttachToBagman )
            {
                xRoomBag.AttachEnemy( xEnemy );
            }

            // Turns off loot, sets bExpAwarded and pushes the changed reward state of this enemy
            // to clients.
            if( bNoRewards )
            {
                xEnemy.bDropsAnyLoot = false;
                xEnemy.bExpAwarded = true;
                SoG.Program.game._Enemy_SendAdjustedRewardsToClients( xEnemy );
            }
        }

        public override void Update()
        {
            // Only the host or server drives spawning and cleanup; clients return at once.
            if( SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Client )
            {
                return;
            }
            // Once the room's gates are open, every tracked enemy is killed with overwhelming
            // damage and the list is emptied. No spawning happens while bOpened stays true.
            if( this.xRoomBag != null && this.xRoomBag.bOpened )
            {
                if (lxSpawnedEnemies.Count > 0)
                {
                    foreach (SoG.Enemy xEnemy in this.lxSpawnedEnemies)
                    {
                        SoG.Program.game._Enemy_TakeArbitraryDamage(xEnemy, 99999, 0, null);
                    }
                    this.lxSpawnedEnemies.Clear();
                }
                return;
            }
            if( this.iFirstActivationDelay > 0 )
            {
                this.iFirstActivationDelay--;
                return;
            }
            if( this.lxSpawnedEnemies.Count < this.iMaxEnemies )
            {
                this.iCounter++;

                // The counter is incremented first, so the first spawn comes on the first counted
                // frame. With an interval of 300, spawns happen at counts 1, 301, 601 and so on.
                if( this.iCounter % this.iSpawnInterval == 1 )
                {
                    this.AddEnemy();
                }
            }
            for( int i = 0; i < this.lxSpawnedEnemies.Count; ++i )
            {
                if( this.lxSpawnedEnemies[i].bDefeated || this.lxSpawnedEnemies[i].xBaseStats.iHP <= 0 )
                {
                    //It's gone - remove it.
                    this.lxSpawnedEnemies.RemoveAt( i );
                    // Stepping back after RemoveAt keeps the element that shifted into slot i from
                    // being skipped.
                    i--;
                }
            }
        }
    }
}
