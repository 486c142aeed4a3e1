/*
 * Starts a camera zoom toward one point, then finishes in the same OnEnter. The point is either a
 * fixed world position or an offset from the entity resolved by EntityEvent. It is turned into
 * screen space before EnterZoom gets it, along with the target zoom and the duration.
 */
using Microsoft.Xna.Framework;
using SoG;
using static SoG.NPCCodex;

namespace CutsceneEvents
{
    public class ZoomCamera : EntityEvent
    {
        public Vector2 v2WorldPosition;
        /// <summary>
        /// Target zoom passed to EnterZoom.
        /// </summary>
        public float fTarget = 2f;
        public int iZoomingTime = 30;

        public ZoomCamera(Vector2 v2WorldPosition, float fTarget, int iZoomingTime)
        {
            this.v2WorldPosition = v2WorldPosition;
            this.fTarget = fTarget;
            this.iZoomingTime = iZoomingTime;
        }  // End of Constructor
        public ZoomCamera(NPCTypes enNPC, Vector2 v2Offset, float fTarget, int iZoomingTime)
        {
            enEntityEnum = enNPC;
            v2WorldPosition = v2Offset;
            this.fTarget = fTarget;
            this.iZoomingTime = iZoomingTime;
        }  // End of Constructor

        public override void OnEnter()
        {
            bToBeDestroyed = true;
            base.OnEnter();

            // Example: entity at (300,120) with offset (0,-16) zooms on (300,104). With no entity
            // the stored value is used as a world position.
            if (xEntity != null)
                v2WorldPosition = xEntity.xTransform.v2Pos + v2WorldPosition;

            Program.game.xRenderMaster.xZoomControls.EnterZoom(v2WorldPosition - Program.game.xCamera.v2TopLeft, fTarget, iZoomingTime);

        }  // End of OnEnter method
    }  // End of Class
}  // End of NameSpace
