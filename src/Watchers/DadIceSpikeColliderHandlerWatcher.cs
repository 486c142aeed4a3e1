/*
 * Keeps a static box collider, 12 units thick, stretched between a fixed start point and a moving
 * end transform. Update creates and registers the collider on its fourth call. Each later call
 * recentres it on the midpoint and sets its width to the current distance. When iUnregisterIn is
 * non-negative, reaching that count unregisters the collider and flags the watcher.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Watchers {
    public class DadIceSpikeColliderHandlerWatcher : Watcher {
        public Vector2 v2Start;
        public SoG.TransformComponent xEndPoint;
        public SoG.BoxCollider col;
        public int iCounter = 0;
        public int iUnregisterIn;
        private int ibitLayer;

        public DadIceSpikeColliderHandlerWatcher( Vector2 v2Start, SoG.TransformComponent xEndPoint, int ibitLayer = 1, int iUnregisterAfter = -1 ) {
            this.v2Start = v2Start;
            this.xEndPoint = xEndPoint;
            this.iUnregisterIn = iUnregisterAfter;
            this.ibitLayer = ibitLayer;
        }





        public override void OnAdd() { 
            
        }

        public override void Update() {
            iCounter++;

            if( iCounter == 4 ) {
                // Start (0,0) and end (30,40) give width 50, centred at (15,20) and rotated along
                // the line between them.
                col = new SoG.BoxCollider( (int)Vector2.Distance( v2Start, xEndPoint.v2Pos ), 12, SoG.Utility.Vector2ToRadiansReverse( SoG.Utility.Normalize( xEndPoint.v2Pos - v2Start ) ), Vector2.Zero, new SoG.TransformComponent( ( v2Start + xEndPoint.v2Pos ) / 2 ) );
                col.ibitLayers = ibitLayer;
                SoG.Program.game.xCollisionMaster.RegisterStaticCollider_Outline( col );
            }

            // With the default of -1 this branch never runs.
            if( iUnregisterIn >= 0 && iCounter >= iUnregisterIn ) {
                SoG.Program.game.xCollisionMaster.UnregisterStaticCollider( col );
                bToBeDestroyed = true;
            }

            if( col != null ) {
                col.xMountTransform.v2Pos = ( v2Start + xEndPoint.v2Pos ) / 2;
                col.iWidth = (int)Vector2.Distance( v2Start, xEndPoint.v2Pos );
            }

        }



    }
}
