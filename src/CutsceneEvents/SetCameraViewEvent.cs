using Microsoft.Xna.Framework;
using SoG;

namespace CutsceneEvents
{
    /// <summary>
    /// This class sets the area the camera can see during the cutscene. Useful when the camera is in a very small area but you want it to move.
    /// </summary>
    public class SetCameraViewEvent : CutsceneEvent
    {
        /// <summary>
        /// Stays in force until ReleaseCameraViewRecEvent or a MoveCameraEvent ends the override.
        /// </summary>
        public Rectangle recViewRec;

        public SetCameraViewEvent(Rectangle recViewRec)
        {
            this.recViewRec = recViewRec;
        }

        public override void OnEnter()
        {
            // This event never flags itself for destruction.
            Program.GetTheGame().xCamera.OverrideBounds(recViewRec);
        }
    }

    /// <summary>
    /// This class releases the area the camera can see, returning to normal partition-based behaviour.
    /// </summary>
    public class ReleaseCameraViewRecEvent : CutsceneEvent
    {
        public override void OnEnter()
        {
            Program.GetTheGame().xCamera.EndBoundOverride();
            bToBeDestroyed = true;
        }
    }
}
