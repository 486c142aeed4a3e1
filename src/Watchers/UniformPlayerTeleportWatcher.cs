using System;
using SoG;
using Microsoft.Xna.Framework;

namespace Watchers
{
    /// <summary>
    /// Teleports all players uniformly from a source point to a target point.
    /// </summary>
    public class UniformPlayerTeleportWatcher : Watcher
    {
        /// <summary>
        /// TL of source. Used as a position comparison.
        /// </summary>
        public Vector2 v2SourceTL;

        /// <summary>
        /// TL of target. Deducted by source.
        /// </summary>
        public Vector2 v2TargetTL;
        public int iDelay;

        /// <summary>
        /// If true, auto ends camera overriding on successful teleport. A true is usually the default.
        /// </summary>
        public bool bEndCameraOverrideOnMove;

        /// <summary>
        /// If not 0, set the player's colliderlayer to this at the end of the watcher.
        /// </summary>
        private int ibitColliderLayerAtEnd;

        public UniformPlayerTeleportWatcher(Vector2 v2SourceComparePoint, Vector2 v2TargetComparePoint, int iDelay = 0, bool bAutoEndCameraOverride = true, int ibitColliderLayerAtEnd = 0)
        {
            this.v2SourceTL = v2SourceComparePoint;
            this.v2TargetTL = v2TargetComparePoint;
            this.iDelay = iDelay;
            this.bEndCameraOverrideOnMove = bAutoEndCameraOverride;
            this.ibitColliderLayerAtEnd = ibitColliderLayerAtEnd;
        }

        /// <summary>
        /// With no delay it teleports immediately on add. Otherwise Update counts down.
        /// </summary>
        public override void OnAdd()
        {
            if (iDelay <= 0)
            {
                this.Execute();
            }
        }

        public override void Update()
        {
            if ((this.iDelay -= 1) <= 0)
            {
                Execute();
            }
        }

        public void Execute()
        {
            if (bEndCameraOverrideOnMove)
            {
                SoG.CAS.Camera.EndViewportOverride();
            }

            // Keeps each player's offset from the source point, so the group keeps its formation:
            // a player at source + (5, 3) lands at target + (5, 3).
            foreach (SoG.PlayerView pv in SoG.Program.game.dixPlayers.Values)
            {
                Vector2 v2Diff = pv.xEntity.xTransform.v2Pos - v2SourceTL;
                pv.xEntity.xTransform.SetBoth(v2TargetTL + v2Diff);

                pv.xEntity.ExitLockedState();

                if (ibitColliderLayerAtEnd != 0)
                {
                    pv.xEntity.xCollisionComponent.ChangeColliderLayer(ibitColliderLayerAtEnd);
                }
            }

            {
                // Only the local player's position picks the partition. The first partition
                // holding it becomes the current bounds and is entered.
                Vector2 v2CurrentPos = SoG.CAS.LocalPlayer.xEntity.xTransform.v2Pos;

                // Re-Activate (the active) level partitions. (in case they are not active.)
                foreach (SoG.Level.LevelPartition xPar in Program.game.xLevelMaster.xCurrentLevel.lxLevelPartitions)
                {
                    if (xPar.recPhysicalArea.Contains(new Microsoft.Xna.Framework.Point((int)v2CurrentPos.X, (int)v2CurrentPos.Y)))
                    {
                        Program.game.xLevelMaster.xCurrentLevel.recCurrentBounds = xPar.recPhysicalArea;
                        Program.game._Level_EnterPartition(xPar);

                        break;
                    }
                }

                // Set after Execute, so a delayed Update that fires also ends the watcher.
                bToBeDestroyed = true;

            }
        }
    }
}
