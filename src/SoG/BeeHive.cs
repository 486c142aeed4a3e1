/*
 * A hive that spawns bees on a timer. Each Update counts one frame while fewer than three spawned
 * bees are tracked and drops bees with no HP left. At frame 192 it switches to animation 2, and at
 * frame 200 it resets the counter and adds a Bee 8 units below the hive. Hits play animation 3 on
 * top of the base hit handling.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace SoG
{
    public class BeeHive : CrateArchetype
    {
        private int iCounter;
        public List<Enemy> lxSpawnedEnemies = new List<Enemy>();

        public BeeHive(int p_iTimesToHitBeforeDestroy)
            : base(p_iTimesToHitBeforeDestroy)
        {
            xBaseStats = new BaseStats(this);
            xBaseStats.bAllowKnockback = false;
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        public override void Update()
        {
            base.Update();
            // With three bees tracked the counter pauses, so spawning waits until one of them
            // dies.
            if (this.lxSpawnedEnemies.Count < 3)
                this.iCounter++;
            for (int i = 0; i < this.lxSpawnedEnemies.Count; i++)
            {
                // RemoveAt(i--) keeps the loop from skipping the element that shifts into slot i.
                if (this.lxSpawnedEnemies[i].xBaseStats.iHP <= 0)
                    this.lxSpawnedEnemies.RemoveAt(i--);
            }
            if (this.iCounter == 192)
                this.xRenderComponent.SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
            if (this.iCounter < 200)
                return;
            this.iCounter = 0;
            Enemy xSpawnedEnemy = Program.game._EntityMaster_AddEnemy_NoLoot(EnemyCodex.EnemyTypes.Bee, this.xTransform.v2Pos + new Vector2(0.0f, 8f), 1, 0.0f, false, Enemy.SpawnEffectType.SpinningEdges, new float[] { 1f });
            this.lxSpawnedEnemies.Add(xSpawnedEnemy);
        }

        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            base.OnHitByAttack(xAtColData, xAtPhase);
            this.xRenderComponent.AsAnimated().SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);
        }
    }
}
