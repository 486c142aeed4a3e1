/*
 * Pans the camera's viewport override from the screen centre to a target with smoothstep easing.
 * It sets the target exactly on the last frame and then destroys itself.
 */
using SoG;
using Microsoft.Xna.Framework;

namespace Watchers
{
    public class MoveCameraToPositionV2 : Watcher
    {
        public Vector2 v2Start;
        public Vector2 v2End;
        private int iTimeToMove;
        private int iCounter;
        public MoveCameraToPositionV2(Vector2 v2Target, int iTime)
        {
            v2End = v2Target;
            iTimeToMove = iTime;
        }

        /// <summary>
        /// Converts a speed into a frame count: 300 units at speed 5 gives 60 frames. The distance
        /// is measured from the centre at construction, but OnAdd reads the start point again.
        /// </summary>
        public MoveCameraToPositionV2(Vector2 v2Target, float fSpeed)
        {
            v2End = v2Target;

            Vector2 v2CurrentCamera = Utility.Vector2_ToInts(Program.game.xCamera.v2TopLeft + new Vector2(Program.game.xCamera.iScreenWidth, Program.game.xCamera.iScreenHeight) / 2);
            float fDis = Vector2.Distance(v2Target, v2CurrentCamera);
            int iTime = (int)(fDis / fSpeed);
            this.iTimeToMove = iTime;
        }

        public override void OnAdd()
        {
            v2Start = Utility.Vector2_ToInts(Program.game.xCamera.v2TopLeft + new Vector2(Program.game.xCamera.iScreenWidth, Program.game.xCamera.iScreenHeight) / 2);
        }

        public override void Update()
        {
            this.iCounter++;
            float v2NewTransition = iCounter / (float)this.iTimeToMove;
            // When the time is zero, for example because the speed exceeds the distance, the first
            // Update jumps straight to the end.
            if (this.iCounter >= this.iTimeToMove)
            {
                CAS.Camera.OverrideViewPort(this.v2End);
                this.bToBeDestroyed = true;
            }
            else
            {
                // Smoothstep slows the start and the end while keeping the midpoint at 0.5.
                v2NewTransition = MathHelper.SmoothStep(0, 1, v2NewTransition);
                CAS.Camera.OverrideViewPort(Vector2.Lerp(this.v2Start, this.v2End, v2NewTransition));
            }
        }
    }
}
