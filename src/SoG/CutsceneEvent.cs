/*
 * Base for cutscene steps: CutsceneControl calls OnEnter once when a branch reaches an event, then
 * Update each frame while the event stays active. Setting bToBeDestroyed makes the controller drop
 * the event, and CancelEvents uses that flag to end other events early.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace CutsceneEvents
{
    abstract public class CutsceneEvent
    {
        public enum CutsceneEventType
        {
            Misc,
            Wait,
            Halt,
        }

        #region Fields (2) 

        public bool bToBeDestroyed;
        public CutsceneEventType enType;
        #endregion Fields 

        #region Methods (5) 

        // Public Methods (2) 

        virtual public void Update()
        { 
        }

        virtual public void OnEnter()
        { 
        }
        #endregion Methods 
    }

    public class CancelEvents : CutsceneEvent
    {
        private List<CutsceneEvent> lxEventsToCancel = new List<CutsceneEvent>();
        /// <summary>
        /// On entry, each listed event and this one are flagged, and the controller drops them from
        /// the active list in that same Update pass without another Update call.
        /// </summary>
        public CancelEvents(params CutsceneEvent[] axEvents)
            : base()
        {
            enType = CutsceneEventType.Halt;
            for (int i = 0; i < axEvents.Length; i++)
            {
                lxEventsToCancel.Add(axEvents[i]);
            }
        }

        public override void OnEnter()
        {
            foreach (CutsceneEvent xEvent in lxEventsToCancel)
            {
                xEvent.bToBeDestroyed = true;
            }
            bToBeDestroyed = true;
        }
    }
}
