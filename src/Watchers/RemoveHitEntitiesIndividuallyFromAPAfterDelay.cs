/*
 * Removes each entity from an attack phase's hit list a set number of frames after it is first
 * seen there. Each entity has its own counter in dxiCounters. When that counter reaches
 * iTimeBetweenHits, the entity is removed from both the counters and lxHitEntities. If
 * bRemoveIfUnregistered is set, the watcher ends once the phase is no longer registered.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Watchers
{
    public class RemoveHitEntitiesIndividuallyFromAPAfterDelay : Watcher
    {
        private Dictionary<SoG.IEntity, int> dxiCounters = new Dictionary<SoG.IEntity, int>();

        private SoG.AttackPhase xAP;
        private int iTimeBetweenHits;

        public bool bRemoveIfUnregistered;

        public RemoveHitEntitiesIndividuallyFromAPAfterDelay(SoG.AttackPhase xAP, int iTimeBetweenHits, bool bRemoveIfUnregistered = true)
        {
            this.xAP = xAP;
            this.iTimeBetweenHits = iTimeBetweenHits;
            this.bRemoveIfUnregistered = bRemoveIfUnregistered;
        }

        public override void Update()
        {
            for (int i = 0; i < xAP.lxHitEntities.Count; i++)
            {
                if (dxiCounters.ContainsKey(xAP.lxHitEntities[i]))
                {
                    dxiCounters[xAP.lxHitEntities[i]]++;
                }
                else
                {
                    dxiCounters[xAP.lxHitEntities[i]] = 1;
                }

                if (dxiCounters[xAP.lxHitEntities[i]] >= iTimeBetweenHits)
                {
                    dxiCounters.Remove(xAP.lxHitEntities[i]);
                    // Decrementing i keeps the loop on the entry that shifted into the removed
                    // slot.
                    xAP.lxHitEntities.RemoveAt(i--);
                }
            }

            if (bRemoveIfUnregistered && !xAP.bRegistered)
            {
                bToBeDestroyed = true;
            }
        }
    }
}
