/*
 * Base contract: a per-frame Update plus an OnTrigger action.
 */
namespace SoG {
    public abstract class ITrigger {
        public bool bBroadcastTrigger;

        public bool bRunOnClients;

        public abstract void Update();

        public abstract void OnTrigger();
    }
}
