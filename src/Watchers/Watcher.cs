using SoG;

namespace Watchers
{
    public abstract class Watcher : IEntity
    {
        // Variables

        public bool bCheckConflicts;

        // Types
        public enum WatcherType
        {
            Generic,
            KnockUp,
            ItemGet
        }
        /// <summary>
        /// This defaults to Generic. It is meant to categorise the watcher when CheckConflict is
        /// weighed against others.
        /// </summary>
        public WatcherType enWatcherType;

        // Methods

        public virtual void OnAdd() { }

        public virtual void OnRemove() { }

        /// <summary>
        /// Determine what happens with conflictive lockons (i.e. damage)
        /// </summary>
        public virtual void CheckConflict(Watcher xWatcherToAdd) { }
    }
}
