using Bagmen;
using SoG;

namespace Behaviours
{
    /// <summary>
    /// A rift crystal standing in a room: it does not move; iCounter paces its glow (animation 1
    /// every 240 frames) and xBagMan is the room it belongs to.
    /// </summary>
    public class RiftCrystalAI : EnemyBehaviour
    {
        public int iCounter;
        public OpenGatesAtEnemyClear xBagMan;

        public RiftCrystalAI(Enemy xEnemy)
        {
            xOwner = xEnemy;
        }

        public override void OnUpdate()
        {
            iCounter++;
            if (iCounter >= 240)
            {
                iCounter = 0;
                xOwner.xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.RestartIfPlaying);
            }
        }
    }
}
