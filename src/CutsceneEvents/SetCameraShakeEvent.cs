using Microsoft.Xna.Framework;
using SoG;

namespace CutsceneEvents
{
    /// <summary>
    /// Sets the camera shake factor to less accommodate less (or more) wiggling
    /// </summary>
    public class SetCameraShakeEvent : CutsceneEvent
    {
        /// <summary>
        /// Passed unchanged to the camera; this event never flags itself for destruction.
        /// </summary>
        public int iShakeFactor;

        public SetCameraShakeEvent(int fShakeFactor)
        {
            iShakeFactor = fShakeFactor;
        }

        public override void OnEnter()
        {
            Program.GetTheGame().xCamera.SetShake(iShakeFactor);
        }
    }
}
