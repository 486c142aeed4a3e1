/*
 * Keeps threads in a dictionary keyed by a string ID so callers can create a thread, fetch it
 * later and poll whether it has stopped. An ID that was never registered counts as finished, and
 * GetThreadIfAny returns null for it.
 */
using System.Collections.Generic;
using System.Threading;

namespace SoG
{
    public class ThreadManager
    {
        public bool IsThreadFinished(string sID)
        {
            if (!dsxThreadLibrary.ContainsKey(sID))
            {
                return true;
            }
            else
            {
                if (dsxThreadLibrary[sID].ThreadState == ThreadState.Stopped)
                {
                    return true;
                }
            }
            return false;
        }

        public Thread GetThreadIfAny(string sID)
        {
            if (!dsxThreadLibrary.ContainsKey(sID))
            {
                return null;
            }
            return dsxThreadLibrary[sID];
        }

        public Thread CreateNewThread(string sID, ThreadStart work)
        {
            // Reusing an ID replaces the stored thread. The thread is only constructed here, not
            // started.
            dsxThreadLibrary[sID] = new Thread(work);

            return dsxThreadLibrary[sID];
        }

        public Thread CreateNewThread(string sID, ParameterizedThreadStart work)
        {
            dsxThreadLibrary[sID] = new Thread(work);

            return dsxThreadLibrary[sID];
        }

        public Dictionary<string, Thread> dsxThreadLibrary = new Dictionary<string, Thread>();
    }
}
