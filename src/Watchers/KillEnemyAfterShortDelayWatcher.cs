/*
 * Kills an enemy after a given number of Updates by removing its damage guards and then dealing
 * damage equal to its current HP.
 */
namespace Watchers
{
    public class KillEnemyAfterShortDelayWatcher : Watcher
    {
        private int iDelay;
        private int iCounter;

        private SoG.Enemy xEnemy;


        public KillEnemyAfterShortDelayWatcher(SoG.Enemy xEnemy, int iDelay)
        {
            this.xEnemy = xEnemy;
            this.iDelay = iDelay;
        }

        public override void Update()
        {
            // The decrement comes first, so a delay of 1 fires on the first Update, and a delay of
            // 0 or less does too.
            this.iDelay--;
            if (this.iDelay <= 0)
            {
                this.xEnemy.xBaseStats.bDamageIneffective = false;
                this.xEnemy.xBaseStats.bUltimateGuard = false;
                SoG.Program.game._Enemy_TakeArbitraryDamage(this.xEnemy, this.xEnemy.xBaseStats.iHP,0, null);
                this.bToBeDestroyed = true;
            }
        }
    }
}
