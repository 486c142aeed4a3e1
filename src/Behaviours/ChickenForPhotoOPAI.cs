/*
 * Cycles an enemy's animation on a fixed 112-update loop. It counts OnUpdate calls, switches to
 * animation 4 or 5 at count 30, and at 112 restarts animation 0 or 1 and resets the count.
 */
using Microsoft.Xna.Framework;
using SoG;

namespace Behaviours
{
    public class ChickenForPhotoOPAI : EnemyBehaviour
    {
        public new int iCounter;
        private int iNextHardUpdate;
        private bool bInited;
        private bool bScared;
        private IEntity xWhatHitMe;
        private Vector2 v2RandMoveDir = Vector2.Zero;
        private int iNextSound = 40;
        public ChickenForPhotoOPAI(Enemy xEnemy)
        {
            xOwner = xEnemy;
            bRunClientUpdate = true;
            iNextSound = 30 + Program.GetTheGame().randomInVisual.Next(100);
        }

        public override void OnUpdate()
        {
            iCounter++;
            // The offset is 1 only when the current animation's direction is 3, so that case uses
            // animations 5 and 1 instead of 4 and 0.
            byte a = 0;
            if (xOwner.xRenderComponent.GetCurrentAnimation().byAnimationDirection == 3)
            {
                a = 1;
            }
            if (iCounter == 30)
            {
                xOwner.xRenderComponent.SwitchAnimation((ushort)(4 + a), Animation.CancelOptions.IgnoreIfPlaying);
            }
            if (iCounter >= 112)
            {
                iCounter = 0;
                xOwner.xRenderComponent.SwitchAnimation(a, Animation.CancelOptions.RestartIfPlaying);
            }
        }
    }
}
