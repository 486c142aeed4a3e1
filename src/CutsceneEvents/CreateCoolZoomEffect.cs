/*
 * Starts the render master's cool-zoom effect at one point, then finishes in the same OnEnter. The
 * point is either a fixed world position or an offset from the entity resolved by EntityEvent. The
 * event's five tuning values are copied onto the shared xCoolZoomControls before Enter is called
 * with the point turned into screen space. Those values stay on the shared controls after this
 * event is gone.
 */
using Microsoft.Xna.Framework;
using SoG;
using static SoG.NPCCodex;

namespace CutsceneEvents
{
    public class CreateCoolZoomEffect : EntityEvent
    {
        /// <summary>
        /// World position, or, with the NPC constructor, an offset that OnEnter adds to that
        /// entity's position.
        /// </summary>
        public Vector2 v2WorldPosition;
        /// <summary>
        /// Passed straight to Enter; the other settings reach the controls through field
        /// assignments.
        /// </summary>
        public int iPreSpawn = 2;
        public int iFadeOutAt = 30;
        public int iDelayBetween = 5;
        public int iSurvivePerThing = 50;
        public float fScaleLength = 0.3f;
        public float fMaxAlpha = 0.1f;

        public CreateCoolZoomEffect(Vector2 v2WorldPosition, int iFadeOutAt = 30, int iDelayBetween = 5, int iSurvivePerThing = 50,
            int iPreSpawn = 2, float fScaleLength = 0.3f, float fMaxAlpha = 0.1f)
        {
            this.v2WorldPosition = v2WorldPosition;
            this.iFadeOutAt = iFadeOutAt;
            this.iDelayBetween = iDelayBetween;
            this.iSurvivePerThing = iSurvivePerThing;
            this.iPreSpawn = iPreSpawn;
            this.fScaleLength = fScaleLength;
            this.fMaxAlpha = fMaxAlpha;
        }  // End of Constructor
        /// <summary>
        /// The offset is stored in v2WorldPosition and only becomes a world position in OnEnter.
        /// </summary>
        public CreateCoolZoomEffect(NPCTypes enNPC, Vector2 v2Offset, int iFadeOutAt = 30, int iDelayBetween = 5, int iSurvivePerThing = 50,
            int iPreSpawn = 2,float fScaleLength = 0.3f, float fMaxAlpha = 0.1f)
        {
            enEntityEnum = enNPC;
            v2WorldPosition = v2Offset;
            this.iFadeOutAt = iFadeOutAt;
            this.iDelayBetween = iDelayBetween;
            this.iSurvivePerThing = iSurvivePerThing;
            this.iPreSpawn = iPreSpawn;
            this.fScaleLength = fScaleLength;
            this.fMaxAlpha = fMaxAlpha;
        }  // End of Constructor

        public override void OnEnter()
        {
            // Marked for destruction before any work, so the event acts only once.
            bToBeDestroyed = true;
            base.OnEnter();

            // Example: entity at (200,100) with offset (0,-20) gives (200,80). With no entity the
            // stored value is used as a world position unchanged.
            if (xEntity != null)
                v2WorldPosition = xEntity.xTransform.v2Pos + v2WorldPosition;

            // These writes change the shared controls, so they also affect any later use of the
            // cool-zoom effect.
            Program.game.xRenderMaster.xCoolZoomControls.iFadeOutAt = iFadeOutAt;
            Program.game.xRenderMaster.xCoolZoomControls.iDelayBetween = iDelayBetween;
            Program.game.xRenderMaster.xCoolZoomControls.iSurvivePerThing = iSurvivePerThing;
            Program.game.xRenderMaster.xCoolZoomControls.fScaleLength = fScaleLength;
            Program.game.xRenderMaster.xCoolZoomControls.fMaxAlpha = fMaxAlpha;

            // Subtracting the camera's top-left corner turns the world point into a screen
            // position. Apart from iPreSpawn, Enter receives fixed literal values rather than this
            // event's fields.
            Program.game.xRenderMaster.xCoolZoomControls.Enter(v2WorldPosition - Program.game.xCamera.v2TopLeft, iPreSpawn, 5, 50, 2, 0.3f, 0.1f, 0f);

        }  // End of OnEnter method
    }  // End of Class
}  // End of NameSpace
