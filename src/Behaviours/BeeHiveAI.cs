/*
 * Spawns bees from a hive enemy on a frame counter. OnUpdate advances iCounter fast while fewer
 * living bees exist than a cap, then by one per frame; at 192 the hive plays a windup animation,
 * and at 200 it adds its owner to the entity master's recall list and restarts. Recall creates one
 * bee and tracks it.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SoG;
using Bagmen;

namespace Behaviours
{
    public class BeeHiveAI : EnemyBehaviour
    {
        public int iCounter = 0;
        public OpenGatesAtRoomClear xBagMan = null;
        /// <summary>
        /// Bees created by Recall; dead ones are pruned only while iCounter is below 180.
        /// </summary>
        public List<Enemy> lxSpawnedEnemies = new List<Enemy>();

        public BeeHiveAI(Enemy xEnemy)
        {
            xOwner = xEnemy;
        }

        public override void Recall()
        {
            Enemy xBee = Program.game._EntityMaster_AddEnemy_NoLoot(EnemyCodex.EnemyTypes.Bee, xOwner.xTransform.v2Pos + new Vector2(0, 8),
                            xOwner.xCollisionComponent.ibitCurrentColliderLayer, xOwner.xRenderComponent.fVirtualHeight, false,
                            Enemy.SpawnEffectType.Quick, new float[] { 1f });
            lxSpawnedEnemies.Add(xBee);
            if (xBagMan != null)
            {
                xBagMan.AttachEnemy(xBee);
            }
        }

        public override void OnUpdate()
        {
            if (iCounter < 180)
            {
                // Cap is one plus living players, +1 on Hero or harder, +1 for elites, -1 in Story
                // mode when above 2; two players on normal give 3, or 2 in Story.
                int uiMaxMobs = 1 + CAS.NumberOfLivingPlayers;
                if (CAS.DifficultySetting >= CAS.Difficulties.Hero)
                {
                    uiMaxMobs++;
                }
                if (bIsElite)
                {
                    uiMaxMobs++;
                }
                if (CAS.GameMode == StateMaster.GameModes.Story && uiMaxMobs > 2)
                {
                    uiMaxMobs--;
                }
                if (lxSpawnedEnemies.Count < uiMaxMobs)
                {
                    // Under the cap the counter climbs by the player count each frame, so more
                    // players spawn faster.
                    iCounter += Program.game.dixPlayers.Count;
                }
                if (bIsElite && lxSpawnedEnemies.Count < uiMaxMobs / 2 && iCounter < 186)
                {
                    iCounter += 2;
                }
                for (int i = 0; i < lxSpawnedEnemies.Count; i++)
                {
                    if (lxSpawnedEnemies[i].xBaseStats.iHP <= 0)
                    {
                        // i-- keeps the index on the entry that shifted into the removed slot.
                        lxSpawnedEnemies.RemoveAt(i--);
                    }
                }
            }
            else
            {
                // From 180 on the counter climbs by exactly one, so 192 is reached exactly.
                iCounter++;
            }
            if (iCounter == 192)
            {
                xOwner.xRenderComponent.SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                xOwner.xBaseStats.iKnockbackResistance = 5;
            }
            if (iCounter >= 200)
            {
                xOwner.xBaseStats.iKnockbackResistance = -1;
                Program.game.xEntityMaster.lxToRecall.Add(xOwner);
                iCounter = 0;
            }
        }
    }
}
