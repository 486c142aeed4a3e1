/*
 * Holds one attack's frame data: a grid of colliders indexed by frame and then by slot, plus the
 * collider layers, attack stats, effect pool and hit effect event.
 */
using System.Collections.Generic;

namespace SoG
{
    /// <summary>
    /// Class for attack frame data
    /// </summary>
    public class AttackPhaseLoader
    {
        public List<List<Collider>> llxAllColliders = new List<List<Collider>>();
        public int iNumberOfColliders;
        public List<Collider.ColliderLayers> lenLayers = new List<Collider.ColliderLayers>();
        public AttackStats xAttackStats = new AttackStats();
        public List<SortedAnimated.SortedAnimatedEffects> lenEffectPool = new List<SortedAnimated.SortedAnimatedEffects>();
        public HitEffectMap.HitEffectEvent enEffectEvent;

        /// <summary>
        /// Replaces any earlier grid with p_iFrames lists of p_iCollidersPerFrame null slots each.
        /// For example, 3 and 2 give three lists of two nulls, which are then set by index.
        /// </summary>
        public void FillEmptyList(int p_iFrames, int p_iCollidersPerFrame)
        {
            iNumberOfColliders = p_iCollidersPerFrame;
            llxAllColliders = new List<List<Collider>>();
            for (int i = 0; i < p_iFrames; ++i)
            {
                llxAllColliders.Add(new List<Collider>());
                for (int j = 0; j < p_iCollidersPerFrame; ++j)
                {
                    llxAllColliders[i].Add(null);
                }
            }
        }
    }
}
