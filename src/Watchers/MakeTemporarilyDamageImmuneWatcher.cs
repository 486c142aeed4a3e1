/*
 * Makes a stats object ignore damage for exactly as long as the watcher is registered.
 */
using Microsoft.Xna.Framework;

namespace Watchers
{
    public class MakeTemporarilyDamageImmuneWatcher : Watcher
    {
        SoG.BaseStats xBaseStats;

        public MakeTemporarilyDamageImmuneWatcher(SoG.BaseStats xBaseStats)
        {
            this.xBaseStats = xBaseStats;
        }

        public override void OnAdd()
        {
            this.xBaseStats.bDamageIneffective = true;
        }

        public override void OnRemove()
        {
            // Sets the flag to false on removal, regardless of its value before OnAdd.
            this.xBaseStats.bDamageIneffective = false;
        }
    }
}
