/*
 * Installs a BossNameAppears presentation for the given enemy type on the render master. The event
 * then stays alive until that presentation reports bAtFight. Update reads the object created in
 * OnEnter, so OnEnter must run first.
 */
using Microsoft.Xna.Framework;
using SoG;
using static SoG.NPCCodex;

namespace CutsceneEvents
{
    public class StartBossNameFlash : CutsceneEvent
    {
        private EnemyCodex.EnemyTypes enEnemyType;
        private BossNameAppears xFlash;
        private bool bHealOnFightSplit;
        public StartBossNameFlash(EnemyCodex.EnemyTypes enType, bool bHeal = false)
        {
            this.bHealOnFightSplit = bHeal;
            this.enEnemyType = enType;
        }

        public override void OnEnter()
        {
            xFlash = new BossNameAppears(this.enEnemyType, bHealOnFightSplit);
            Program.GetTheGame().xRenderMaster.xBossPresentation = xFlash;
        }

        public override void Update()
        {
            if (this.xFlash.bAtFight)
                this.bToBeDestroyed = true;
        }
    }
}
