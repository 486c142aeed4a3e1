using Microsoft.Xna.Framework;
using SoG;

namespace CutsceneEvents
{
    /// <summary>
    /// Ends the overriding viewport and returns the camera to the default setting
    /// </summary>
    public class ReleaseCameraViewPortEvent : CutsceneEvent
    {
        public override void OnEnter()
        {
            // Only the viewport override is released; any bounds override stays.
            Program.GetTheGame().xCamera.EndViewportOverride();
            bToBeDestroyed = true;
        }
    }
}
