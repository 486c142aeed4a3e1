/*
 * Hides static colliders in areas where no player or enemy stands, and puts them back when one
 * enters. Each Update gathers every player entity and every enemy, then passes that list to each
 * ToggleRegion in order. A region with no actor inside its rectangles moves the static colliders
 * positioned inside it from the collision master's static list into its own lcol. When any actor
 * enters, it returns them. The bCollidersOn flag makes each removal and restore happen once per
 * change of state, not once per frame.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SoG;

namespace Bagmen
{
    public class ColliderToggleBagman : Bagman
    {
        /// <summary>
        /// Regions are updated in list order each frame; each keeps its own on/off state and
        /// removed colliders.
        /// </summary>
        public List<ToggleRegion> lxRegions = new List<ToggleRegion>();
        public Dictionary<List<Rectangle>, List<Collider>> ColliderDictionary = new Dictionary<List<Rectangle>, List<Collider>>();

        /// <summary>
        /// The rectangle list is kept by reference, not copied. A new region starts with colliders
        /// on and an empty lcol, so its first disable does the scan.
        /// </summary>
        public void AddRegion(List<Rectangle> lrec)
        {
            var region = new ToggleRegion();
            region.lrecRegionsToTrigger = lrec;
            region.lcol = new List<Collider>();
            lxRegions.Add(region);
        }

        public override void Update()
        {
            // Rebuilt every frame, so actors that spawn or despawn are picked up on the next
            // Update.
            List<WorldActor> lxCheckAgainst = new List<WorldActor>();
            foreach (var v in Program.game.dixPlayers.Values)
                lxCheckAgainst.Add(v.xEntity);
            foreach (var v in Program.game.dixEnemyList.Values)
                lxCheckAgainst.Add(v);
            foreach (var v in lxRegions)
                v.Update(lxCheckAgainst);
        }

        public class ToggleRegion
        {
            public List<Rectangle> lrecRegionsToTrigger;
            public List<Collider> lcol;
            public bool bCollidersOn = true;

            public void Update(List<WorldActor> lxCheckAgainst)
            {
                bool bInsideARegion = false;
                // Both loops stop at the first actor found inside any rectangle; one actor is
                // enough to keep the region's colliders on.
                for (int i = 0; i < lxCheckAgainst.Count; ++i)
                {
                    for (int j = 0; j < lrecRegionsToTrigger.Count; ++j)
                    {
                        // XNA Rectangle.Contains counts the left and top edges as inside but not
                        // the right and bottom, so an actor exactly on the right edge does not
                        // count.
                        if (lrecRegionsToTrigger[j].Contains(Utility.Vector2ToPoint(lxCheckAgainst[i].xTransform.v2Pos)))
                        {
                            bInsideARegion = true;
                            break;
                        }
                    }
                    if (bInsideARegion)
                        break;
                }

                // Enable and FindAndDisable both return at once when already in the wanted state,
                // so calling one of them every frame is cheap.
                if (bInsideARegion)
                    Enable();
                else
                    FindAndDisable();
            }

            /// <summary>
            /// The static list is scanned only at the moment of disabling, so colliders registered
            /// while the region is off are left alone.
            /// </summary>
            public void FindAndDisable()
            {
                if (!bCollidersOn)
                    return;

                bCollidersOn = false;

                List<Collider> lxColliders = Program.game.xCollisionMaster.lxStaticColliders;
                // Colliders whose ibitLayers share any bit with this mask are never removed.
                int ibitExceptions = Utility.CreateIntMask(9);

                for (int i = 0; i < lxColliders.Count; ++i)
                {
                    // A collider whose position lies in two overlapping rectangles of this region
                    // is added to lcol only once.
                    foreach (var rec in lrecRegionsToTrigger)
                        if (rec.Contains(Utility.Vector2ToPoint(lxColliders[i].WorldPosition)) && ((lxColliders[i].ibitLayers & ibitExceptions) == 0))
                        {
                            lcol.Add(lxColliders[i]);
                            break;
                        }
                }

                // Removal waits until the indexed scan is done, because removing during the loop
                // would shift later entries and skip some of them.
                foreach (var v in lcol)
                    Program.game.xCollisionMaster.lxStaticColliders.Remove(v);
            }

            /// <summary>
            /// The colliders are appended to the end of the static list, so their order differs
            /// from before. lcol is cleared so the next disable rescans instead of reusing stale
            /// entries.
            /// </summary>
            public void Enable()
            {
                if (bCollidersOn)
                    return;

                bCollidersOn = true;
                foreach (var v in lcol)
                    Program.game.xCollisionMaster.lxStaticColliders.Add(v);
                lcol.Clear();
            }
        }
    }
}
