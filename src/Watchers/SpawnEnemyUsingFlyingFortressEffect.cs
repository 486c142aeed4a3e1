/*
 * Waits, shows a teleport effect, and 40 Updates later spawns the enemy with no spawn effect of
 * its own. It then sets the enemy's home rectangle, adds it to an optional list and ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SoG;
using Microsoft.Xna.Framework;

namespace Watchers
{
    public class SpawnEnemyUsingFlyingFortressEffect : Watcher
    {
        public EnemyCodex.EnemyTypes enEnemyToSpawn;
        public Vector2 v2Pos;
        public int iDelayUntilEffectShows;
        public int iCounter;
        public bool bAsElite;
        /// <summary>
        /// The constructor does not set this. A caller that wants a particular home area must
        /// assign it before the spawn frame, or the enemy receives default(Rectangle).
        /// </summary>
        public Rectangle recHomeRec;
        public List<SoG.Enemy> lxAddToList;

        public SpawnEnemyUsingFlyingFortressEffect(EnemyCodex.EnemyTypes enEnemyToSpawn, Vector2 v2Pos, bool bAsElite = false, List<Enemy> lxAddToList = null, int iDelayUntilEffectShows = 1)
        {
            this.enEnemyToSpawn = enEnemyToSpawn;
            this.v2Pos = v2Pos;
            // The delay is clamped to at least 1, so the teleport effect is always shown once.
            this.iDelayUntilEffectShows = Math.Max(1, iDelayUntilEffectShows);
            this.bAsElite = bAsElite;
            this.lxAddToList = lxAddToList;
        }

        /// <summary>
        /// With the default delay of 1, the first Update shows the effect and returns. iCounter
        /// then reaches 40 on the 41st Update.
        /// </summary>
        public override void Update()
        {
            //Summon an effect before the enemy
            if (iDelayUntilEffectShows > 0)
            {
                iDelayUntilEffectShows--;
                // The effect is added once, on the last delay frame.
                if (iDelayUntilEffectShows == 0) Program.game._EffectMaster_AddEffect(new SortedAnimated(this.v2Pos, SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_TeleportSpawn));
                return;
            }
            
            iCounter++;
            if (iCounter == 40)
            {
                Enemy xEnemy = Program.game._EntityMaster_AddEnemy(this.enEnemyToSpawn, this.v2Pos, 1, 0, this.bAsElite, Enemy.SpawnEffectType.None);
                xEnemy.xBehaviour.recHomeRectangle = this.recHomeRec;
                this.bToBeDestroyed = true;
                // The enemy is added to the list only when a list was passed in.
                if (this.lxAddToList != null)
                {
                    lxAddToList.Add(xEnemy);
                }
            }
        }
    }
}
